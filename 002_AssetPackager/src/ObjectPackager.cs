/*
 * Packages one object. It finds the object definition by the UUID in its file path and gathers the
 * object's local resource files remapped under Objects/<uuid>. It also adds the object's own
 * definition, resources and localisation files, and copies the catalogue entry file outside the
 * archive. The constructor creates the shared ObjectManager if none exists, and FindAssets relies
 * on that manager.
 */
using System;
using System.IO;

using Home.Object;
using Home.Object.ObjectCatalogue;

namespace AssetPackager
{
    public class ObjectPackager : AssetPackager
    {
        private string m_objectFolder = "";
        public ObjectPackager(string infile, string resourceRoot)
            : this(infile, resourceRoot, Path.Combine(resourceRoot, @"tools/schema"))
        {
        }

        /// <param name="schemaFolder">Object schemas, for the object manager if none is created yet.</param>
        public ObjectPackager(string infile, string resourceRoot, string schemaFolder)
            : base(infile, resourceRoot)
        {
            m_objectFolder = Path.GetDirectoryName(infile);

            // Initialise ObjectManager
            if (ObjectManager.Instance == null)
            {
                // Only the first packager creates the manager; later ones reuse it with its
                // original folders, whatever schemaFolder they pass.
                ObjectManager.Create(Path.Combine(resourceRoot, @"build/objects"),
                                     resourceRoot,
                                     schemaFolder);
            }

            
            // new Uri throws UriFormatException for a relative path, so infile must be absolute.
            Uuid uuid = ObjectManager.GetUuidFromObjectUri(new Uri(infile));

            // The input path becomes <uuid>.oxml in the same folder, whatever file name infile
            // had.
            m_InPath = Path.Combine(m_objectFolder, uuid.ToString() + ".oxml");

            string objectDir = Path.GetDirectoryName(infile);
            m_DescriptionFile = Path.Combine(objectDir, "object.odc");
        }

        public override void FindAssets()
        {
            m_Assets.Clear();

            Uri u = new Uri(m_InPath);
            Uuid uuid = ObjectManager.GetUuidFromObjectUri(u);
            IObjectDef objDef = ObjectManager.Instance.GetObject(uuid);

            // An unknown object leaves the asset list empty.
            if (objDef == null)
                return;

            // With repath Objects\<uuid>, Asset.InGamePath places each resource under that folder,
            // e.g. build-relative textures\a.dds becomes Objects\<uuid>\textures\a.dds before
            // Simplify.
            string strRemapPath =  Path.Combine("Objects", uuid.ToString());
            bool isClothingObject = objDef.GetComponent("clothing") != null;

            foreach (ObjectResource res in objDef.LocalResources)
            {
                ObjectLocalResource localRes = (ObjectLocalResource)(res);
                if (localRes.File != "")
                {
                    // We want to know if this is a clothing object...
                    Asset newAsset = AssetFactory.Instance.Create(Home.Core.PathUtils.Simplify(localRes.FullFilePath), strRemapPath, this, Options.ResourceRoot, isClothingObject);
                    m_Assets.Add(newAsset);
                }
            }

            // Create assets for the source object, the resources file and the localisation file 
            // (these don't map to the existing objects structure and therefore need to be manually added).
            string[] objectFilesToAdd = new string[]{	Path.Combine(m_objectFolder, ObjectManager.ObjectFilename), 
													    Path.Combine(m_objectFolder, ObjectManager.ResourcesFilename),
													    Path.Combine(m_objectFolder, ObjectManager.LocalisationFilename)
													};

            foreach (string s in objectFilesToAdd)
            {
                Asset newAsset = AssetFactory.Instance.Create(s, this, Options.ResourceRoot, false);
                m_Assets.Add(newAsset);
            }
        }

        public override void HandleNonBarAssets(string archiveDir, Manifest manifest, ICSharpCode.SharpZipLib.Zip.ZipFile zip)
        {
            // copy the catalogue entry file
            string catFile = Path.Combine(m_objectFolder, Home.Object.ObjectCatalogue.Manager.CatalogueEntryFilename);
            string catOut = Path.Combine(archiveDir, Path.GetFileName(catFile));
            // Overwrites any earlier copy, then clears attributes such as read-only on the copy.
            File.Copy(catFile, catOut, true);
            File.SetAttributes(catOut, FileAttributes.Normal);
            // The manifest records the source path, not the copy, as a non-BAR entry.
            manifest.AddNonAsset(catFile);
            // Zip is optional; when given, the file goes in at the archive root under its bare
            // name.
            if (zip != null)
                zip.Add(new FileDataSource(catFile), Path.GetFileName(catFile));
        }
    }
}
