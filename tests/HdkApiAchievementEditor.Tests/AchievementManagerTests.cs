/*
 * Tests AchievementManager: loading a pack from a JSON string or file, the text layout Describe
 * produces, Save reporting success or failure as a bool, and rejecting a visibility the enum
 * doesn't know.
 */
using System.IO;
using HdkApi.AchievementEditor;
using Newtonsoft.Json;
using NUnit.Framework;

namespace HdkApiAchievementEditor.Tests
{
    [TestFixture]
    public class AchievementManagerTests
    {
        /// <summary>
        /// score is given as a string and achievementType as a number; the stage's description is
        /// keyed by language.
        /// </summary>
        private const string Pack = @"{ ""packid"": ""p1"", ""title"": { ""en"": ""Pack"" },
            ""achievements"": [ { ""aid"": ""a1"", ""visibility"": ""hidden"", ""achievementType"": 3, ""score"": ""5"",
                ""stages"": [ { ""count"": 2, ""description"": { ""en"": ""Twice"" } } ] } ] }";

        [Test]
        public void DescribesAPackLoadedFromAString()
        {
            AchievementManager manager = new AchievementManager();
            string text = manager.Describe(manager.LoadString(Pack));

            // Describe uses CRLF line ends and indents four spaces per level. Reward and Icon
            // print as empty values, and MetaData, Title and Description print as bare headers
            // when the pack has none.
            Assert.AreEqual(
                "PackId: p1\r\nTitles:\r\n    en Pack\r\nMetaData:\r\nAchievements:\r\n" +
                "    AchievementId: a1\r\n    Visibility: hidden\r\n    AchievementType: 3\r\n    Reward: \r\n    Score: 5\r\n" +
                "    Stages:\r\n        Count: 2\r\n        Descriptions:\r\n            en Twice\r\n" +
                "    Icon: \r\n    Title:\r\n    Description:\r\n", text);
        }

        [Test]
        public void SavesAPackThatLoadsBackAndReportsAFailedSave()
        {
            AchievementManager manager = new AchievementManager();
            string path = Path.GetTempFileName();
            Assert.IsTrue(manager.Save(manager.LoadString(Pack), path));

            // visibility is saved as the string "hidden", and the JSON is compact with no spaces
            // after the colon.
            StringAssert.Contains("\"visibility\":\"hidden\"", File.ReadAllText(path));
            AchievementPack pack = manager.LoadFile(path);
            Assert.AreEqual("Twice", pack.Achievements[0].Stages[0].Description["en"]);
            File.Delete(path);

            // path is now a deleted file, so the folder beneath it doesn't exist. Save returns
            // false rather than throwing.
            Assert.IsFalse(manager.Save(pack, Path.Combine(path, "missing", "pack.json")));
        }

        [Test]
        public void AnUnknownVisibilityDoesNotLoad()
        {
            // "shown" isn't a defined visibility, so deserialising throws
            // JsonSerializationException instead of loading a default.
            Assert.Throws<JsonSerializationException>(() =>
                new AchievementManager().LoadString(@"{ ""achievements"": [ { ""visibility"": ""shown"" } ] }"));
        }
    }
}
