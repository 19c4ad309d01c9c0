/*
 * Exposes a sound asset's DOM data as properties. Uri and SoundType read and write the uri and
 * sound_type attributes directly, and read back null when the attribute is missing or not a
 * string. SourceUri returns null and ignores assignments.
 */
using System;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using SceneInterfaces;

namespace SceneEditor.Sound
{
    public class SoundUriAsset : Asset
    {
        [DomComplexType("soundUriAssetType", "gap")]
        new public static DomComplexType Type;

        /// <summary>
        /// These static metadata fields are bound through their attributes to the uri and
        /// sound_type attributes of the asset type.
        /// </summary>
        [DomMetaAttribute("uri", "soundUriAssetType", "gap")]
        public static DomMetaAttribute UriAssetAttribute;
        [DomMetaAttribute("sound_type", "soundUriAssetType", "gap")]
        public static DomMetaAttribute SoundTypeAttribute;

        public string Uri
        {
            get
            {
                // The as cast yields null instead of throwing when the value is not a string.
                return InternalObject.GetAttribute("uri") as string;
            }
            set
            {
                InternalObject.SetAttribute("uri", value);
            }
        }

        public string SoundType
        {
            get
            {
                return InternalObject.GetAttribute("sound_type") as string;
            }
            set
            {
                InternalObject.SetAttribute("sound_type", value);
            }
        }

        public Pridaren.Dom.DomUri SourceUri
        {
            get
            {
                // Callers asking for a source URI get null, whatever was assigned.
                return null;
            }
            set
            {

            }
        }
    }
}
