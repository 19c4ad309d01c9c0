/*
 * Packages a scene by reading its XML. It collects each asset folder entry, an .ocean file beside
 * the scene, the scene itself and each distinct particle effect. When script objects appear, it
 * also adds the files named by package.xml and then package.xml itself. m_Assets is rebuilt in
 * that order on every FindAssets call, and the description file is the scene path with an .sdc
 * extension.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

using Home.Object;

namespace AssetPackager
{
    public class ScenePackager : AssetPackager
    {
        public ScenePackager(string sourceScene, string resourceRoot)
            : base(sourceScene, resourceRoot)
        {
            string areaName = Path.GetFileName(sourceScene);
            string sceneFolder = Path.GetDirectoryName(sourceScene);

            m_DescriptionFile = Path.ChangeExtension(sourceScene, ".sdc");
        }

        public override void FindAssets()
        {
            m_Assets.Clear();

            XmlDocument xFile = new XmlDocument();
            xFile.Load(m_InPath);

            // Both prefixes are bound to the root element's namespace; the XPath steps need a
            // prefix because in XPath an unprefixed name matches only elements in no namespace.
            string namespaceUri = xFile.DocumentElement.NamespaceURI;

            XmlNamespaceManager manager = new XmlNamespaceManager(xFile.NameTable);
            manager.AddNamespace("gap", namespaceUri);
            manager.AddNamespace("xsi", namespaceUri);

            XmlNodeList assetFolderPathNodes = xFile.SelectNodes(@"/gap:game/gap:assetFolder/gap:asset/@source", manager);
            foreach (XmlAttribute a in assetFolderPathNodes)
            {
                string assetName = a.Value.ToLower();

                string assetBuildPath = assetName.Replace("file://resource_root", Options.ResourceRoot);
                assetBuildPath = assetBuildPath.Replace('/', '\\');

                Asset newAsset = AssetFactory.Instance.Create(assetBuildPath, this, Options.ResourceRoot, false);
                m_Assets.Add(newAsset);
            }

            // Add an asset for the ocean file if one exists
            string oceanFile = Path.ChangeExtension(m_InPath, ".ocean");
            if (File.Exists(oceanFile) == true)
            {
                Asset oceanAsset = AssetFactory.Instance.Create(oceanFile, this, Options.ResourceRoot, false);
                m_Assets.Add(oceanAsset);
            }

            // Add an asset for the scene file too
            m_Assets.Add(AssetFactory.Instance.Create(m_InPath, this, Options.ResourceRoot, false));

            // Get a list of the unique particle effects
            XmlNodeList gameObjectTypes = xFile.SelectNodes(@"/gap:game/gap:gameObjectFolder//gap:gameObject", manager);
            bool containsScriptTypes = false;
            List<string> particles = new List<string>();
            foreach (XmlNode assetNode in gameObjectTypes)
            {
                // The attribute is looked up by its qualified name as written, so it must carry
                // the xsi prefix in the file.
                string gameObjectType = assetNode.Attributes["xsi:type"].Value;
                if (gameObjectType == "scriptType")
                {
                    // Try to find a package file too
                    containsScriptTypes = true;
                }
                else
                    if (gameObjectType == "ZALLENIXParticleEffectType")
                {
                    // The particle list keeps one asset per distinct path string, so the same
                    // efx_filename on several game objects is added once.
                    string particleEffect = string.Format(@"{0}\build\{1}", Options.ResourceRoot, assetNode.Attributes["efx_filename"].Value);
                    if (particles.Contains(particleEffect) == false)
                    {
                        Asset newAsset = AssetFactory.Instance.Create(particleEffect, this, Options.ResourceRoot, false);
                        m_Assets.Add(newAsset);
                        particles.Add(particleEffect);
                    }
                }
            }

            // Create an asset for the scripts' package file
            if(containsScriptTypes)
            {
                // package.xml is looked for only in the scene's folder; if it is missing, no
                // script assets are added.
                string scriptPackageFile = Path.GetDirectoryName(m_InPath) + @"\package.xml";
                if (File.Exists(scriptPackageFile))
                {
                    List<string> packageFilenamelist = ScriptedScenePackager.GetAssetList(scriptPackageFile);
                    foreach (string packageScriptFilename in packageFilenamelist)
                    {
                        // Listed names are resolved relative to the scene folder.
                        string packageScriptAssetPath = Path.GetDirectoryName(m_InPath) + @"\" + packageScriptFilename;
                        Asset newPackageScriptAsset = AssetFactory.Instance.Create(packageScriptAssetPath, this, Options.ResourceRoot, false);
                        m_Assets.Add(newPackageScriptAsset);
                    }            
                    // now add the package xml file, once done so it gets packaged with the rest of the game scripts
                    m_Assets.Add(AssetFactory.Instance.Create(scriptPackageFile, this, Options.ResourceRoot, false));
                }
            }
        }
    }
}
