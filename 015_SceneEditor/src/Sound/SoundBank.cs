/*
 * Binds the DOM sound bank type and its file element, and reports the bank as visible in "Audio
 * Mode". The setter discards values, so the mode cannot be changed.
 */
using System;
using Pridaren.Dom;
using SceneEditor;
using Pridaren.Dom.Editors;

namespace SceneEditor.Sound
{
    public class SoundBank : DomObjectInterface, IVisibleInMode 
    {
        [DomComplexType("soundBankType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        new public static DomComplexType Type;

        [DomMetaElement("file", "soundBankType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        new public static DomMetaElement FileElement;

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

    class SoundBankItem : DomObjectInterface
    {
    }
}
