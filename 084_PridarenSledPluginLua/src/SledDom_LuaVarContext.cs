/*
 * Manages a DOM collection of Lua variables in which a dotted name such as "a.b.c" is stored as a
 * node nested under the nodes named by its prefixes "a" and "a.b". The light context finds and
 * inserts nodes by walking down from the root. At each level it matches the next dotted prefix
 * against a child's attribute or INameable name, and it falls back to the root when a parent is
 * missing. The second context marks itself dirty on every child insert or removal in the
 * collection. Its Write saves the collection to the Uri's local path and clears Dirty and IsNew
 * only once the file is written.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Sled.Util;
using Pridaren.Utilities;

namespace Pridaren.Sled.Plugin.Lua
{
    public class SledDomLightLuaVarContext : DomEditorContext
    {
        public SledDomLightLuaVarContext(DomCollection masterCollection) 
            : base(masterCollection)
        {}

        /// <summary>
        /// Returns the node whose szAttribute value equals szValue, descending one level per dot,
        /// or null when nothing matches. Each level compares against the whole prefix up to a dot,
        /// not a single segment. For "a.b.c" with dot offsets 1 and 3 it looks for "a" among the
        /// root's children, then "a.b" among that node's children, then "a.b.c" below that.
        /// </summary>
        public virtual DomObject FindItemByAttribute(string szAttribute, string szValue)
        {
            int[] indices = SledUtil.IndicesOf(szValue, '.');
            // A name without dots is only searched among the root's direct children, in the else
            // branch.
            if (indices.Length > 0)
            {
                int iIndex = 0;
                // The loop has no step clause: curr advances only when a prefix matches, so a
                // level with no match keeps the same node and tries the next, longer prefix there.
                // With a root child named "a.b", a lookup of "a.b.c" misses "a", then matches
                // "a.b" at the root.
                for (DomObject curr = MasterCollection.RootDomObject;
                    null != curr;
                    )
                {
                    // iIndex only exceeds indices.Length after the full value itself has been
                    // tried, so every prefix is used up and the result is null.
                    if (iIndex > indices.Length)
                    {
                        curr = null;
                        break;
                    }
                    // For iIndex below the dot count this is the text before that dot; at iIndex
                    // equal to indices.Length it is the whole value.
                    string szToFind = (iIndex < indices.Length) ? szValue.Substring(0, indices[iIndex]) : szValue;
                    iIndex++;

                    // In this light variant a node without children ends the search with null.
                    if (curr.HasChildren)
                    {
                        foreach (DomObject child in curr.Children)
                        {
                            // Any exception from reading the attribute is swallowed and that child
                            // is skipped.
                            try
                            {
                                string szTest = child.GetAttribute(szAttribute) as string;
                                if (szTest == szToFind)
                                {
                                    // Only a match on the full value, after iIndex was raised past
                                    // indices.Length, is returned; a prefix match descends into
                                    // that child instead.
                                    if (iIndex > indices.Length)
                                        return child;
                                    else
                                    {
                                        curr = child;
                                        break;
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    else
                        curr = null;
                }
            }
            else
            {
                // Children whose attribute is not a string give null here and never match a
                // non-null szValue.
                foreach (DomObject objChild in this.MasterCollection.RootDomObject.Children)
                {
                    string szNameTest = objChild.GetAttribute(szAttribute) as string;
                    if (szNameTest == szValue)
                        return objChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Insert checks this only on its ordered path. It refuses null input, a missing root, an
        /// object the root cannot parent, or one without an INameable interface, since Insert reads
        /// the name through that interface.
        /// </summary>
        public virtual bool CanInsert(DomObject domObject)
        {
            if (null == domObject)
                return false;
            if (null == this.MasterCollection.RootDomObject)
                return false;
            if (false == this.MasterCollection.RootDomObject.CanParent(domObject))
                return false;

            if (false == domObject.CanCreateInterface<INameable>())
                return false;

            return true;
        }

        /// <summary>
        /// Adds domObject to the tree and returns it, or returns null when the ordered path's
        /// CanInsert check fails. Every AddChild call uses the first child element of the root's
        /// type, also when the parent is a nested node.
        /// </summary>
        public virtual DomObject Insert(DomObject domObject, bool bProperOrder)
        {
            // The unordered path skips CanInsert and nesting and always adds at the root.
            if(false == bProperOrder)
            {
                //Just add the new DomObject
                MasterCollection.RootDomObject.AddChild(MasterCollection.RootDomObject.Type.Children[0], domObject);
                return domObject;
            }

            if (false == CanInsert(domObject))
                return null;
            string szNameToInsert = domObject.CreateInterface<INameable>().Name;

            //Try to nest this guy if possible
            int[] indices = SledUtil.IndicesOf(szNameToInsert, '.');
            // Set once the object sits under a nested parent; the loop condition stops on it and
            // the root fallback below is skipped.
            bool bAdded = false;

            if (indices.Length > 0)
            {
                int iIndex = 0;

                for (DomObject curr = MasterCollection.RootDomObject;
                    null != curr && false == bAdded;
                    )
                {
                    // Unlike the lookup, only the prefixes before each dot are matched here, never
                    // the full name, because the object goes beneath the node named by its last
                    // prefix.
                    if (iIndex > indices.Length)
                    {
                        curr = null;
                        break;
                    }
                    string szToFind = null;
                    try
                    {
                        // Once iIndex has passed the last dot the index lookup throws; the
                        // exception is logged and szToFind stays null, which ends the loop just
                        // below.
                        szToFind = szNameToInsert.Substring(0, indices[iIndex++]);
                    }
                    catch (Exception ex)
                    {
                        OutDevice.OutLine(MessageType.Error, "Problem: " + ex.Message);
                    }
                    if (string.IsNullOrEmpty(szToFind))
                        break;

                    // For "a.b.c" with dots at 1 and 3, "a" is matched at the root, iIndex becomes
                    // 1 and curr moves to it. Then "a.b" is matched among its children with iIndex
                    // at 2, which equals the dot count, so the object is added under "a.b".
                    if (curr.HasChildren)
                    {
                        bool bFound = false;
                        foreach (DomObject child in curr.Children)
                        {
                            string szNameTest = child.CreateInterface<INameable>().Name;
                            if (szNameTest == szToFind)
                            {
                                bFound = true;
                                if (iIndex >= indices.Length)
                                {
                                    child.AddChild(MasterCollection.RootDomObject.Type.Children[0], domObject);
                                    bAdded = true;
                                    break;
                                }
                                else
                                {
                                    curr = child;
                                    break;
                                }
                            }
                        }
                        // A missed level is reported but curr stays where it is, so the next,
                        // longer prefix is tried at the same node.
                        if (false == bFound)
                            OutDevice.OutLine(MessageType.Error, szNameToInsert + ": failed to find base table!");
                    }
                }
            }

            // A dotted name whose base table was not found, as well as any undotted name, ends up
            // as a direct child of the root.
            if(false == bAdded)
            {
                if(szNameToInsert.IndexOf('.') != -1)
                    OutDevice.OutLine(MessageType.Error, szNameToInsert + " failed to find base table");
                MasterCollection.RootDomObject.AddChild(MasterCollection.RootDomObject.Type.Children[0], domObject);
            }

            return domObject;
        }
    }

    
    public class SledDomLuaVarContext : DomEditorContext
    {
        /// <summary>
        /// Subscribes to the collection's child events so that every insertion or removal it
        /// reports sets Dirty; Write clears the flag again.
        /// </summary>
        public SledDomLuaVarContext(DomCollection masterCollection) 
            : base(masterCollection)
        {
            MasterCollection.ChildRemoved += new EventHandler<ChildEventArgs>(MasterCollection_ChildRemoved);
            MasterCollection.ChildInserted += new EventHandler<ChildEventArgs>(MasterCollection_ChildInserted);
        }

        void MasterCollection_ChildRemoved(object sender, ChildEventArgs e)
        {
            //we are now dirty because we removed the child
            Dirty = true;
        }

        void MasterCollection_ChildInserted(object sender, ChildEventArgs e)
        {
            //we are now dirty because of a new child
            Dirty = true;
        }

        public virtual DomObject FindItemByAttribute(string szAttribute, string szValue)
        {
            // Unlike the light variant, an empty root returns null at once.
            if (false == MasterCollection.RootDomObject.HasChildren)
                return null;
            int[] indices = SledUtil.IndicesOf(szValue, '.');
            if (indices.Length > 0)
            {
                int iIndex = 0;
                for (DomObject curr = MasterCollection.RootDomObject;
                    null != curr;
                    )
                {
                    if (iIndex > indices.Length)
                    {
                        curr = null;
                        break;
                    }
                    string szToFind = (iIndex < indices.Length) ? szValue.Substring(0, indices[iIndex]) : szValue;
                    iIndex++;

                    // A childless node here does not end the loop; iIndex keeps rising until the
                    // exhausted check breaks out with null.
                    if (curr.HasChildren)
                    {
                        foreach (DomObject child in curr.Children)
                        {
                            try
                            {
                                string szTest = child.GetAttribute(szAttribute) as string;
                                if (szTest == szToFind)
                                {
                                    if (iIndex > indices.Length)
                                        return child;
                                    else
                                    {
                                        curr = child;
                                        break;
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            else
            {
                foreach (DomObject objChild in this.MasterCollection.RootDomObject.Children)
                {
                    string szNameTest = objChild.GetAttribute(szAttribute) as string;
                    if (szNameTest == szValue)
                        return objChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Static, so declining the second prompt stops the read-only questions for every instance
        /// of this context for the rest of the process.
        /// </summary>
        protected static bool s_bKeepNagging = true;
        /// <summary>
        /// Saves the collection to MasterCollection.Uri.LocalPath, not to PathName. A read-only
        /// file is written only if the user agrees to clear the attribute; otherwise the method
        /// returns with Dirty and IsNew unchanged.
        /// </summary>
        public virtual void Write()
        {
            if (File.Exists(MasterCollection.Uri.LocalPath))
            {
                FileAttributes atts = File.GetAttributes(MasterCollection.Uri.LocalPath);

                //check for the read-only attribute
                if ((atts & FileAttributes.ReadOnly) != 0)
                {
                    bool bMadeWritable = false;
                    // Once nagging is off, read-only files are skipped without asking, so
                    // bMadeWritable stays false and nothing is written.
                    if (s_bKeepNagging)
                    {
                        if (DialogResult.Yes == MessageBox.Show(MasterCollection.Uri.LocalPath
                            + " is read only!"
                            + "\n Would you like to overwrite this property and make the file writable?",
                            "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error))
                        {
                            // FileAttributes.Normal replaces all attributes, so flags such as
                            // Hidden are cleared along with ReadOnly.
                            File.SetAttributes(MasterCollection.Uri.LocalPath, FileAttributes.Normal);
                            bMadeWritable = true;
                        }
                        else if(DialogResult.Yes == MessageBox.Show("Would you liked to ignore read-only file errors?",
                            "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            // Answering yes to the second question silences both prompts from then
                            // on; the current write is still skipped.
                            s_bKeepNagging = false;
                        }
                    }


                    //Leave this function and do not write the file since it is read only
                    if (false == bMadeWritable)
                        return;
                }
            }

            // FileMode.Create truncates an existing file or creates a new one, so the collection
            // replaces the file's previous content.
            using (Stream outputStream = new FileStream(MasterCollection.Uri.LocalPath, FileMode.Create, FileAccess.Write))
            {
                MasterCollection.Write(outputStream);
            }

            // Reached only after the stream was written and closed; an exception from the file
            // calls leaves both flags as they were.
            Dirty = false;
            IsNew = false;
        }


        protected bool m_bDirty;
        /// <summary>
        /// A plain flag that raises no event; the child handlers set it and Write clears it.
        /// </summary>
        public virtual bool Dirty
        {
            get
            {
                return m_bDirty;
            }
            set
            {
                m_bDirty = value;
            }
        }

        protected bool m_bIsNew;
        /// <summary>
        /// Write sets this to false after saving; nothing else in this class sets it.
        /// </summary>
        public virtual bool IsNew
        {
            get
            {
                return m_bIsNew;
            }
            set
            {
                m_bIsNew = value;
            }
        }

        protected string m_pathName;
        /// <summary>
        /// Only stored here; Write does not read it.
        /// </summary>
        public virtual string PathName
        {
            get
            {
                return m_pathName;
            }
            set
            {
                m_pathName = value;
            }
        }
    }
}
