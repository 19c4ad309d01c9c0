/*
 * Wraps a scripted asset DOM object, exposing its script type and scripted flag as typed
 * properties over its attributes. Assigning SourceUri derives both values from the new URI before
 * passing it on to the base asset.
 */
using System;
using Pridaren.Dom;

namespace SceneEditor.Elements
{
    public class ScriptedAsset : SceneInterfaces.Asset
    {
        [DomComplexType("scriptedAssetType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("script_type", "scriptedAssetType", "gap")]
        public static DomMetaAttribute ScriptTypeAttribute;

        [DomMetaAttribute("scripted", "scriptedAssetType", "gap")]
        public static DomMetaAttribute ScriptedAttribute;

        public string ScriptType
        {
            get
            {
                return InternalObject.GetAttribute(ScriptTypeAttribute).ToString();
            }
            set
            {
                InternalObject.SetAttribute(ScriptTypeAttribute, value);
            }
        }

        public bool IsScripted
        {
            get
            {
                // Unboxes the attribute straight to bool, so the stored value has to be a boolean.
                return (bool)InternalObject.GetAttribute(ScriptedAttribute);
            }
            set
            {
                InternalObject.SetAttribute(ScriptedAttribute, value);
            }
        }

        public override DomUri SourceUri
        {
            get
            {
                return base.SourceUri;
            }
            // The scripted flag is set only when the URI text ends in ".lua"; for example,
            // "level/door.lua" gives true. ObjectManager maps the same text to the script type,
            // and the base source is assigned last, after both derived attributes are written.
            set
            {
                string fileToScripResourceType = PathUtilities.ConvertToUnixPath(value.LocalPath).ToLower();

                fileToScripResourceType = value.ToString();
                if (fileToScripResourceType.EndsWith(".lua"))
                {
                    IsScripted = true;
                }
                else
                {
                    IsScripted = false;
                }

                ScriptType = Home.Object.ObjectManager.GetResourceTypeForFile(fileToScripResourceType);
                base.SourceUri = value;
            }
        }

    }
}
