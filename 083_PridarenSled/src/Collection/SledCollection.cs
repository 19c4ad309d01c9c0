using System;
using System.Collections.Generic;
using System.IO;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Sled.Shared;
using Sce.Atf;

namespace Pridaren.Sled.Collection
{
    /// <summary>
    /// A DOM collection the IDE edits and keeps in a file of its own: the project, or one of
    /// the debugger's lists. Write saves it to its URI.
    /// </summary>
    public class SledCollection : DomEditorContext
    {
        public SledCollection(DomCollection masterCollection)
            : base(masterCollection)
        {
        }

        /// <summary>Whether items equal to one already there may be added again.</summary>
        public bool AllowDuplicates { get; set; }

        public bool IsNew { get; set; }
        public string PathName { get; set; }
        public string ProjectName { get; set; }

        /// <summary>
        /// The first item below the root (at any depth when recursive) of the same type as the
        /// given one whose attributes hold the same values.
        /// </summary>
        public DomObject FindItem(DomObject item, bool recursive)
        {
            return Find(MasterCollection.RootDomObject, item, recursive);
        }

        public void RemoveAllItems()
        {
            DomObject root = MasterCollection.RootDomObject;
            foreach (DomObject child in new List<DomObject>(root.Children))
                root.RemoveChild(child);
        }

        public void Write()
        {
            using (Stream outputStream = new FileStream(MasterCollection.Uri.LocalPath, FileMode.Create, FileAccess.Write))
                MasterCollection.Write(outputStream);
            Dirty = false;
            IsNew = false;
        }

        private static DomObject Find(DomObject parent, DomObject item, bool recursive)
        {
            foreach (DomObject child in parent.Children)
            {
                if (child.Type == item.Type && SameAttributes(child, item))
                    return child;
                if (recursive)
                {
                    DomObject found = Find(child, item, true);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private static bool SameAttributes(DomObject a, DomObject b)
        {
            foreach (Pair<DomMetaAttribute, object> attribute in b.GetAttributes())
                if (!Equals(a.GetAttribute(attribute.First), attribute.Second))
                    return false;
            return true;
        }
    }

    /// <summary>The open project: a collection whose root is the project's files and folders.</summary>
    public class SledProject : SledCollection
    {
        public SledProject(DomCollection masterCollection)
            : base(masterCollection)
        {
        }

        public ISledProjectFilesType AsSledProjectType
        {
            get { return MasterCollection.RootDomObject.CreateInterface<SledProjectFilesType>(); }
        }

        /// <summary>Every file of the project, in all its folders.</summary>
        public SledProjectFilesFileType[] Files
        {
            get
            {
                List<SledProjectFilesFileType> files = new List<SledProjectFilesFileType>();
                AddFiles(AsSledProjectType, files);
                return files.ToArray();
            }
        }

        public int Count
        {
            get { return Files.Length; }
        }

        private static void AddFiles(ISledProjectFilesFolderType folder, List<SledProjectFilesFileType> files)
        {
            foreach (ISledProjectFilesFileType file in folder.Files)
                files.Add((SledProjectFilesFileType)file);
            foreach (ISledProjectFilesFolderType child in folder.Folders)
                AddFiles(child, files);
        }
    }
}
