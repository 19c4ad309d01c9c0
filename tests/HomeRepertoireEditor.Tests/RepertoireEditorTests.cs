/*
 * Tests the repertoire editor's forms and managers against objects created through the
 * ObjectManager singleton. Persistence tests add data through RepertoireManager or EmoteManager,
 * write it into the object, write the object, then clear the cache and reload the object. After
 * the reload, SelectObject reads the data back. Private handlers and fields are reached through
 * reflection. Protected Control methods such as OnValidating, OnKeyPress and OnLeave are called
 * directly to stand for user input, and a WinForms timer answers modal dialogs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Home.Anim.Repertoire;
using Home.Object;
using Home.Plugin;
using Home.RepertoireEditor;
using NUnit.Framework;

namespace Home.Tests.RepertoireEditor
{
	[TestFixture]
	public class RepertoireEditorTests
	{
		[Test]
		public void RepertoireIsWrittenToTheObjectAndReadBack()
		{
			IObjectDef created = ObjectManager.Instance.CreateObject();
			using (RepertoireEditorForm form = new RepertoireEditorForm(created))
			{
				string file = Path.Combine(ObjectManager.BuildFolder, "anims", "dancer.rep.xml");
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				// The repertoire file has to lie where the manager accepts resource paths, here
				// anims under the build folder.
				Assert.IsTrue(RepertoireManager.Instance.IsValidResourcePath(file));
				Assert.IsTrue(RepertoireManager.Instance.AddRepertoire("dancer", file, RepertoireResource.RigType.Female, "Dancer", false));
				RepertoireResource rep = RepertoireManager.Instance.Repertoires[0];
				Behaviour dance = rep.AddNewBehaviour();
				dance.Name = "dance";
				// The manager writes its repertoires into the object first, then the object is
				// written to disk, so the saved object includes them.
				RepertoireManager.Instance.WriteObjectRepertoires();
				created.Write();
			}

			// Clearing the cache makes GetObject read the object from disk rather than return the
			// cached one.
			ObjectManager.Instance.ClearCache();
			IObjectDef loaded = ObjectManager.Instance.GetObject(created.Uuid);
			PluginResult result = new PluginResult();
			// SelectObject loads the reloaded object's repertoires into the manager, so
			// Repertoires[0] is the one read back.
			Assert.IsTrue(RepertoireManager.Instance.SelectObject(loaded, result));
			RepertoireResource back = RepertoireManager.Instance.Repertoires[0];
			Assert.AreEqual("dancer", back.Name);
			Assert.AreEqual(RepertoireResource.RigType.Female, back.TargetRig);
			Assert.AreEqual("dance", back.GetBehaviours()[0].Name);
		}

		[Test]
		public void AnimationResourceIsAddedRenamedAndRemovedInTheWindow()
		{
			IObjectDef created = ObjectManager.Instance.CreateObject();
			string ani = Path.Combine(ObjectManager.BuildFolder, "anims", "walk.ani");
			Directory.CreateDirectory(Path.GetDirectoryName(ani));
			File.WriteAllText(ani, "");
			using (RepertoireEditorForm form = new RepertoireEditorForm(created))
			{
				form.Show();
				const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
				// The parameter types pick the AddResource overload that takes a file path.
				typeof(RepertoireEditorForm).GetMethod("AddResource", flags, null, new[] { typeof(string) }, null).Invoke(form, new object[] { ani });
				ListView list = (ListView)typeof(RepertoireEditorForm).GetField("m_resourceList", flags).GetValue(form);
				Assert.AreEqual("newResource", list.Items[0].Text);

				// renamed in the control the selected resource shows, as a user leaves its name box
				list.Items[0].Selected = true;
				TextBox name = (TextBox)form.Controls.Find("NameTextBox", true)[0];
				name.Text = "walk";
				// Calling OnValidating raises the box's Validating event, as leaving the box
				// would.
				typeof(Control).GetMethod("OnValidating", flags).Invoke(name, new object[] { new CancelEventArgs() });
				Assert.AreEqual("walk", list.Items[0].Text);
				RepertoireManager.Instance.WriteObjectRepertoires();
				created.Write();
				ObjectManager.Instance.ClearCache();
				// The stored file path is relative to the build folder: "anims/walk.ani".
				Assert.AreEqual("anims/walk.ani", ((ObjectLocalResource)ObjectManager.Instance.GetObject(created.Uuid).GetResource("walk")).File);

				// RemoveResource acts on the selected item; the write and reload below check that
				// "walk" is gone.
				typeof(RepertoireEditorForm).GetMethod("RemoveResource", flags).Invoke(form, null);
				RepertoireManager.Instance.WriteObjectRepertoires();
				created.Write();
			}
			ObjectManager.Instance.ClearCache();
			Assert.IsNull(ObjectManager.Instance.GetObject(created.Uuid).GetResource("walk"));
		}

		[Test]
		public void AnimationAddedToAStateWithoutAnimationListIsStored()
		{
			State state = new State();
			// Starts with no animation list, so the add must create one.
			state.Animations = null;
			using (AnimationControl control = new AnimationControl(state))
			{
				// the dialog the add button opens is confirmed as soon as it shows
				Timer confirm = new Timer { Interval = 100 };
				confirm.Tick += (s, e) =>
				{
					foreach (Form f in Application.OpenForms)
					{
						if (f is AnimationForm)
						{
							// The timer stops before closing the dialog, so it does not act on
							// later forms.
							confirm.Stop();
							f.DialogResult = DialogResult.OK;
							return;
						}
					}
				};
				confirm.Start();
				typeof(AnimationControl).GetMethod("addButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { null, null });
				confirm.Dispose();
			}
			// One stored animation shows the list was created and filled.
			Assert.AreEqual(1, state.Animations.Count);
		}

		[Test]
		public void AttributeFormOpensWhenEveryPresetNameIsTaken()
		{
			List<string> existing = RepertoireManager.Instance.GetAttributePresetNameList();
			// The taken names are every preset name plus an extra one, so no preset is free.
			existing.Add("legacy");
			using (AttributeForm form = new AttributeForm(new Attribute(), false, existing))
			{
				ComboBox names = (ComboBox)form.Controls.Find("PresetNameComboBox", true)[0];
				// The form still opens, with an empty preset list.
				Assert.AreEqual(0, names.Items.Count);
			}
		}

		[Test]
		public void UnreadableEmoteFileIsReportedAndNotListed()
		{
			IObjectDef created = ObjectManager.Instance.CreateObject();
			string emotes = Path.Combine(ObjectManager.BuildFolder, "anims", "gestures.emotes.xml");
			using (RepertoireEditorForm form = new RepertoireEditorForm(created))
			{
				string file = Path.Combine(ObjectManager.BuildFolder, "anims", "gesturer.rep.xml");
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				Assert.IsTrue(RepertoireManager.Instance.AddRepertoire("gesturer", file, RepertoireResource.RigType.Female, "Gesturer", false));
				Assert.IsTrue(EmoteManager.Instance.AddEmoteData("gestures", emotes, RepertoireManager.Instance.Repertoires[0], false));
				RepertoireManager.Instance.WriteObjectRepertoires();
				EmoteManager.Instance.WriteObjectEmotes();
				created.Write();
			}
			// Overwrites the emote file with non-XML after it was written, so the reload cannot
			// parse it.
			File.WriteAllText(emotes, "not xml");

			ObjectManager.Instance.ClearCache();
			IObjectDef loaded = ObjectManager.Instance.GetObject(created.Uuid);
			PluginResult result = new PluginResult();
			Assert.IsTrue(RepertoireManager.Instance.SelectObject(loaded, result));
			Assert.IsTrue(EmoteManager.Instance.SelectObject(loaded, result));
			// The failure is reported once in the result, and no emote is listed.
			Assert.AreEqual(1, result.Errors.Count);
			Assert.AreEqual(0, EmoteManager.Instance.Emotes.Count);
		}

		[Test]
		public void RangeAndSelectionInParenthesesAreStoredWithoutThem()
		{
			OutputItem output = new OutputItem();
			output.ValueType = OutputItem.DataType.INTEGER_RANGE;
			using (OutputItemForm form = new OutputItemForm(new ListViewItem { Tag = output }))
			{
				const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
				TextBox value = (TextBox)form.Controls.Find("ValueTextBox", true)[0];
				value.Text = "(0:2)";
				// A '\r' key press commits the value; "(0:2)" is stored without its parentheses,
				// split at the colon into "0" and "2".
				typeof(Control).GetMethod("OnKeyPress", flags).Invoke(value, new object[] { new KeyPressEventArgs('\r') });
				CollectionAssert.AreEqual(new[] { "0", "2" }, output.Values);

				ComboBox type = (ComboBox)form.Controls.Find("ValueTypeComboBox", true)[0];
				// The combo box index is taken from the enum value, so the order of the items has
				// to follow the enum.
				type.SelectedIndex = (int)OutputItem.DataType.STRING_SELECTION;
				value.Text = "(wave,bow)";
				// Leaving the box also commits; "(wave,bow)" is split at the comma into "wave" and
				// "bow".
				typeof(Control).GetMethod("OnLeave", flags).Invoke(value, new object[] { System.EventArgs.Empty });
				CollectionAssert.AreEqual(new[] { "wave", "bow" }, output.Values);
			}
		}
	}
}
