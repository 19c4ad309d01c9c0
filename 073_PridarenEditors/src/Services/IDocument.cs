using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>A file the user edits.</summary>
    public interface IDocument
    {
        string PathName { get; set; }

        /// <summary>The kind of file, as its editor names it.</summary>
        string Type { get; }

        /// <summary>True while there are changes not written.</summary>
        bool Dirty { get; set; }

        /// <summary>The control showing the document, or null.</summary>
        Control Control { get; }

        bool Read();
        bool Write();
    }
}
