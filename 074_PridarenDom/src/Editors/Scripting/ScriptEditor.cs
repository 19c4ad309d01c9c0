using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using Sce.Atf.Controls.SyntaxEditorControl;

namespace Pridaren.Dom.Editors.Scripting
{
    /// <summary>
    /// Base of the editors of plain script files: a document is one "script" object whose value is
    /// the file's text (read and written by ScriptPersister), shown in a text editor control that
    /// the subclass sets up for its language. The script schema (script.xsd, embedded) is
    /// registered on first use.</summary>
    public abstract class ScriptEditor : DomDocumentEditor
    {
        /// <summary>The namespace of the script schema</summary>
        public const string Namespace = "http://www.pridaren.com/scripting/1_0";

        /// <summary>Sets up the editor control for the editor's language</summary>
        protected abstract void ConfigureEditorControl(ISyntaxEditorControl editorControl);

        public override DomCollection CreateCollection(Uri uri, bool isNew)
        {
            RegisterSchema();
            return isNew ? new DomCollection(uri, new XmlQualifiedName("script", Namespace)) : Repository.ReadCollection(uri);
        }

        protected override DomDocument CreateDocument(DomCollection collection)
        {
            ISyntaxEditorControl editorControl = TextEditorFactory.CreateSyntaxHighlightingEditor();
            ConfigureEditorControl(editorControl);
            return new ScriptDocument(collection, this, editorControl);
        }

        protected override Type DocumentType
        {
            get { return typeof(ScriptDocument); }
        }

        protected override void RegisterPersisters()
        {
            RegisterSchema();
            DomPersister.RegisterPersister(new ScriptPersister(EditorInfo.Extensions));
        }

        private static void RegisterSchema()
        {
            if (DomSchemaRegistry.GetRootElement(new XmlQualifiedName("script", Namespace)) != null)
                return;
            var schemas = new XmlSchemaSet();
            using (var stream = typeof(ScriptEditor).Assembly.GetManifestResourceStream("Pridaren.Dom.script.xsd"))
                schemas.Add(XmlSchema.Read(stream, null));
            DomSchemaRegistry.Register(schemas);
        }
    }

    /// <summary>A script document: the editor control shows and edits the root object's text</summary>
    public class ScriptDocument : DomDocument
    {
        public ScriptDocument(DomCollection collection, DomDocumentEditor editor, ISyntaxEditorControl editorControl)
            : base(collection, editor)
        {
            m_editorControl = editorControl;
            m_editorControl.Text = MasterCollection.RootDomObject.Value as string;
            m_editorControl.EditorTextChanged += (s, e) => MasterCollection.RootDomObject.Value = m_editorControl.Text;
        }

        /// <summary>Gets the text editor's control</summary>
        public override Control Control
        {
            get { return m_editorControl.Control; }
        }

        /// <summary>Gets the text editor</summary>
        public ISyntaxEditorControl EditorControl
        {
            get { return m_editorControl; }
        }

        protected override void OnRead(EventArgs e)
        {
            m_editorControl.Text = MasterCollection.RootDomObject.Value as string;
            base.OnRead(e);
        }

        private readonly ISyntaxEditorControl m_editorControl;
    }
}
