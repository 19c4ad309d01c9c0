/*
 * Checks Wildcard matching against parallel arrays of patterns, inputs and expected results,
 * walked in step.
 */
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;

namespace Home.Core.FileUtils.UnitTests
{
    [TestFixture]
    public class WildcardTest
    {
        [Test]
        public void Matching()
        {
            // Backslashes and runs of slashes collapse to one separator that matches any run, and
            // case is ignored, so the first pair matches.
            string[] paths = {"c:\\\\adg////*\\", "bob"};

            string[] stresses = { "c:\\\\aDg//dfjij\\", "fred" };
            bool[] results = { true, false };
            IEnumerator istress = stresses.GetEnumerator();
            IEnumerator iresult = results.GetEnumerator();

            foreach (string path in paths)
            {
                istress.MoveNext();
                iresult.MoveNext();
                string test = (string)istress.Current;
                Wildcard wc = new Wildcard(path);
                Assert.IsTrue( (bool)iresult.Current == wc.IsMatch(test) );
            }
        }
    }
}
