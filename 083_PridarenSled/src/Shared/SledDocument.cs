/*
 * Defines what an open script or text document exposes and the SledDocument that implements it on
 * top of a syntax editor. The editor holds the text, the modified flag and the breakpoint markers,
 * and the document reads and writes them. Text is loaded with line endings folded to "\n" and
 * saved with the platform's newline. FakeProjectFile builds a fresh, unattached project entry from
 * PathName and SledShared.AssetDirectory on each call, so PathName and the asset directory must be
 * set before it is used.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Editors.Services;
using Pridaren.Sled.Util;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// A script or text file open in the IDE. SledProjectFile is its project entry while the
    /// file belongs to the open project; FakeProjectFile is an entry made from its path, to
    /// find or add it there.
    /// </summary>
    public interface ISledDocument : IDocument
    {
        ISyntaxEditorControl Editor { get; }
        bool IsNew { get; set; }
        ISledProjectFilesFileType SledProjectFile { get; set; }
        ISledProjectFilesFileType FakeProjectFile { get; }

        bool IsValidLine(int line);
        bool IsBreakpointSet(int line);
        bool IsBreakpointEnabled(int line);
    }

    public class SledDocument : ISledDocument
    {
        private readonly SyntaxEditorControl m_editor;
        private readonly Languages m_language;

        public SledDocument(Languages language)
        {
            m_language = language;
            m_editor = new SyntaxEditorControl(language.ToString());
            // Tagging the control with its document lets code that only has the control, such as a
            // tab, get back to the SledDocument.
            m_editor.Control.Tag = this;
            // Forwards the editor's event with the editor as sender.
            m_editor.LineCountChanged += (s, e) =>
            {
                if (DocumentLineCountChanged != null)
                    DocumentLineCountChanged(m_editor, e);
            };
        }

        /// <summary>Raised with the editor as sender when the document gains or loses lines.</summary>
        public event EventHandler<DocumentLineCountChangedArgs> DocumentLineCountChanged;

        public ISyntaxEditorControl Editor { get { return m_editor; } }
        public Control Control { get { return m_editor.Control; } }
        public string Type { get { return m_language.ToString(); } }
        public bool IsNew { get; set; }
        public ISledProjectFilesFileType SledProjectFile { get; set; }

        public string PathName
        {
            get { return m_pathName; }
            set
            {
                m_pathName = value;
                // The tab or window text shows only the file name, for example "a.lua" for
                // "C:\game\scripts\a.lua".
                Control.Text = Path.GetFileName(value);
            }
        }

        public bool Dirty
        {
            // Dirty is the editor's modified flag itself, so an edit sets it and Write clears it.
            get { return m_editor.Modified; }
            set { m_editor.Modified = value; }
        }

        public ISledProjectFilesFileType FakeProjectFile
        {
            get
            {
                // A new DOM object is created on every get and never added to the project tree.
                // Its Path comes from SledUtil.GetRelativePath of PathName against
                // SledShared.AssetDirectory, and Name is the bare file name.
                SledProjectFilesFileType file = new DomObject(SledProjectFilesFileType.Type).CreateInterface<SledProjectFilesFileType>();
                file.Name = Path.GetFileName(PathName);
                file.Path = SledUtil.GetRelativePath(PathName, SledShared.AssetDirectory);
                return file;
            }
        }

        public bool Read()
        {
            // Exceptions from opening the file pass to the caller; the bool result is only true.
            using (FileStream stream = File.OpenRead(PathName))
                return Read(stream);
        }

        public bool Read(Stream stream)
        {
            // Decodes as UTF-8 unless a byte order mark says otherwise, and folds CRLF to LF:
            // "a\r\nb" becomes "a\nb". Disposing the reader also closes the stream.
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 4096))
                m_editor.Text = reader.ReadToEnd().Replace("\r\n", "\n");
            return true;
        }

        public bool Write()
        {
            // Turns each "\n" back into Environment.NewLine, so "a\nb" is saved as "a\r\nb" on
            // Windows. If writing throws, Dirty and IsNew keep their values.
            File.WriteAllText(PathName, m_editor.Text.Replace("\n", Environment.NewLine));
            Dirty = false;
            IsNew = false;
            return true;
        }

        /// <summary>A breakpoint can sit on a line of the document that holds more than blanks.</summary>
        public bool IsValidLine(int line)
        {
            return line >= 1 && line <= m_editor.LineCount && m_editor.GetLineText(line).Trim().Length > 0;
        }

        public bool IsBreakpointSet(int line)
        {
            return m_editor.GetBreakpoint(line) != null;
        }

        public bool IsBreakpointEnabled(int line)
        {
            // GetBreakpoint returns null where the line has no marker.
            IBreakpoint bp = m_editor.GetBreakpoint(line);
            return bp != null && bp.Enabled;
        }

        private string m_pathName;
    }
}
