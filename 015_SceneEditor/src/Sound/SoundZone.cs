/*
 * Binds the sub zone and sound zone DOM types, both fixed to "Audio Mode". After attach, a sound
 * zone makes sure it has a subzone child named "Zone" and creates its IVisible interface. A
 * subzone inserted while the editor is outside Audio Mode has its display proxy hidden. Setting
 * the sound attribute fills sound_type with the root type reported by the bank lister. Hierarchy
 * views see only the subzone children.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using SceneEditor;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;

namespace SceneEditor.Sound
{
	public class SubSoundZone : DomObjectInterface, IVisibleInMode
	{
		[DomComplexType("subSoundZoneType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		new public static DomComplexType Type;

		public string VisibleInMode
		{
			get
			{
				return "Audio Mode";
			}

			set
			{
			}
		}
	}

	public class SoundZone : DomObjectInterface, IHierarchical, IVisibleInMode
    {
        [DomComplexType("soundZone2Type", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        new public static DomComplexType Type;

        protected override void OnAfterAttach()
        {
            DomObject subzone = InternalObject.GetOrCreateChild("subzone");
            // The name is set only while it is still the default, so a loaded or renamed subzone
            // keeps its own name.
            subzone.SetAttributeIfDefault(subzone.Type.GetAttribute("name"), "Zone");
			InternalObject.CreateInterface<IVisible>();
            LevelEditorApplication.Plugins.GetPlugin<SceneEditor.Modes.SceneEditorModePlugin>();
        }

        protected override void OnChildInserted(ChildEventArgs e)
        {
            if (e.NewChild.MetaElement.Name == "subzone")
            {
                DisplayProxy proxy = e.NewChild.CreateInterface<DisplayProxy>();
                // The proxy is hidden only outside Audio Mode. In Audio Mode it is left as
                // created.
                if(proxy != null && LevelEditorApplication.Plugins.GetPlugin<SceneEditor.Modes.SceneEditorModePlugin>().CurrentMode.Name != "Audio Mode")
                    proxy.Visible = false;
            }
            
            base.OnChildInserted(e);
        }

        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            if (e.MetaAttribute.Name == "sound")
            {
                BankLister bankLister = LevelEditorApplication.Plugins.GetPlugin<BankLister>();
                // A null new value clears sound_type without querying the lister. For example,
                // clearing the sound sets sound_type to null.
                string rootType = e.NewValue != null ? bankLister.GetRootType(e.NewValue.ToString()) : null;
                InternalObject.SetAttribute("sound_type", rootType);
            }
            
            base.OnAttributeChanged(e);
        }
        
        // IHierarchical interface
        IEnumerable<DomObject> IHierarchical.GetChildren()
        {
            // Only "subzone" children appear in the hierarchy.
            return InternalObject.GetChildren("subzone");
        }

		public string VisibleInMode
		{
			get
			{
				return "Audio Mode";
			}

			set
			{
			}
		}
	}
}
