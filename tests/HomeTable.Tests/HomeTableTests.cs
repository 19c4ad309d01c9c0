/*
 * Opens the HomeTable form on sample object and definition files, using a comms id that matches a
 * recording host published once per fixture. The tests find controls by name and check the row
 * count, filtering, sorting and the messages sent to the host. They also build a single action
 * from XML and check the IPC call it produces for a row. The fixture runs in a single-threaded
 * apartment, as the WinForms controls require.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DccComms;
using NUnit.Framework;

namespace HomeTable.Tests
{
    [TestFixture, Apartment(ApartmentState.STA)]
    public class HomeTableTests
    {
        /// <summary>
        /// Shared by every test; its name matches the -dccCommsId argument, so the table's messages
        /// reach it, and its callback returns null for every call.
        /// </summary>
        static TestHosts.RecordingHost Host;
        static string Data(string name) { return Path.Combine(TestContext.CurrentContext.TestDirectory, "data", name); }

        [OneTimeSetUp]
        public void PublishHost() { Host = new TestHosts.RecordingHost("HomeTableTests", (f, a) => null); }

        HomeTable Open()
        {
            // Each test opens a fresh, shown table and disposes it through using.
            HomeTable table = new HomeTable(new[] { "-input=" + Data("objects.xml"), "-definition=" + Data("definition.xml"), "-dccCommsId=HomeTableTests" });
            table.Show();
            return table;
        }

        [Test]
        public void SelectingARowSendsTheDefaultActionToTheHost()
        {
            using (HomeTable table = Open())
            {
                ListView list = (ListView)table.Controls.Find("m_lvTable", true)[0];
                Assert.AreEqual("Scene objects", table.Text);
                // The sample data holds three rows.
                Assert.AreEqual(3, list.Items.Count);
                list.Items.Cast<ListViewItem>().First(i => i.Text == "lamp").Selected = true;
                // Selecting a row sends the definition's default action with that row's name as
                // its argument.
                Assert.IsTrue(Host.Received("HomeSelectObject lamp"));
            }
        }

        [Test]
        public void TheFilterKeepsOnlyTheRowsItsTriggerMatches()
        {
            using (HomeTable table = Open())
            {
                ListView list = (ListView)table.Controls.Find("m_lvTable", true)[0];
                ((ComboBox)table.Controls.Find("m_cbFilter", true)[0]).SelectedIndex = 1;
                Assert.AreEqual(1, list.Items.Count);
                Assert.AreEqual("lamp", list.Items[0].Text);
            }
        }

        [Test]
        public void SortingANumberColumnPutsAnEmptyCellFirst()
        {
            using (HomeTable table = Open())
            {
                ListView list = (ListView)table.Controls.Find("m_lvTable", true)[0];
                // Empties the lamp's first number column, then calls the non-public OnColumnClick
                // through reflection to act like a header click; the empty cell sorts ahead of the
                // table and chair rows.
                list.Items.Cast<ListViewItem>().First(i => i.Text == "lamp").SubItems[1].Text = "";
                typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { new ColumnClickEventArgs(1) });
                Assert.AreEqual(new[] { "lamp", "table", "chair" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
            }
        }

        [Test]
        public void EveryPlaceholderOfAnActionIsReplacedByItsRowValue()
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // Each #string(...)# placeholder in the argument is evaluated against the row, so
            // @type and @name become light and lamp, giving light/lamp.
            doc.LoadXml("<Action><Name>Path</Name><IpcEvent>HomeShowPath</IpcEvent><IpcArgument>#string(@type)#/#string(@name)#</IpcArgument></Action>");
            System.Xml.XPath.XPathNavigator row = new System.Xml.XPath.XPathDocument(new StringReader("<Object name='lamp' type='light'/>")).CreateNavigator();
            // Moves from the document root to the Object element, so the attribute paths resolve
            // against it.
            row.MoveToFirstChild();
            DccCommsCall call = new Action(doc.DocumentElement).GetIpcMessage(new RowEntry(row));
            Assert.AreEqual("HomeShowPath", call.Function);
            Assert.AreEqual(new[] { "light/lamp" }, call.Args[0]);
        }
    }
}
