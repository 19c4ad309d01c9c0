/*
 * Merges DOM elements queued with AddElement into a document's master collection when Do is
 * called. For each queued element, Do reads its "attribute" children for a LocatorType and a Name,
 * and UpdateElement then looks that name up as an id. If no object has that id, the user is asked
 * whether to import it. On yes, a new object of the mapped schema type is built, each of its
 * IConstructible interfaces runs Construct, IImportable loads the data, and the object is named
 * and added to the root game's object folder. If an object with that id exists, its IImportable
 * takes the data, or the user is asked to rename.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;

using Pridaren.Editors.Plugins;
using Game = Pridaren.Games.Editors.Internal.Game;
using GameObjectFolder = Pridaren.Games.Editors.Internal.GameObjectFolder;

using System.Xml;

namespace SceneEditor
{
    // "imports" certain elements from another document, at the root of the file (merges them into one document)
    public class ElementImporter : PluginBase
    {
        // Fields
        private List<DomObject> m_elementList = new List<DomObject>();
        /// <summary>
        /// Set by AddElement and cleared on the next idle tick; nothing else in the shown code
        /// reads it.
        /// </summary>
        private bool m_dirty;
        private SceneConfigEditor m_editor;

        // Public methods
        public void AddElement(DomObject obj)
        {
            m_elementList.Add(obj);
            m_dirty = true;
            // Each call subscribes the handler once more.
            Application.Idle += new EventHandler(Application_Idle);
        }

        // Do method
        public void Do(IDomDocument document)
        {
            foreach (DomObject customData in m_elementList)
            {
                // Both stay empty when the element has no matching attribute; an empty type later
                // makes GetType return null.
                string type = "";
                string name = "";

                IList<DomObject> attributes = customData.GetChildren("attribute");
                foreach (DomObject attribute in attributes)
                {
                    Object attr = attribute.GetAttribute("name");
                    string attrString = attr.ToString();
                    // Keys other than these two are ignored, and a later attribute with the same
                    // key overwrites an earlier one.
                    switch (attrString)
                    {
                        case "LocatorType":
                            type = attribute.Value.ToString();
                            break;
                        case "Name":
                            name = attribute.Value.ToString(); ;
                            break;
                    }
                }
                UpdateElement(document.MasterCollection, customData, type, name);
            }
            // Reached only when every element was handled; if UpdateElement throws, the whole list
            // stays queued for the next Do.
            m_elementList.Clear();
        }

        private void UpdateElement(DomCollection collection, DomObject customData, string type, string name)
        {
            // The element's Name attribute doubles as the id searched here.
            DomObject obj = collection.FindId(name); //The id in the master collection
            if (obj == null)
            {
                if (MessageBox.Show("There is new " + type + " named " + name + ". Do you wish to import it?", "Import", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Only "VideoScreen" maps to a schema type, so any other LocatorType ends at
                    // the message below.
                    DomComplexType ctype = GetType(type);
                    if (ctype == null)
                    {
                        MessageBox.Show("Cannot import " + name + ": unknown type " + type + ".");
                        return;
                    }
                    DomObject newObject = new DomObject(ctype);

                    // Each IConstructible interface registered for the new object runs Construct
                    // before Import is called on it.
                    var pluginInterfaces = DomInterfaceRegistry.CreateInterfaces<IConstructible>(newObject);
                    foreach (var dc in pluginInterfaces)
                    {
                        dc.Construct();
                    }

                    DesignView design = Plugins.GetPlugin<DesignView>();

                    if (newObject.CanCreateInterface<IImportable>())
                    {
                        IImportable imp = newObject.CreateInterface<IImportable>();
                        imp.Import(customData);
                        // Set after Import, so this name wins over any name the imported data
                        // carried.
                        newObject.SetAttribute("name", name);
                        // Added to the root game object folder, so the document keeps it and
                        // the next import finds it by its id.
                        collection.RootDomObject.CreateInterface<Game>().GetFolder<GameObjectFolder>().AddChild(newObject);
                    }
                    else
                    {
                        throw new SystemException("Import failed: Not an importable type");
                    }
                }
            }
            else
            {
                // The existing object is updated in place rather than replaced.
                IImportable imp = obj.CreateInterface<IImportable>();
                if (imp != null)
                {
                    imp.Import(customData);
                }
                else
                {
                    MessageBox.Show("You are trying to import an element of type " + type + " called " + name + ", however there is already an element named " + name + ". Please rename the object to import.");
                }
            }
        }

        /// <summary>
        /// Maps a LocatorType string to its complex type in the scene editor schema namespace;
        /// "VideoScreen" gives videoScreenType, anything else gives null.
        /// </summary>
        public static DomComplexType GetType(string type)
        {
            string t = type;
            switch (t)
            {
                case "VideoScreen":
                    return DomSchemaRegistry.GetComplexType(new XmlQualifiedName("videoScreenType", "http://home.soltaza.net/schema/sceneeditor/1_1_0"));
            }
            return null;
		}

        /// <summary>
        /// Only clears the dirty flag set by AddElement.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if(m_dirty)
            {
                try
                {
                    m_dirty = false;
                }
                catch { }
            }
        }

        // editor property
        public SceneConfigEditor Editor
        {
            set { m_editor = value; }
        }
    }
}
