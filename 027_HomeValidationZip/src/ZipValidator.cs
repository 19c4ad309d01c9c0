/*
 * Validates a zip of scene or object content by unpacking it into a temporary build folder next to
 * the zip and handing each scene and object to the scene and object validators. Run drives this
 * flow. It narrows the component keys using config files and the scene type, and sets up the
 * schema registry and ObjectManager. It extracts the zip and its .bar archive, prepares the .sdc
 * and .odc context files, then merges the validators' results. New entries beside the zip and the
 * build folder are removed afterwards, even when a step fails.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Reflection;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Drawing.Imaging;

using Pridaren.Dom;
using Home.Object;
using Home.Core;
using Home.Plugin;
using ICSharpCode.SharpZipLib.Zip;
using Home.BAR;
using CdsHdkInterface;
using Home.Validation.Scene;
using Home.Validation.Object;


namespace Home.Validation.Zip
{
    [Serializable()]
    public class ZipValidator : PluginBase, ICdsHdkInterface
    {

        private SceneValidator m_sceneValidator;
        private ObjectValidator m_objectValidator;

        private string m_sceneType; // this refers to the actual type of content in the zip
        private string m_devFolder;
        private string m_zipFile;

        public string SceneType { get { return m_sceneType; } set { m_sceneType = value; } }
        public string ZipFile { get { return m_zipFile; } set { m_zipFile = value; } }


        // Meant to be picked up by remote part of validator which does the real validating

        public PluginResultsSet RunValidations()
        {
            PluginConfiguration config = new PluginConfiguration();
            config.Add(this, ComponentKeys, Path.GetDirectoryName(m_zipFile));
            return new PluginFramework(m_zipFile, config).ProcessPlugins();
        }

        public string DevFolder
        {
            get
            {
                // If the dev folder is not set we set it to the folder containing the validator's dll
                // On a real server the folder will be set by the ZipValidationServer
                if (string.IsNullOrEmpty(m_devFolder))
                {
                    // CodeBase is a URI, and taking LocalPath turns it into a file path whose
                    // directory is the dll's folder. The result is cached in m_devFolder, so later
                    // reads return it unchanged.
                    string tmpFolder = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);

                    // In VSTS the path is given as follows, we want to convert it to a normal file path
                    m_devFolder = tmpFolder.Replace("file:\\", "");
                }

                return m_devFolder;
            }

            set
            {
                m_devFolder = value;
            }
        }

    

        public ZipValidator()
        {
          
          // Reading DevFolder here also fills m_devFolder from the dll location when nothing has
          // set it yet. The primer is only initialised when that folder exists.
          if (Directory.Exists(this.DevFolder))
          {
              Home.Core.FileUtils.Primer.Initialise(this.DevFolder);
          }
          
            // Both validators supply their components, and registering them on this plugin lets
            // the framework treat scene and object checks as one set of keys.
            m_sceneValidator = new SceneValidator();

            foreach (PluginComponent c in m_sceneValidator.Components)
            {
                RegisterComponent(c);
            }

            m_objectValidator = new ObjectValidator();

            foreach (PluginComponent c in m_objectValidator.Components)
            {
                RegisterComponent(c);
            }
        }

        /// <summary>
        /// Builds the same two validators and components but skips the dev-folder lookup and primer
        /// initialisation, so it needs no files beside the dll.
        /// </summary>
        public ZipValidator(bool isTest)
        {

            m_sceneValidator = new SceneValidator();

            foreach (PluginComponent c in m_sceneValidator.Components)
            {
                RegisterComponent(c);
            }

            m_objectValidator = new ObjectValidator();

            foreach (PluginComponent c in m_objectValidator.Components)
            {
                RegisterComponent(c);
            }

        }

        /// <summary>
        /// Returns only the first line of the file. ReadLine yields null for an empty file, and a
        /// missing file makes StreamReader throw.
        /// </summary>
        public string readConfigLine(string path) {
            string chunkList = String.Empty;
            using (StreamReader reader = new StreamReader(path)) {
                chunkList = reader.ReadLine();
            }

            return chunkList;
        }

        /// <summary>
        /// Starts from every registered key and removes those listed in the config files, then
        /// those the scene type excludes. Each config file holds one comma-separated line of key
        /// names, matched case-insensitively, and a name outside the enum makes Enum.Parse throw.
        /// For example, a SceneValidation.config line of TextureComplianceScan,LighthouseNameCheck
        /// drops both of those scene checks.
        /// </summary>
        public List<object> GetKeysForValidation() {
            List<object> keys = this.ComponentKeys;

            string objectValidationConfig = readConfigLine(Path.Combine(this.DevFolder, "ObjectValidation.config"));
            string sceneValidationConfig = readConfigLine(Path.Combine(this.DevFolder, "SceneValidation.config"));

            string[] objectValidationArray;
            string[] sceneValidationArray;

            if (!String.IsNullOrEmpty(objectValidationConfig)) {
                objectValidationArray = objectValidationConfig.Split(',');

                foreach (string component in objectValidationArray) {
                    // Keys are boxed enum values, so Remove matches on enum type and value, and
                    // removing a key that is absent does nothing.
                    ObjectValidator.ComponentKey key = (ObjectValidator.ComponentKey)Enum.Parse(typeof(ObjectValidator.ComponentKey), component, true);
                    keys.Remove(key);
                }
            }


            if (!String.IsNullOrEmpty(sceneValidationConfig)) {
                sceneValidationArray = sceneValidationConfig.Split(',');

                foreach (string component in sceneValidationArray) {
                    SceneValidator.ComponentKey key = (SceneValidator.ComponentKey)Enum.Parse(typeof(SceneValidator.ComponentKey), component, true);
                    keys.Remove(key);
                }
            }

            if (String.IsNullOrEmpty(m_sceneType)) {
                return keys;
            }

            // Lower-casing makes the match case-insensitive. A scene type of Home drops
            // LighthouseGeometryCheck and LighthouseNameCheck but keeps TextureComplianceScan. Any
            // unlisted type leaves the keys as the config files left them.
            switch (this.m_sceneType.ToLower()) {
                case ("publiclobby"):
                case ("globalspace"):
                    keys.Remove(SceneValidator.ComponentKey.LighthouseGeometryCheck);
                    keys.Remove(SceneValidator.ComponentKey.TextureComplianceScan);

                    break;
                case ("home"):
                    keys.Remove(SceneValidator.ComponentKey.LighthouseGeometryCheck);
                    keys.Remove(SceneValidator.ComponentKey.LighthouseNameCheck);

                    break;
                case ("clubhouse"):
                    keys.Remove(SceneValidator.ComponentKey.LighthouseNameCheck);
                    keys.Remove(SceneValidator.ComponentKey.TextureComplianceScan);

                    break;

            }

            return keys;

        }

        /// <summary>
        /// Extracts the whole zip into tempDir, then unpacks the first .bar file found at its top
        /// level into the same folder. Returns true only when a .bar file was present; otherwise
        /// nothing further is prepared.
        /// </summary>
        internal bool ExtractInputPathAndPrepare(string inputPath, string tempDir) {
            FastZip zip = new FastZip();
            zip.ExtractZip(inputPath, tempDir, "");

            string[] barFile = Directory.GetFiles(tempDir, "*.bar");

            if (barFile.Length > 0)
            {
                BARArchive bar = new BARArchive(barFile[0], tempDir);
                bar.Load();
                bar.ExtractAll(tempDir);
                    
                // This routine takes loose banks (directory .bank) and copies them next to the .bnk file in the build
                // we want to find the bank file that has the same name as the object anyway   
                
                string[] bankFiles = Directory.GetFiles(tempDir, "*.bank", SearchOption.TopDirectoryOnly);
                // Each top-level loose .bank is matched by base name, case-insensitively, against
                // .bnk files anywhere in the tree, and it is copied next to the first match. The
                // outer loop stops after the first loose bank that finds a match, so at most one
                // is copied per call.
                if (bankFiles.Length > 0)
                {
                    string[] sceneBankFiles = Directory.GetFiles(tempDir, "*.bnk", SearchOption.AllDirectories);
                    foreach(string looseBankFile in bankFiles)
                    {
                        bool bFound = false;
                        foreach(string bankFilePathName in sceneBankFiles)
                        {
                            if (Path.GetFileNameWithoutExtension(bankFilePathName).ToLower() == Path.GetFileNameWithoutExtension(looseBankFile).ToLower())
                            {
                                // found folder with the matching name
                               if (looseBankFile != Path.Combine(Path.GetDirectoryName(bankFilePathName), Path.GetFileName(looseBankFile)) ) {
                                    // Only reached when the target differs from the loose file's
                                    // own path, because copying a file onto itself throws.
                                    File.Copy(looseBankFile,Path.Combine(Path.GetDirectoryName(bankFilePathName), Path.GetFileName(looseBankFile)),true);                       
                                }
                                bFound = true;
                                break;
                            }
                        }
                        if (bFound)
                            break;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the first uuid element from the .odc file. When tempDir/objects/&lt;uuid&gt;
        /// exists, it copies the .odc into that folder and returns the folder and the uuid. Every
        /// other case returns empty strings for both, which Run treats as an error.
        /// </summary>
        internal void GetObjectPathAndCopyOdc(string tempDir, string odcFile, out string objectPath, out string objectid)
        {
            // Copy odc to matching folder with the odc <uuid> within the build folder
            XmlDocument doc = new XmlDocument();
            doc.Load(odcFile);

            XmlNodeList list = doc.GetElementsByTagName("uuid");

            if (list.Count > 0)
            {
                string objectsFolder = Path.Combine(tempDir,"objects");
                string folder = Path.Combine(objectsFolder,list[0].InnerText) ;
                // The objects root gets exactly one trailing separator, so the prefix test cannot
                // match a sibling such as objects2. A uuid like ..\x resolves outside the root and
                // is rejected.
                string objectsRoot = Path.GetFullPath(objectsFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if(Path.GetFullPath(folder).StartsWith(objectsRoot, StringComparison.OrdinalIgnoreCase) && Directory.Exists(folder))
                {
                   objectid = list[0].InnerText ;
                   File.Copy(odcFile,Path.Combine(folder,Path.GetFileName(odcFile)),true);
                   objectPath = folder;
                   return ;
                }
            }
            objectid = "";
            objectPath =  "";
           
        }


        /// <summary>
        /// Returns a folder named build beside the input, creating it if needed. For C:\work\a.zip
        /// that is C:\work\build.
        /// </summary>
        public string CreateBuildDirectory(string input) {
            // Create new directory for ouput of build
            string buildDir = Path.GetDirectoryName(input);
            buildDir = Path.Combine(buildDir, "build");

            if (!System.IO.Directory.Exists(buildDir))
                System.IO.Directory.CreateDirectory(buildDir);

            return buildDir;
        }


        /// <summary>
        /// The components argument is replaced by GetKeysForValidation. The resource root is the
        /// build folder's parent, which is the zip's own folder: C:\work for C:\work\a.zip.
        /// </summary>
        public override PluginResult Run(string inputPath, string resourceRoot, List<object> components) {
            components = GetKeysForValidation();
            string buildDir = CreateBuildDirectory(inputPath);

            m_resourceRoot = Directory.GetParent(buildDir).FullName;

            string tempObjectDir = Path.Combine(buildDir, "objects");

            string schemaDir = Path.Combine(PathUtils.GetToolsRoot(), "schema");
            string globalSchemaDir = schemaDir;

            // The schema registry and ObjectManager are process-wide. The manager is cleared and
            // created afresh on each run, using the build's objects folder and the resource root.
            DomSchemaRegistry.SchemaResolver = new Pridaren.Utilities.FileStreamResolver(globalSchemaDir);
            DomSchemaRegistry.Load("ObjectEditor.xsd");


            ObjectManager.Instance = null;
            ObjectManager.Create(tempObjectDir, m_resourceRoot, schemaDir, false);

            DomPersister.RegisterPersister(new DomXmlPersister("oxml"));

            PluginResult result = new PluginResult();

            // These lists are a snapshot of the resource root taken before extraction. The finally
            // block deletes any top-level file or folder there that is not in them.
            string[] existingFiles = Directory.GetFiles(m_resourceRoot);
            string[] existingfolders = Directory.GetDirectories(m_resourceRoot);

            try {

                if (ExtractInputPathAndPrepare(inputPath, buildDir)) {


                    // Each scene found anywhere in the build gets copies of the build folder's
                    // top-level files beside it, with any .sdc renamed after the scene. For
                    // example, ctx.sdc becomes lobby.sdc next to lobby.scene.
                    string[] sceneFiles = Directory.GetFiles(buildDir, "*.scene", SearchOption.AllDirectories);
                    foreach (string sceneFile in sceneFiles)
                    {
                        string dir = Path.GetDirectoryName(sceneFile);
                        // Write context info to the build folder
                        string[] buildFiles = Directory.GetFiles(buildDir);
                        foreach (string buildFile in buildFiles)
                        {
                            string extension = Path.GetExtension(buildFile);
                            string sdcFilename = Path.GetFileName(buildFile);
                            if (extension == ".sdc")
                            {
                                sdcFilename = Path.GetFileName(Path.ChangeExtension(sceneFile, ".sdc"));
                            }
                            // Skips copying a file onto itself, which would throw when a scene
                            // lies directly in the build folder.
                            if (Path.Combine(dir,sdcFilename) != buildFile)
                                File.Copy(buildFile,Path.Combine(dir,sdcFilename),true);                            
                        }

                        // Replace Thumbnail root element in generated sdc file with BUILD_ROOT
                        string sdcFile = Path.ChangeExtension(sceneFile, ".sdc");
                        ReplaceBuildRoot(sdcFile);

                        result.AddResult(m_sceneValidator.Run(sceneFile, buildDir, components));
                    }
                }

                    // Objects are processed whether or not a .bar file was found, so .odc files
                    // from the zip alone still reach this loop.
                    string[] odcFiles = Directory.GetFiles(buildDir, "*.odc", SearchOption.AllDirectories);
                    foreach (string odcFile in odcFiles)
                    {
                        string dstObjectPath =  "";
                        string objectId = "";
                        GetObjectPathAndCopyOdc(buildDir, odcFile, out dstObjectPath, out objectId);
                        // This exception is caught below and reported as a fatal result, and the
                        // finally block still cleans up.
                        if (string.IsNullOrEmpty(dstObjectPath))
                            throw new Exception("No object folder for the uuid in " + Path.GetFileName(odcFile));
                                                                        
                        // create the object folder off the Zip Root because the Zip is taken off the ObjectManager.ZipRoot
                        string dir = Path.GetDirectoryName(odcFile);
                        string objPath = Path.Combine(dir , objectId);
                        if(!System.IO.Directory.Exists(objPath))
                            System.IO.Directory.CreateDirectory(objPath);
                        

                        string objectPath = dstObjectPath;


                        // The resource root's top-level files, which include the input zip itself,
                        // replace same-named files in the object folder. File.Delete does nothing
                        // when the file is absent.
                        string[] buildFiles = Directory.GetFiles(m_resourceRoot);


                        foreach (string buildFile in buildFiles) {
                            string fileName = Path.GetFileName(buildFile);
                            File.Delete(Path.Combine(objectPath, fileName));
                            File.Copy(buildFile, Path.Combine(objectPath, fileName));
                        }

                        // The object folder's contents are copied into the resource root. New
                        // entries there are removed again by DeleteNewFiles in the finally block.
                        CopyAll(new DirectoryInfo(objectPath), new DirectoryInfo(m_resourceRoot));
                        //put files in the exploded directory as well so we can see the changes in the editor
                        CopyAll(new DirectoryInfo(objectPath), new DirectoryInfo(dir));

                        // metadata.xml must exist beside the .odc and must not yet exist in the
                        // object folder. Otherwise File.Copy throws and the run ends with a fatal
                        // result.
                        File.Copy(Path.Combine(dir, "metadata.xml"), Path.Combine(objectPath, "metadata.xml"));

                        string finalOdcFilePath = Path.Combine(dstObjectPath, Path.GetFileName(odcFile));
                        // Replace Thumbnail root element in generated odc file with BUILD_ROOT
                        ReplaceBuildRoot(finalOdcFilePath);

                        if (string.IsNullOrEmpty(dstObjectPath) == false)
                        result.AddResult(m_objectValidator.Run(dstObjectPath, buildDir, components));

                       }

            }
            catch (Exception ex) {
                // Any failure ends the run with a fatal entry that carries only the exception
                // message, and results added before it stay in the result.
                result.Fatal(ex.Message);
            }
            finally {  // make sure we don't leave any temporary files behind
                    // Runs on success and on failure: new entries beside the zip are removed
                    // first, then the whole build folder.
                    DeleteNewFiles(m_resourceRoot, existingFiles, existingfolders);
                    PathUtils.DeleteDirectory(buildDir, true);
            }

            return result;
        }

        /// <summary>
        /// Recursively copies every file and subfolder of source into target, overwriting
        /// same-named files and creating folders as needed. Files already in target but not in
        /// source are left alone.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target) {
            if (!Directory.Exists(target.FullName)) {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into the new directory.
            FileInfo[] fileArr = source.GetFiles();

            foreach (FileInfo fi in fileArr) {
                // Create the path to the new copy of the file.
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            DirectoryInfo[] diArr = source.GetDirectories();

            foreach (DirectoryInfo diSourceSubDir in diArr) {
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Rewrites the file in place, changing every [THUMBNAIL_ROOT] placeholder to [BUILD_ROOT].
        /// The reader is closed before File.CreateText truncates the same file.
        /// </summary>
        internal void ReplaceBuildRoot(string file) {
            // Replace Thumbnail root element in generated sdc file with BUILD_ROOT
            StreamReader reader = File.OpenText(file);
            string data = reader.ReadToEnd();
            data = data.Replace("[THUMBNAIL_ROOT]", "[BUILD_ROOT]");
            reader.Close();

            StreamWriter writer = File.CreateText(file);
            writer.Write(data);
            writer.Close();
        }

        /// <summary>
        /// Removes top-level files and folders of directory whose path is not in the snapshots,
        /// comparing paths as exact, case-sensitive strings. Delete failures are swallowed, so one
        /// entry that cannot be deleted does not stop the rest of cleanup or replace the run's
        /// result.
        /// </summary>
        private void DeleteNewFiles(string directory, string[] existingFiles, string[] existingFolders) {
            string[] impFiles = Directory.GetFiles(directory);

            foreach (string impFile in impFiles) {
                bool value = true;
                foreach (string existingFile in existingFiles) {
                    if (impFile == existingFile) {
                        value = false;
                        break;
                    }
                }
                if (value) {
                    try {
                        File.Delete(impFile);
                    }
                    catch { }
                }
            }

            string[] folders = Directory.GetDirectories(directory);

            foreach (string folder in folders) {
                bool value = true;
                foreach (string existingFolder in existingFolders) {
                    if (folder == existingFolder) {
                        value = false;
                        break;
                    }
                }

                if (value) {
                    try {
                        Directory.Delete(folder, true);
                    }
                    catch { }
                }
            }
        }
    }
}
