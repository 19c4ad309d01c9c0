/*
 * Builds a small emote tree of region, context, group and two emotes, writes it with
 * EmoteSerializer and reads it back, checking that names, resources and action flags survive. It
 * then checks the messages Validate reports and that a file with another root element reads back
 * as null.
 */
using System.IO;
using System.Linq;
using Home.Anim.Emotes;
using Home.Plugin;
using NUnit.Framework;

namespace HomeAnimRepertoire.Tests
{
	[TestFixture]
	public class EmoteTests
	{
		[Test]
		public void EmotesAreWrittenReadBackAndValidated()
		{
			// The file name is fixed and the test does not delete it; the last step overwrites its
			// contents.
			string file = Path.Combine(Path.GetTempPath(), "emotes024.xml");
			EmoteGroup waves = new EmoteGroup { Name = "Waves" };
			waves.AddEmote(new Emote { Name = "Wave", Resource = "wave", IsAction = true });
			waves.AddEmote(new Emote { Name = "Bow", Resource = "bow" });
			// The rename is refused because an emote named Wave is already in the group.
			Assert.IsFalse(waves.RenameEmote("Bow", "Wave"));
			EmoteContext idle = new EmoteContext { Name = "standIdle" };
			idle.AddEmoteGroup(waves);
			EmoteRegion all = new EmoteRegion { Name = "all" };
			all.AddEmoteContext(idle);
			EmoteData data = new EmoteData();
			data.AddEmoteRegion(all);
			Assert.IsTrue(EmoteSerializer.WriteToFile(data, file));

			PluginResult result = new PluginResult();
			EmoteData read = EmoteSerializer.ReadFromFile(file, result);
			EmoteGroup group = read.EmoteRegions[0].EmoteContexts[0].EmoteGroups[0];
			Assert.AreEqual("Waves", group.Name);
			Assert.IsTrue(group.Emotes[0].IsAction);
			Assert.AreEqual("bow", group.Emotes[1].Resource);
			Assert.IsFalse(group.Emotes[1].IsAction);

			// A second Wave with no other fields set produces the two messages checked below, each
			// prefixed by the region, context, group and emote names joined with " | ".
			group.AddEmote(new Emote { Name = "Wave" });
			read.Validate(result);
			CollectionAssert.AreEqual(new[] { "all | standIdle | Waves | Wave | Emote name already exists in this group",
				"all | standIdle | Waves | Wave | Emote has no behaviour" }, result.All.Select(m => m.Message));

			File.WriteAllText(file, "<OTHER/>");
			// The same result is passed in again; only the null return is checked here.
			Assert.IsNull(EmoteSerializer.ReadFromFile(file, result));
		}
	}
}
