/*
 * Binds the DOM sound emitter type and fixes its visibility mode to "Audio Mode". Assignments to
 * VisibleInMode are discarded.
 */
using System;
using Pridaren.Dom;


namespace SceneEditor.Sound
{
    public class SoundEmitter : DomObjectInterface, IVisibleInMode
    {
        [DomComplexType("soundEmitterType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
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
}
