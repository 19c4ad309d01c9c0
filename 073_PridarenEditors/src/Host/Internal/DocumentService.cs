/*
 * Tracks the open documents and the active one, and holds the recent-document list as an XML
 * string in m_recent. Each change parses that string afresh with LoadRecent, edits the element
 * tree and writes its InnerXml back, so the string is the only stored state, and an empty or
 * broken value reads as an empty list. Init registers RecentDocuments with the settings service so
 * the list persists between runs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host.Internal
{
    /// <summary>
    /// Keeps the open documents, the active one, and the recently used ones as XML
    /// (&lt;RecentDocuments&gt;&lt;info path="..." type="..."/&gt;...), most recent first, which
    /// the settings service saves between runs.
    /// </summary>
    public partial class DocumentService : PluginBase, IDocumentService
    {
        public const int MaxRecentDocuments = 10;

        /// <summary>
        /// A copy is returned, so callers can add or remove documents while enumerating it.
        /// </summary>
        public IEnumerable<IDocument> OpenDocuments { get { return m_open.ToArray(); } }

        public IDocument ActiveDocument { get; set; }

        public void Add(IDocument document)
        {
            if (!m_open.Contains(document))
                m_open.Add(document);
            // Adding a document that is already open only makes it active and moves it to the top
            // of the recent list.
            ActiveDocument = document;
            AddRecent(document.PathName, document.Type);
        }

        public void Remove(IDocument document)
        {
            RemoveFromOpen(document);
            XmlElement root = LoadRecent();
            // Every entry with the document's path is removed, whatever its type.
            foreach (XmlElement info in root.SelectNodes("info[@path=$path]".Replace("$path", Quote(document.PathName))))
                root.RemoveChild(info);
            m_recent = root.OwnerDocument.InnerXml;
        }

        public void RemoveFromOpen(IDocument document)
        {
            m_open.Remove(document);
            // If the removed document was active, the last one added that is still open becomes
            // active, or none when the list is empty.
            if (ActiveDocument == document)
                ActiveDocument = m_open.Count > 0 ? m_open[m_open.Count - 1] : null;
        }

        public void Register(IDocumentClient client)
        {
            m_clients.Add(client);
        }

        /// <summary>The recent documents as XML.</summary>
        public string RecentDocuments
        {
            get { return LoadRecent().OwnerDocument.InnerXml; }
            set { m_recent = value; }
        }

        public int RecentDocumentCount { get { return LoadRecent().SelectNodes("info").Count; } }

        protected override bool Init(PluginDictionary plugins)
        {
            // Without a settings service the recent list lasts only for this run.
            ISettingsService settings = plugins.TryGetPlugin<ISettingsService>();
            if (settings != null)
                settings.RegisterSettings(new System.Guid("{0B5A5D3C-6F0E-4C59-9C0F-3E8D4A1B2C71}"),
                    new PropertyDescriptorCollection(new PropertyDescriptor[] { new BoundPropertyDescriptor(this, "RecentDocuments", "Recent documents", null, null) }));
            return base.Init(plugins);
        }

        private void AddRecent(string path, string type)
        {
            XmlElement root = LoadRecent();
            // An entry with the same path and type is dropped first, so adding it again moves it
            // to the top instead of duplicating it.
            foreach (XmlElement old in root.SelectNodes("info"))
                if (old.GetAttribute("path") == path && old.GetAttribute("type") == type)
                    root.RemoveChild(old);
            XmlElement info = root.OwnerDocument.CreateElement("info");
            info.SetAttribute("path", path);
            info.SetAttribute("type", type);
            root.PrependChild(info);
            // With MaxRecentDocuments at 10, an eleventh entry pushes the oldest one off the end.
            while (root.ChildNodes.Count > MaxRecentDocuments)
                root.RemoveChild(root.LastChild);
            m_recent = root.OwnerDocument.InnerXml;
        }

        private XmlElement LoadRecent()
        {
            // A null resolver keeps the parser from fetching external entities or DTDs.
            var document = new XmlDocument { XmlResolver = null };
            try
            {
                document.LoadXml(string.IsNullOrEmpty(m_recent) ? "<RecentDocuments/>" : m_recent);
            }
            catch (XmlException)
            {
                document.LoadXml("<RecentDocuments/>");
            }
            return document.DocumentElement;
        }

        private static string Quote(string text)
        {
            // Wraps the path in an XPath string literal, using double quotes when it holds an
            // apostrophe, so O'Neil.map becomes "O'Neil.map".
            return text.Contains("'") ? "\"" + text + "\"" : "'" + text + "'";
        }

        private readonly List<IDocument> m_open = new List<IDocument>();
        private readonly List<IDocumentClient> m_clients = new List<IDocumentClient>();
        private string m_recent;
    }
}
