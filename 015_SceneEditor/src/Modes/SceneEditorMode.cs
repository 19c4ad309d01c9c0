using System;
using System.Collections.Generic;
using Pridaren.Dom;

namespace SceneEditor.Modes
{
    /// <summary>
    /// Mode settings come from the mode's file. The array fields stay null until a derived mode
    /// fills them.
    /// </summary>
    public abstract class SceneEditorMode
    {        
        private string m_name;
        private AvailableModes m_enum;

        /// <summary>
        /// Indicates whether this mode limits its palette to the dom types defined in the mode's file.
        /// </summary>
        protected bool m_limitPalette = false;

        /// <summary>
        /// Indicated whether the object can be selected in scene editor via ray casting. 
        /// </summary>
        protected bool m_limitSelection = false;

        /// <summary>
        /// Categories is used in scene editor to allow you to organize bins into groups.
        /// This allows you to hide or show groups of bins.
        /// For example, ["Visual", "Sound", "Misc"];
        /// </summary>
        protected string[] m_categories = null;

        /// <summary>
        /// This array contains all dom types that will show up in this mode's palette.
        /// Dom types are typically defined in a dom binding
        /// </summary>
        protected DomComplexType[] m_paletteTypes = null;

        /// <summary>
        /// This array contains all dom types that you can select in this mode.
        /// Dom types are typically defined in a dom binding
        /// </summary>
        protected DomComplexType[] m_selectableTypes = null;

        /// <summary>
        /// Called when this mode becomes active
        /// </summary>
        public abstract void OnActivate();

        /// <summary>
        /// Called when this mode is no longer active
        /// </summary>
        public abstract void OnDeactivate();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public SceneEditorMode(string name)
        {
            // This goes through the Name setter, so the enum is set at construction only when the
            // name is one of the two known strings.
            Name = name;
        }
               

        /// <summary>
        /// Get/Set the name of this mode
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set 
            { 
                m_name = value;
                // Only the names "Design Mode" and "Audio Mode" update the enum. Any other name
                // leaves the previous enum value, so Name and Enum can disagree.
                switch(m_name)
                {
                    case("Design Mode"):
                        m_enum = AvailableModes.Design;
                        break;
                    case ("Audio Mode"):
                        m_enum = AvailableModes.Audio;
                        break;
                }                        
            }
        }


        /// <summary>
        /// Get/Set the mode enum
        /// </summary>
        public AvailableModes Enum
        {
            get { return m_enum; }
            set 
            { 
                m_enum = value;
                // Only Design and Audio set a matching name. Other values keep the old name.
                switch(m_enum)
                {
                    case AvailableModes.Design:
                        m_name = "Design Mode";
                        break;
                    case AvailableModes.Audio:
                        m_name = "Audio Mode";
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Get/Set whether this mode limits it palette to a set of dom types
        /// defined in the mode's file.
        /// </summary>
        public bool LimitPalette
        {
            get { return m_limitPalette; }
            set { m_limitPalette = value; }
        }


        /// <summary>
        /// Get/Set whether this mode limits the actual selectability of
        /// objects in the scene editor.
        /// </summary>
        public bool LimitSelection
        {
            get { return m_limitSelection; }
            set { m_limitSelection = value; }
        }


        /// <summary>
        /// Get the categories of this mode's palette as defined in the mode's file
        /// </summary>
        public string[] Categories
        {
            get { return m_categories; }
        }


        /// <summary>
        /// Get the dom types to display in this mode's palette as defined in the mode's file
        /// </summary>
        public DomComplexType[] PaletteTypes
        {
            get { return m_paletteTypes; }
        }


        /// <summary>
        /// Get the dom types that are selectable in this mode as defined in the mode's file
        /// </summary>
        public IEnumerable<DomComplexType> SelectableTypes
        {
            // This can return null when no selectable types are set, so callers must check before
            // enumerating.
            get { return m_selectableTypes; }
        }
    }
}
