/*
 * Drives the BAR tool's main window through its private LoadBar method, found by reflection. The
 * first test builds a one-file archive and checks the list view. The second opens a file that is
 * not an archive and checks the status text. The results appear after LoadBar returns, so each
 * test pumps Windows messages for up to ten seconds before asserting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Home.BAR;
using NUnit.Framework;

namespace BarTool.Tests
{
	/// <summary>
	/// Windows Forms controls need a single-threaded apartment.
	/// </summary>
	[TestFixture, Apartment(System.Threading.ApartmentState.STA)]
	public class MainFormTests
	{
		[Test]
		public void OpeningAnArchiveListsItsEntries()
		{
			string dir = Path.Combine(Path.GetTempPath(), "bartool-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				File.WriteAllText(Path.Combine(dir, "a.xml"), "<a/>");
				// Files are added between BeginUpdate and EndUpdate, and then the archive is
				// saved.
				var bar = BARArchive.CreateEmpty(dir);
				bar.BeginUpdate();
				bar.AddFile(Path.Combine(dir, "a.xml"));
				bar.EndUpdate();
				bar.SaveAs(Path.Combine(dir, "a.bar"));

				using (var form = new MainForm())
				{
					form.Show();
					// LoadBar and the listViewFiles field are private, so they are reached through
					// reflection.
					typeof(MainForm).GetMethod("LoadBar", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(form, new object[] { Path.Combine(dir, "a.bar") });
					var list = (ListView)typeof(MainForm).GetField("listViewFiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
					var watch = Stopwatch.StartNew();
					// The list fills after LoadBar returns, so messages are pumped until it has an
					// item or 10 seconds pass.
					while (list.Items.Count == 0 && watch.ElapsedMilliseconds < 10000)
						Application.DoEvents();

					Assert.AreEqual(1, list.Items.Count);
					// The columns show the path hash as eight uppercase hex digits, then the path,
					// then the type "Xml".
					Assert.AreEqual(HashedFileName.FromPath("a.xml").Value.ToString("X8"), list.Items[0].Text);
					Assert.AreEqual("a.xml", list.Items[0].SubItems[1].Text);
					Assert.AreEqual("Xml", list.Items[0].SubItems[2].Text);
					form.Hide();
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Test]
		public void OpeningAFileThatIsNotABarShowsWhyInTheStatusText()
		{
			string file = Path.Combine(Path.GetTempPath(), "bartool-" + Guid.NewGuid().ToString("N") + ".bar");
			File.WriteAllText(file, "not an archive");
			try
			{
				using (var form = new MainForm())
				{
					form.Show();
					typeof(MainForm).GetMethod("LoadBar", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { file });
					var status = (ToolStripItem)typeof(MainForm).GetField("toolStripStatusMsg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
					var watch = Stopwatch.StartNew();
					// Waits for the status to change from "Ready" to the load result.
					while (status.Text == "Ready" && watch.ElapsedMilliseconds < 10000)
						Application.DoEvents();

					Assert.AreEqual(file + " is not a BAR archive", status.Text);
					form.Hide();
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
