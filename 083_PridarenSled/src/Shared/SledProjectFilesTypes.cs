/*
 * Declares the project tree, with the interfaces the rest of the IDE uses and DOM-backed classes
 * that implement them. A project is a folder with an asset directory, languages and watches.
 * Folders hold files and folders, and files hold breakpoints. Each class keeps its data in
 * InternalObject: its properties read and write attributes and child lists through static keys
 * named after the schema's complex types. SledDocument, Breakpoint and LstItem are plain
 * properties that hold the editor and window objects tied to an entry. RefreshBreakpoints and
 * Setup move lines and states from editor markers into the DOM.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Dom;

namespace Pridaren.Sled.Shared
{
    public interface ISledProjectFilesBaseType
    {
        string Name { get; set; }
        /// <summary>
        /// The DOM object behind the entry; the other interfaces reach their data through it.
        /// </summary>
        DomObject InternalObject { get; }
    }

    public interface ISledProjectFilesFolderType : ISledProjectFilesBaseType
    {
        IList<ISledProjectFilesFileType> Files { get; }
        IList<ISledProjectFilesFolderType> Folders { get; }
    }

    /// <summary>The project: its files and folders, asset directory, languages and watches.</summary>
    public interface ISledProjectFilesType : ISledProjectFilesFolderType
    {
        string AssetDirectory { get; set; }
        IList<ISledProjectFilesLanguageType> Languages { get; }
        IList<ISledProjectFilesWatchType> Watches { get; }
    }

    /// <summary>
    /// A script of the project: its path relative to the asset directory and its breakpoints;
    /// SledDocument is the open document showing it, if any (not saved).
    /// </summary>
    public interface ISledProjectFilesFileType : ISledProjectFilesBaseType
    {
        string Path { get; set; }
        IList<ISledProjectFilesBreakpointType> Breakpoints { get; }
        ISledDocument SledDocument { get; set; }
        void RefreshBreakpoints();
    }

    /// <summary>
    /// A breakpoint of a project file. Breakpoint is the editor's marker while the file is open,
    /// LstItem the breakpoint window's row (neither is saved).
    /// </summary>
    public interface ISledProjectFilesBreakpointType
    {
        int Line { get; set; }
        bool Enabled { get; set; }
        string Condition { get; set; }
        bool ConditionEnabled { get; set; }
        ISledProjectFilesFileType File { get; }
        IBreakpoint Breakpoint { get; set; }
        ListViewItem LstItem { get; set; }
        void Setup(IBreakpoint breakpoint);
    }

    public interface ISledProjectFilesWatchType
    {
        string Name { get; set; }
    }

    public interface ISledProjectFilesLanguageType
    {
        string Name { get; set; }
    }

    /// <summary>
    /// Root of the DOM-backed classes. Its static fields are the schema keys the properties pass to
    /// InternalObject, so the class holds no data of its own.
    /// </summary>
    public class SledProjectFilesBaseType : DomObjectInterface, ISledProjectFilesBaseType
    {
        private const string kDomComplexType = "SledProjectFilesBaseType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        /// <summary>
        /// The "as string" cast gives null when the attribute is unset or not a string.
        /// </summary>
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }
    }

    public class SledProjectFilesFolderType : SledProjectFilesBaseType, ISledProjectFilesFolderType
    {
        private const string kDomComplexType = "SledProjectFilesFolderType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        [DomMetaElement("Files", kDomComplexType, "lua")]
        public static DomMetaElement FilesElement = null;
        /// <summary>
        /// Files and folders are separate child elements, so one folder's list never holds the
        /// other kind.
        /// </summary>
        public IList<ISledProjectFilesFileType> Files { get { return this.GetChildren<ISledProjectFilesFileType>(FilesElement); } }

        [DomMetaElement("Folders", kDomComplexType, "lua")]
        public static DomMetaElement FoldersElement = null;
        public IList<ISledProjectFilesFolderType> Folders { get { return this.GetChildren<ISledProjectFilesFolderType>(FoldersElement); } }
    }

    public class SledProjectFilesType : SledProjectFilesFolderType, ISledProjectFilesType
    {
        private const string kDomComplexType = "SledProjectFilesType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        [DomMetaAttribute("assetDirectory", kDomComplexType, "lua")]
        public static DomMetaAttribute AssetDirectoryAttribute = null;
        /// <summary>
        /// Stored as given; this class does not turn it into an absolute path.
        /// </summary>
        public string AssetDirectory { get { return InternalObject.GetAttribute(AssetDirectoryAttribute) as string; } set { InternalObject.SetAttribute(AssetDirectoryAttribute, value); } }

        [DomMetaElement("Languages", kDomComplexType, "lua")]
        public static DomMetaElement LanguagesElement = null;
        public IList<ISledProjectFilesLanguageType> Languages { get { return this.GetChildren<ISledProjectFilesLanguageType>(LanguagesElement); } }

        [DomMetaElement("Watches", kDomComplexType, "lua")]
        public static DomMetaElement WatchesElement = null;
        public IList<ISledProjectFilesWatchType> Watches { get { return this.GetChildren<ISledProjectFilesWatchType>(WatchesElement); } }
    }

    public class SledProjectFilesFileType : SledProjectFilesBaseType, ISledProjectFilesFileType
    {
        private const string kDomComplexType = "SledProjectFilesFileType";
        [DomComplexType(kDomComplexType, "lua")]
        public static new DomComplexType Type = null;

        [DomMetaAttribute("path", kDomComplexType, "lua")]
        public static DomMetaAttribute PathAttribute = null;
        public string Path { get { return InternalObject.GetAttribute(PathAttribute) as string; } set { InternalObject.SetAttribute(PathAttribute, value); } }

        [DomMetaElement("Breakpoints", kDomComplexType, "lua")]
        public static DomMetaElement BreakpointsElement = null;
        public IList<ISledProjectFilesBreakpointType> Breakpoints { get { return this.GetChildren<ISledProjectFilesBreakpointType>(BreakpointsElement); } }

        /// <summary>
        /// Not a DOM attribute, so this link to an open document lives only in memory.
        /// </summary>
        public ISledDocument SledDocument { get; set; }

        /// <summary>
        /// Takes the lines of the open document's markers into the breakpoints, since editing
        /// moves a marker with its line.
        /// </summary>
        public void RefreshBreakpoints()
        {
            foreach (ISledProjectFilesBreakpointType bp in Breakpoints)
                if (bp.Breakpoint != null && bp.Breakpoint.LineNumber != bp.Line)
                    bp.Line = bp.Breakpoint.LineNumber;
        }
    }

    public class SledProjectFilesBreakpointType : DomObjectInterface, ISledProjectFilesBreakpointType
    {
        private const string kDomComplexType = "SledProjectFilesBreakpointType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        /// <summary>The breakpoint window's columns, in the order of its row's cells.</summary>
        public static readonly string[] ColumnNames = { "Enabled", "File", "Line", "Condition", "Condition Enabled" };

        [DomMetaAttribute("line", kDomComplexType, "lua")]
        public static DomMetaAttribute LineAttribute = null;
        /// <summary>
        /// The unboxing casts throw when the attribute is unset or of another type, so line and
        /// enabled must be set before they are read. Setup sets both.
        /// </summary>
        public int Line { get { return (int)InternalObject.GetAttribute(LineAttribute); } set { InternalObject.SetAttribute(LineAttribute, value); } }

        [DomMetaAttribute("enabled", kDomComplexType, "lua")]
        public static DomMetaAttribute EnabledAttribute = null;
        public bool Enabled { get { return (bool)InternalObject.GetAttribute(EnabledAttribute); } set { InternalObject.SetAttribute(EnabledAttribute, value); } }

        [DomMetaAttribute("condition", kDomComplexType, "lua")]
        public static DomMetaAttribute ConditionAttribute = null;
        public string Condition { get { return InternalObject.GetAttribute(ConditionAttribute) as string; } set { InternalObject.SetAttribute(ConditionAttribute, value); } }

        [DomMetaAttribute("conditionenabled", kDomComplexType, "lua")]
        public static DomMetaAttribute ConditionEnabledAttribute = null;
        /// <summary>
        /// Reading ConditionEnabled throws the same way as Line while the attribute is unset.
        /// </summary>
        public bool ConditionEnabled { get { return (bool)InternalObject.GetAttribute(ConditionEnabledAttribute); } set { InternalObject.SetAttribute(ConditionEnabledAttribute, value); } }

        /// <summary>The file the breakpoint belongs to: its parent.</summary>
        public ISledProjectFilesFileType File
        {
            // A new interface is made from the parent on each get; a breakpoint with no parent
            // gives null.
            get { return InternalObject.Parent == null ? null : InternalObject.Parent.CreateInterface<ISledProjectFilesFileType>(); }
        }

        /// <summary>
        /// Breakpoint is the editor marker and LstItem the window row; both live outside the DOM,
        /// unlike Line and Enabled.
        /// </summary>
        public IBreakpoint Breakpoint { get; set; }
        public ListViewItem LstItem { get; set; }

        /// <summary>Takes line and state from an editor's marker and keeps the marker.</summary>
        public void Setup(IBreakpoint breakpoint)
        {
            Breakpoint = breakpoint;
            // Line and Enabled come from the marker, and ConditionEnabled from its Marker flag.
            // Condition is left unchanged, so a condition set earlier survives.
            Line = breakpoint.LineNumber;
            Enabled = breakpoint.Enabled;
            ConditionEnabled = breakpoint.Marker;
        }
    }

    /// <summary>
    /// A watch entry holds only a name, kept in the DOM like the other entries.
    /// </summary>
    public class SledProjectFilesWatchType : DomObjectInterface, ISledProjectFilesWatchType
    {
        private const string kDomComplexType = "SledProjectFilesWatchType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }
    }

    /// <summary>
    /// A language entry holds only a name, stored under the same "name" key as watches.
    /// </summary>
    public class SledProjectFilesLanguageType : DomObjectInterface, ISledProjectFilesLanguageType
    {
        private const string kDomComplexType = "SledProjectFilesLanguageType";
        [DomComplexType(kDomComplexType, "lua")]
        public static DomComplexType Type = null;

        [DomMetaAttribute("name", kDomComplexType, "lua")]
        public static DomMetaAttribute NameAttribute = null;
        public string Name { get { return InternalObject.GetAttribute(NameAttribute) as string; } set { InternalObject.SetAttribute(NameAttribute, value); } }
    }
}
