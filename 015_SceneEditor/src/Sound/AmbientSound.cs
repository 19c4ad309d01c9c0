/*
 * Wraps the ambient sound DOM type, which is shown in audio mode. Whenever the ambient_sound
 * attribute changes, sound_type is set to the root type that the bank lister reports for the
 * chosen sound.
 */
using System;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace SceneEditor.Sound
{
    public class AmbientSound : DomObjectInterface, IVisibleInMode
    {
        [DomComplexType("ambientSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        protected override bool CanAttach(DomObject domObject)
        {
            return base.CanAttach(domObject);
        }

        protected override void OnAttributeChanged(AttributeEventArgs e)
        {
            // Writing sound_type raises another change event, but the name check lets it fall
            // through to the base handler without recursing.
            if (e.MetaAttribute.Name == "ambient_sound")
            {
                BankLister bankLister = LevelEditorApplication.Plugins.GetPlugin<BankLister>();
                // A cleared sound has no root type.
                string soundType = e.NewValue != null ? bankLister.GetRootType(e.NewValue.ToString()) : null;
                InternalObject.SetAttribute("sound_type", soundType);
            }
            base.OnAttributeChanged(e);
        }

        #region IVisibleInMode implementation
        public string VisibleInMode
        {
            // The mode is fixed, and the setter ignores any value assigned to it.
            get { return "Audio Mode"; }
            set { }
        }
        #endregion
    }
}
