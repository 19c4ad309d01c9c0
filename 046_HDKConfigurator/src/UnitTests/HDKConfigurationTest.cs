/*
 * NUnit tests that load XML configuration files from a shared data folder and check the LastPath
 * value each one yields, including the empty result for a file without paths and a set-then-read
 * round trip.
 */
using System;
using System.IO;
using HDKConfigurator;
using NUnit.Framework;
using NUnit.Framework.SyntaxHelpers;

namespace HDKConfigurator.UnitTests
{
	[TestFixture]
	public class HDKConfigurationTest
	{
		/// <summary>
		/// Relative path, so it resolves against the test run's working directory and the data
		/// files are only found when run from the matching folder.
		/// </summary>
		private static string _dataPath = @"..\Utilities\HDKConfigurator\HDKConfigurator\UnitTests\Data";

		[Test]
		public void ReadCorrectPaths()
		{
			HDKConfiguration config0 = new HDKConfiguration(_dataPath + @"\hdkTestCfg0.xml");
			// The expected value keeps the [HDKRoot] token literally, so LastPath returns the
			// stored text without expanding it.
			Assert.That(config0.LastPath, Is.EqualTo(@"[HDKRoot]\..\TestFilePath0\"));
				
			HDKConfiguration config1 = new HDKConfiguration(_dataPath + @"\hdkTestCfg1.xml");
			Assert.That(config1.LastPath, Is.EqualTo(@"[HDKRoot]\TestFilePath1\"));
		}

		[Test]
		public void PathCreation()
		{
			HDKConfiguration config = new HDKConfiguration(_dataPath + @"\hdkNoPathsTestCfg.xml");
			// A configuration with no stored paths gives an empty string rather than null.
			Assert.That(config.LastPath, Is.EqualTo(""));

			string newPath = "Random/Path/String";
			config.LastPath = newPath;
			Assert.That(config.LastPath, Is.EqualTo(newPath));
		}

	}
}
