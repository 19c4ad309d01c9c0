/*
 * Finds the objects that use a model file, rewrites them from a scene-info XML file, then writes
 * each one back. DoObjectUpdate picks objects by profile; UpdateObjects then parses the aliases
 * into a SceneInfo and hands it to the clothing or furniture updater. _dccInfo holds that parsed
 * scene between those steps.
 */
using System;
using System.Collections.Generic;
using Home.Object;
using Home.Object.Search;
using System.Xml;
using System.IO;

namespace DccObjectUpdate
{
    public class ObjectUpdater
    {
        private SceneInfo _dccInfo;

        public void DoObjectUpdate(string profileId, string relativeSourceFolder, string sourceFile, string sourceExt, string sceneInfoFilePath)
        {
            List<IObjectDef> objectDefs = GetAffectedObjects(profileId, relativeSourceFolder, sourceFile, sourceExt);
            UpdateObjects(profileId, objectDefs, sceneInfoFilePath);
        }

        private List<IObjectDef> GetAffectedObjects(string profileId, string _relativeSourceFolder, string _sourceFile, string _sourceExt)
        {
            string modelFilename = "";
            string componentWord = "";

            // Prop looks for folder/file.mdl on objects with a furniture component, Char looks for
            // folder/file_lod1.mdl on clothing objects, and any other profile yields no objects.
            // E.g. folder "props\chair" and file "oak" search for "props/chair/oak.mdl" once
            // backslashes are turned into forward slashes.
            if (profileId == "Prop")
            {
                modelFilename = Path.Combine(_relativeSourceFolder, _sourceFile) + ".mdl";
                componentWord = "furniture";
            }
            else if (profileId == "Char")
            {
                modelFilename = Path.Combine(_relativeSourceFolder, _sourceFile) + "_lod1.mdl";
                componentWord = "clothing";
            }
            else
            {
                return new List<IObjectDef>();
            }

            modelFilename = modelFilename.Replace('\\', '/');
            
            Finder finder = Finder.Create(false);
            finder.SearchFilters.Add(new ResourceFilter(modelFilename));
            finder.FindObjectInfos();

            List<IObjectDef> contentObjectList = new List<IObjectDef>();
            foreach (ObjectInfo objInfo in finder.ObjectInfoList)
            {
                IObjectDef obj = ObjectManager.Instance.GetObject(objInfo.Uuid);
                // Objects the manager cannot load, or that lack the profile's component, are left
                // out.
                if (obj != null && obj.Components.ContainsKey(componentWord))
                {
                    contentObjectList.Add(obj);
                }
            }

            return contentObjectList;
        }

        public void UpdateObjects(string profileId, List<IObjectDef> objects, string sceneInfoFilePath)
        {
            // Grab the SceneInfo
            Dictionary<string, string> sInfo = GetSceneInfoDictionary(sceneInfoFilePath);
            _dccInfo = new SceneInfo(sInfo);

            if (profileId == "Char")
            {
                UpdateClothingObject.Update(objects, _dccInfo);
            }
            else if (profileId == "Prop")
            {
                UpdateFurnitureObject.Update(objects, _dccInfo);
            }

            // Every passed object is written, even when the profile matched neither updater.
            foreach (IObjectDef obj in objects)
            {
                obj.Write();
            }
        }

        /// <summary>
        /// Collects the key and value of every Alias element under an Aliases element anywhere in
        /// the file; a repeated key makes Add throw. Setting XmlResolver to null stops external
        /// resources from being fetched during loading.
        /// </summary>
        private static Dictionary<string, string> GetSceneInfoDictionary(string sceneInfoFilePath)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            XmlDocument sceneInfoXml = new XmlDocument();
            sceneInfoXml.XmlResolver = null;
            sceneInfoXml.Load(sceneInfoFilePath);

            XmlNodeList aliases = sceneInfoXml.DocumentElement.SelectNodes("//Aliases/Alias");

            foreach (XmlElement alias in aliases)
            {
                string key = alias.GetAttribute("key");
                string value = alias.GetAttribute("value");

                dictionary.Add(key, value);
            }

            return dictionary;
        }
    }
}
