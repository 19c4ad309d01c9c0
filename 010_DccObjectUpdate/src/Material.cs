/*
 * Holds one material's shader type, shading group, name and a table from texture slot name to
 * file, built either from scene-info aliases or from an object's material bag. The bag form
 * resolves each map's source through the object's local resources, so both forms give slot names
 * mapped to file paths that MatMap can compare.
 */
using System;
using System.Collections.Generic;
using Home.Object;

namespace DccObjectUpdate
{
    public class Material
    {
        private Dictionary<string, string> _textureMaps = new Dictionary<string, string>();

        private string _shaderType;
        private string _shadingGroupName;
        private string _materialName;

        public string ShaderType { get { return _shaderType; } set { _shaderType = value; } }
        public string ShadingGroupName { get { return _shadingGroupName; } set { _shadingGroupName = value; } }
        public string MaterialName { get { return _materialName; } set { _materialName = value; } }
        public Dictionary<string, string> TextureMaps { get { return _textureMaps; } set { _textureMaps = value; } }

        public Material(Dictionary<string, string> dictionary, int materialIndex)
        {
            // Keys look like MAT|0|TYPE; the trailing bar keeps index 1 from also taking keys for
            // index 10 or higher. The three keys read below must exist, or the indexer throws.
            string matPrefix = "MAT|" + materialIndex + "|";

            ShaderType = dictionary[matPrefix + "TYPE"];
            ShadingGroupName = dictionary[matPrefix + "SG"];
            MaterialName = dictionary[matPrefix + "MAT"];

            foreach (string key in dictionary.Keys)
            {
                // Any key with this prefix that ends in Map is a slot, named by its last
                // bar-separated part, e.g. MAT|0|colourMap gives colourMap.
                if (key.EndsWith("Map") && key.StartsWith(matPrefix))
                {
                    string[] names = key.Split('|');
                    string mapName = names[names.Length - 1];
                    _textureMaps.Add(mapName, dictionary[key]);
                }
            }
        }

        public Material(ObjectBag matBag, IObjectDef objectDef)
        {
            ShaderType = ObjNavHelper.GetMaterialType(matBag);
            ShadingGroupName = ObjNavHelper.GetMaterialSg(matBag);
            MaterialName = ObjNavHelper.GetMaterialName(matBag);

            // A second map with the same name makes Add throw; a source with no matching local
            // resource stores an empty file.
            foreach (ObjectBag mapBag in matBag["maps"] as ObjectList)
            {
                string mapName = mapBag["name"] as string;
                string mapSource = mapBag["source"] as string;
                string textureResourceName = ObjNavHelper.GetTextureResourceFile(objectDef, mapSource);
                _textureMaps.Add(mapName, textureResourceName);
            }
        }
    }
}
