/*
 * Binds the DOM sound portal type and fixes its visibility mode to "Audio Mode". Visible is routed
 * through the object's GameObject interface, which is the flag the portal renderer checks before
 * drawing.
 */
using System;
using SceneEditor;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors.Internal;

namespace SceneEditor.Sound
{
    public class SoundPortal : DomObjectInterface, IVisibleInMode
    {
        [DomComplexType("soundPortalType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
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
        public bool Visible
        {
            get
            {
                // Each access looks up GameObject again through As, then reads or writes that
                // object's Visible.
                return As<GameObject>().Visible;
            }
            set
            {
                As<GameObject>().Visible = value;
            }
        }
    }
}
