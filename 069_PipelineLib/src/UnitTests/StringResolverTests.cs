/*
 * Tests StringResolver against text files. ParseAliasFile fills a list of alias dictionaries, and
 * the test builds a resolver from each one in turn. It resolves the matching line of the input
 * file and compares the result with the same line of the expected file.
 */
using NUnit.Framework;
using System.Collections.Generic;
using System.IO;

namespace PipelineLib.UnitTests
{
    [TestFixture]
    public class StringResolverTests
    {
        StringResolver m_resolver;

        [Test]
        public void BasicResolving()
        {
            LinkedList<Dictionary<string, string>> aliases = 
                new LinkedList<Dictionary<string, string>>();

            string[] parseMe = File.ReadAllLines(@"..\..\UnitTests\ParseMe1.txt");
            string[] expected = File.ReadAllLines(@"..\..\UnitTests\Expected1.txt");

            StringResolver.ParseAliasFile(@"..\..\UnitTests\Aliases1.txt", ref aliases);

            // The number of alias sets decides how many lines are checked. Both text files need at
            // least that many lines, or the indexing throws.
            LinkedList<Dictionary<string, string>>.Enumerator test = aliases.GetEnumerator();
            int lineNum = 0;
            while (test.MoveNext())
            {
                m_resolver = new StringResolver(test.Current);
                string actual = m_resolver.ResolveString(parseMe[lineNum]);
                Assert.AreEqual( expected[lineNum], actual );
                lineNum++;
   
            }

        }


    }
}
