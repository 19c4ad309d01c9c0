/*
 * Checks that the document service records recently opened documents through the settings service,
 * and that a second run reads them back from the same file. Start builds a plug-in dictionary
 * holding a settings service for the file and a document service, starts them, then loads the
 * settings. The recent list is therefore read only after both plug-ins are started.
 */
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Pridaren.Editors.Host;
using Pridaren.Editors.Host.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace PridarenEditors.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// A stub document: only its path varies, its type is always "scene", and Read and Write
        /// always succeed.
        /// </summary>
        private class Document : IDocument
        {
            public string PathName { get; set; }
            public string Type { get { return "scene"; } }
            public bool Dirty { get; set; }
            public Control Control { get { return null; } }
            public bool Read() { return true; }
            public bool Write() { return true; }
        }

        [Test]
        public void RecentDocumentsOutliveTheRunThroughSettings()
        {
            string file = Path.Combine(Path.GetTempPath(), "PridarenEditorsTests", "Settings.xml");
            // The file is deleted first so the first run starts with no saved recent list.
            File.Delete(file);
            DocumentService documents = Start(file);
            var a = new Document { PathName = "/a.scene" };
            var b = new Document { PathName = "/b.scene" };
            documents.Add(a);
            documents.Add(b);
            // Removing b from the open documents leaves a active and alone in the open list.
            documents.RemoveFromOpen(b);
            Assert.AreSame(a, documents.ActiveDocument);
            CollectionAssert.AreEqual(new[] { a }, documents.OpenDocuments);
            ((SettingsService)documents.Plugins.GetPlugin<ISettingsService>()).Save();

            DocumentService again = Start(file);
            // The second run gets the recent list as XML text, with b's entry expected before a's.
            StringAssert.Contains("<info path=\"/b.scene\" type=\"scene\" /><info path=\"/a.scene\"", again.RecentDocuments);
            // Removing a from the recent list leaves one entry, b.
            again.Remove(a);
            Assert.AreEqual(1, again.RecentDocumentCount);
        }

        private static DocumentService Start(string settingsFile)
        {
            var plugins = new PluginDictionary();
            var settings = new SettingsService(settingsFile);
            var documents = new DocumentService();
            plugins.Add(settings);
            plugins.Add(documents);
            plugins.Start();
            settings.Load();
            return documents;
        }
    }
}
