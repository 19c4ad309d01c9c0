/*
 * Checks that tokenising a sample data file gives the expected tokens in order.
 */
using NUnit.Framework;

namespace TestUtils.UnitTests
{
	[TestFixture]
	public class TestDataToolsTests
	{
		[Test]
		public void CommandLineTokenise()
		{
			// The path is relative to the working directory, and the second token keeps its quote
			// characters.
			var toks = CommandLine.TokeniseFile("../../UnitTests/CommandLineTokeniseTestData.txt");
			Assert.AreEqual("-SomeTag", toks[0]);
			Assert.AreEqual(@"""And a filename really\awkwardly/formatted.thg""", toks[1]);
			Assert.AreEqual("With", toks[2]);
			Assert.AreEqual("Some", toks[3]);
			Assert.AreEqual("Stuff", toks[4]);
			Assert.AreEqual("On", toks[5]);
			Assert.AreEqual("Separate", toks[6]);
			Assert.AreEqual("Lines.", toks[7]);
		}
   	}
}
