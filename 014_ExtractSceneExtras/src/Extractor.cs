/*
 * Extracts scene objects from a velvabex XML export into a scene file using embedded XSLT
 * stylesheets. Extract checks the root namespaces of both files, upgrading an older scene in place
 * through SceneUpdater. It then transforms the export into a temp file with the VelvabexToScene
 * stylesheet, which has the Screen extension object available. Next it rejects duplicate
 * gap:gameObject names, removes stale generated objects from the scene, and writes mergelist.xml
 * naming the scene and the temp file. Finally it runs the MergeFiles stylesheet over the scene,
 * buffers the result in memory, and overwrites the scene with it. Caught errors go to the console
 * or a message box, depending on Program.ErrorsToConsole, and end Extract early without
 * rethrowing.
 */
using System;
using System.IO;
using System.Xml;
using System.Resources;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using System.IO.IsolatedStorage;

namespace ExtractSceneExtras
{
    public class Extractor
    {
        public Extractor()
        {
            // GetTempFileName creates an empty file immediately. The same path is reused, and
            // overwritten, by every Extract call on this instance.
            m_extractedPath = System.IO.Path.GetTempFileName();
        }

        /// <summary>
        /// This flag is static, so it is shared by all instances and read by Screen's extension
        /// methods during the transform. Extract sets it to true for a "z" up axis but never sets
        /// it back to false.
        /// </summary>
        public static bool Rotate { get { return m_bRotate; } set { m_bRotate = value; } }
        /// <summary>
        /// This one namespace is used both to check the scene file's xmlns and to create the
        /// elements Screen returns to the stylesheet.
        /// </summary>
        public static string HomeNamespace { get { return s_kHomeNamespace; } }

        /// <summary>
        /// filename is the velvabex export and output is the scene file. Both are trimmed first.
        /// output is read by CheckVersions, RemoveOldObjects and the merge, and is rewritten at the
        /// end.
        /// </summary>
        public void Extract(string filename, string output)
        {
            filename    = filename.Trim();
            output      = output.Trim();

            Uri velvabexUri = new Uri(System.IO.Path.GetFullPath(filename));
            Uri outputUri = new Uri(System.IO.Path.GetFullPath(output));

            // CheckVersions may convert the scene file through SceneUpdater, so it runs before
            // anything else reads output.
            if (!CheckVersions(filename, output))
            {
                return;
            }

            m_output = new XmlDocument();

            m_xmlVelvabex = OpenXmlFile( filename );

            // Early pipeline used ZUP axis style - current pipeline uses Y_UP
            string upaxis = m_xmlVelvabex.DocumentElement.GetAttribute("upaxis");
            // GetAttribute returns an empty string when upaxis is absent, so only an explicit "z"
            // turns Rotate on.
            if (upaxis != null)
            {
                if (upaxis == "z")
                {
                    Rotate = true;
                }
            }

            // Loading Transform, from Resource
            XslCompiledTransform xltTransform = new XslCompiledTransform();

            // Use this when require XSLT extensions
            XsltArgumentList xsltArgList = new XsltArgumentList();
            XmlTextReader xmlSchema;
            try
            {
                // The stylesheet is read from the entry assembly's manifest resources.
                // ResourceResolver maps any include or import to another embedded resource with
                // the same file name.
                xmlSchema = GetResourceFile(s_kTransformFilename);
                // A default XsltSettings leaves document() and embedded scripts disabled for this
                // stylesheet.
                xltTransform.Load(xmlSchema, new XsltSettings(), new ResourceResolver());
                // The first argument is the namespace URI the stylesheet uses to call the Screen
                // methods. The two must match exactly.
                xsltArgList.AddExtensionObject("HomeExtensions", new Extensions.Screen());
            }
            catch (SystemException e)
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: Couldn't load or apply transform: " + e.Message );
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: Couldn't load or apply transform: " + e.Message);
                }
                return;
            }

            // Transform, All the Extractin happens here
            XmlTextWriter xmlResultWriter;
            try
            {
                // The transform writes to the temp file, not to output. The scene only changes
                // later, in RemoveOldObjects and the merge.
                xmlResultWriter = new XmlTextWriter(m_extractedPath, System.Text.Encoding.UTF8);
                xmlResultWriter.Formatting = System.Xml.Formatting.Indented;

                // Screen's extension methods run inside this call and read Extractor.Rotate, so
                // the flag must already be set.
                xltTransform.Transform(m_xmlVelvabex, xsltArgList, xmlResultWriter);

                xmlResultWriter.Flush();
                // Close releases the temp file so it can be loaded again further down.
                xmlResultWriter.Close();
            }
            catch(System.UnauthorizedAccessException)
            {
                // This handler is listed before the general SystemException handler because
                // UnauthorizedAccessException derives from it and would otherwise never be reached
                // here.
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: Cannot write to output file: " + output );
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: Cannot write to output file: " + output);
                }
                return;
            }
            catch (SystemException e)
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: " + e.Message + "\n" );

                    Exception excInnerController;
                    // The console branch walks the whole InnerException chain. The message-box
                    // branch below shows only the first inner message.
                    for (excInnerController = e.InnerException; excInnerController != null; excInnerController = excInnerController.InnerException)
                    {
                        System.Console.Write("Error: " + excInnerController.Message + "\n");
                    }
                }
                else
                {
                    string errMessage = "Error: " + e.Message;
                    if(e.InnerException != null)
                    {
                        errMessage += " " + e.InnerException.Message;
                    }
                    System.Windows.Forms.MessageBox.Show(errMessage);
                }
                return;
            }

            // Get extracted objects
            XmlDocument extractedDoc = new XmlDocument();
            extractedDoc.Load(m_extractedPath);
            // GetElementsByTagName matches the qualified name, so extracted objects must use the
            // literal prefix gap.
            XmlNodeList allNewObjects = extractedDoc.GetElementsByTagName("gap:gameObject");
            Dictionary<string, bool> extractedObjects = new Dictionary<string, bool>();

            foreach (XmlNode iterObj in allNewObjects)
            {
                // Names must be unique among extracted objects. The first repeat stops the run
                // before old objects are removed or anything is merged.
                if (!extractedObjects.ContainsKey(iterObj.Attributes["name"].Value.ToString()))
                {
                    extractedObjects.Add(iterObj.Attributes["name"].Value.ToString(), true);
                }
                else
                {
                    if (Program.ErrorsToConsole)
                    {
                        System.Console.Write(String.Format("Error: Multiple scene objects named {0}. Please rename to a unique name or make sure that a Screen material is only used once.", iterObj.Attributes["name"].Value.ToString()));
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(String.Format("Error: Multiple scene objects named {0}. Please rename to a unique name or make sure that a Screen material is only used once.", iterObj.Attributes["name"].Value.ToString()));
                    }
                    return;
                }
            }

            string[] extractedObjectNames = new string[extractedObjects.Count];
            extractedObjects.Keys.CopyTo(extractedObjectNames, 0);

            // Remove old generated objects from result scene
            RemoveOldObjects(output, extractedObjects.Keys);
            
            // Stop if no scene objects found
            if (allNewObjects.Count == 0)
            {
                // RemoveOldObjects has already run and saved the scene. When nothing was
                // extracted, every removable generated object has therefore been dropped before
                // this early return.
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("No scene objects in export.");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("No scene objects in export.");
                }
                return;
            }

            // Create merge list File
            CreateMergeList(output, m_extractedPath);

            // Load Merge Transform
            XsltSettings usingXsltsWithDoc = new XsltSettings(true, false);
            XslCompiledTransform xltMergeTransform = new XslCompiledTransform();
            // XsltSettings(true, false) enables the XSLT document() function and keeps embedded
            // scripts disabled.
            xltMergeTransform.Load(GetResourceFile(s_kMergeTransformPath), usingXsltsWithDoc, new ResourceResolver());

            // Merge
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                XmlTextWriter mergeResultWriter;
                try
                {
                    // The writer targets the memory stream and is never closed, because closing it
                    // would also close ms before it is read back.
                    mergeResultWriter = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
                    mergeResultWriter.Formatting = System.Xml.Formatting.Indented;
                    // The merge takes the scene file itself as input. Buffering the result in ms
                    // means the scene is fully read before it is overwritten below.
                    xltMergeTransform.Transform(output, mergeResultWriter);
                    mergeResultWriter.Flush();
                }
                catch (SystemException e)
                {
                    if (Program.ErrorsToConsole)
                    {
                        System.Console.Write("Error: " + e.Message);
                    }
                    else
                    {
                        string errMessage = "Error: " + e.Message;
                        if (e.InnerException != null)
                        {
                            errMessage += " " + e.InnerException.Message;
                        }
                        System.Windows.Forms.MessageBox.Show(errMessage);
                    }
                    return;
                }

                try
                {
                    XmlDocument msDoc = new XmlDocument();
                    // The writer left the stream at its end, so it must be rewound or Load would
                    // see no data.
                    ms.Position = 0;

                    // Parsing the buffer into msDoc confirms the merge result is well-formed XML
                    // before output is opened and truncated.
                    msDoc.Load(ms);

                    // Only now is output opened for writing. Any failure before this point leaves
                    // the scene as RemoveOldObjects saved it.
                    mergeResultWriter = new XmlTextWriter(output, System.Text.Encoding.UTF8);
                    mergeResultWriter.Formatting = System.Xml.Formatting.Indented;
                    try
                    {
                        msDoc.WriteTo(mergeResultWriter);
                    }
                    finally
                    {
                        // finally closes the writer and the file even if WriteTo throws. The
                        // catches below then report the error.
                        mergeResultWriter.Close();
                    }
                    
                }
                catch (System.UnauthorizedAccessException)
                {
                    // This is reached when output cannot be opened for writing, for example when
                    // the scene file is read-only.
                    if (Program.ErrorsToConsole)
                    {
                        System.Console.Write("Error: Cannot write to output file, " + output );
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Error: Cannot write to output file, " + output);
                    }
                    return;
                }
                catch (SystemException e)
                {
                    if (Program.ErrorsToConsole)
                    {
                        System.Console.Write("Error: " + e.Message);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Error: " + e.Message);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Resource names are the default namespace, then the folder, then the file name, as in the
        /// constants below. GetManifestResourceStream returns null for a name that is not embedded.
        /// </summary>
        private static System.Xml.XmlTextReader GetResourceFile(string fname)
        {
            System.Xml.XmlTextReader xmlResource = new System.Xml.XmlTextReader(System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream(fname));
            // Giving the reader ResourceResolver means external references met while parsing the
            // stylesheet are also taken from embedded resources.
            xmlResource.XmlResolver = new ResourceResolver();
            return xmlResource;
        }

        /// <summary>
        /// Writes
        /// &lt;list&gt;&lt;scene&gt;…&lt;/scene&gt;&lt;extracted&gt;…&lt;/extracted&gt;&lt;/list&gt;
        /// to mergelist.xml in the current working directory, replacing any earlier copy. Both
        /// paths are written exactly as passed, so scenefile is the trimmed output argument and
        /// extractedfile is the temp path.
        /// </summary>
        private void CreateMergeList(string scenefile, string extractedfile)
        {
            string filename = "mergelist.xml";
            XmlTextWriter xmlMergeList = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
            xmlMergeList.Formatting = System.Xml.Formatting.Indented;

            XmlDocument listDoc = new XmlDocument();

            XmlElement rootEl = listDoc.CreateElement("list");
            listDoc.AppendChild(rootEl);

            XmlElement mergeScene = listDoc.CreateElement("scene");
            XmlText sceneText = listDoc.CreateTextNode(scenefile);
            mergeScene.AppendChild(sceneText);
            listDoc.DocumentElement.AppendChild(mergeScene);

            XmlElement mergeExtracted = listDoc.CreateElement("extracted");
            XmlText extractedText = listDoc.CreateTextNode(extractedfile);
            mergeExtracted.AppendChild(extractedText);
            listDoc.DocumentElement.AppendChild(mergeExtracted);

            listDoc.WriteTo(xmlMergeList);
            xmlMergeList.Flush();
            xmlMergeList.Close();
        }

        /// <summary>
        /// Any exception from Load is reported and becomes a null return, so every caller has to
        /// check for null.
        /// </summary>
        private XmlDocument OpenXmlFile(string filename)
        {
            XmlTextReader xmlReader         = new XmlTextReader(filename);
            XmlDocument xmlResult           = new XmlDocument();
            // With a null resolver on the document, no DTDs or external entities are fetched
            // during Load.
            xmlResult.XmlResolver           = null;

            // We don't want / on Windows
            filename = filename.Replace('/', '\\');

            // Loading Input Files
            try
            {
                xmlResult.Load(filename);
            }
            catch
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: couldn't load input file: " + filename);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: couldn't load input file: " + filename);
                }
                return null;
            }

            return xmlResult;
        }

        /// <summary>
        /// The export's xmlns must equal s_kVelvabexNamespace exactly. A scene in any other
        /// namespace is converted in place, because SceneUpdater gets the same path as both source
        /// and target. Returns false only when a file fails to load, the export namespace differs,
        /// or the update fails.
        /// </summary>
        private bool CheckVersions(string atgifile, string scenefile)
        {
            // Checking of Input Files for correct namespace
            XmlDocument inputDoc = OpenXmlFile(atgifile);
            if (inputDoc == null)
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: Cannot find velvabex file");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: Cannot find velvabex file");
                }

                return false;
            }

            // GetAttribute("xmlns") reads the root's default namespace declaration. If none is
            // declared it returns an empty string, which fails the comparison.
            string szInputNS = inputDoc.DocumentElement.GetAttribute("xmlns");
            if (szInputNS != s_kVelvabexNamespace)
            {
                if (Program.ErrorsToConsole)
                {
                    Console.Write("Error: Velvabex version mismatch\n");
                }
                else
                {
                    MessageBox.Show("Error: Velvabex version mismatch\n");
                }

                return false;
            }

            inputDoc = OpenXmlFile( scenefile );
            if (inputDoc == null)
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: Cannot find scene file");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: Cannot find scene file");
                }

                return false;
            }

            szInputNS = inputDoc.DocumentElement.GetAttribute("xmlns");
            // Any namespace other than the current one, older or newer, goes to SceneUpdater. Only
            // a namespace that maps to no version stops it.
            if (szInputNS != s_kHomeNamespace)
            {
                SceneUpdaterLib.SceneUpdater sceneupdater = new SceneUpdaterLib.SceneUpdater(scenefile, scenefile);
                try
                {
                    string fromVersion = sceneupdater.GetVersionFromNamespace(szInputNS);
                    string toVersion = sceneupdater.GetVersionFromNamespace(s_kHomeNamespace);

                    if (fromVersion == null || toVersion == null)
                    {
                        // This is thrown inside the try so the catch below reports it like any
                        // other update failure.
                        throw (new InvalidOperationException("Invalid file namespace, cannot find version number."));
                    }

                    if (Program.ErrorsToConsole)
                    {
                        Console.Write(String.Format("Upgrading scene file from {0} to {1}.",
                            fromVersion, toVersion));
                    }
                    else
                    {
                        MessageBox.Show(String.Format("Upgrading scene file from {0} to {1}.",
                            fromVersion, toVersion));
                    }

                    // Convert rewrites scenefile, so RemoveOldObjects and the merge see the
                    // upgraded scene.
                    sceneupdater.Convert();
                }
                catch (SystemException excScene)
                {
                    if (Program.ErrorsToConsole)
                    {
                        System.Console.Write("Error: " + excScene.Message);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Error: " + excScene.Message);
                    }

                    return false;
                }

                // After a successful conversion the namespace is not checked again.
                return true;
            }

            return true;
        }

        /// <summary>
        /// Loads the scene and collects the gap:gameObject elements whose xsi:type is
        /// videoScreenType or ZALLENIXParticleEffectType. It removes each one whose name is not in
        /// extractedNames and that is not marked editor="sceneeditor", then saves the scene back to
        /// the same path. If the scene has no gap:gameObjectFolder, it returns without saving
        /// anything.
        /// </summary>
        public void RemoveOldObjects(string scenefile, ICollection<string> extractedNames)
        {
            XmlDocument targetDoc       = OpenXmlFile(scenefile);
            XmlNodeList sceneObjs       = targetDoc.GetElementsByTagName("gap:gameObject");
            XmlNodeList targetFolder    = targetDoc.GetElementsByTagName("gap:gameObjectFolder");

            if (targetFolder.Count < 1)
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Warning: No element <gap:gameObjectFolder> found in .scene file");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Warning: No element <gap:gameObjectFolder> found in .scene file");
                }
                return;
            }
            else
            {
                XmlNode targetFolderNode = targetFolder.Item(0);

                Dictionary<string, XmlNode> oldExtractedObjects = new Dictionary<string, XmlNode>();

                foreach (XmlNode iterObj in sceneObjs)
                {
                    // Objects without an xsi:type attribute are never candidates for removal.
                    if (iterObj.Attributes["xsi:type"] != null)
                    {
                        if (iterObj.Attributes["xsi:type"].Value == "videoScreenType" ||
                            iterObj.Attributes["xsi:type"].Value == "ZALLENIXParticleEffectType")
                        {
                            // Two candidates with the same name make Add throw ArgumentException.
                            oldExtractedObjects.Add(iterObj.Attributes["name"].Value, iterObj);
                        }
                    }
                }

                foreach (KeyValuePair<string, XmlNode> iterOldObj in oldExtractedObjects)
                {
                    if (!extractedNames.Contains(iterOldObj.Key))
                    {
                        bool isSceneObject = true;

                        // if the properties don't make reference to the export mark as not imported
                        if(iterOldObj.Value.Attributes["editor"] != null)
                        {
                            // Only editor="sceneeditor" protects an object. A missing editor
                            // attribute, or any other value, leaves it removable.
                            isSceneObject = (iterOldObj.Value.Attributes["editor"].Value != "sceneeditor");
                        }

                        if(isSceneObject)
                        {
                            // Each object is removed from its own parent, which need not be the
                            // folder found above.
                            iterOldObj.Value.ParentNode.RemoveChild(iterOldObj.Value);
                        }
                    }
                }
            }
            
            targetDoc.Save( scenefile );
        }

        // The namespace URL will have to change with every release
        // if the Schema changes.
        // Attention: Important to take the FEWER slashes without / at the end because otherwise when the xslt is executed
        // it will not be able to properly execute the xpath API call such as "//home:gameObject[...]"
        private static string s_kHomeNamespace = "http://scenes.example/schema/sceneeditor/1_1_0";

        // Loading Transform Filenames
        private static string s_kTransformFilename  = "ExtractSceneExtras.Resources.VelvabexToScene.xslt";
        /// <summary>
        /// These are manifest resource names. They must match the embedded files exactly, including
        /// case.
        /// </summary>
        private static string s_kMergeTransformPath = "ExtractSceneExtras.Resources.MergeFiles.xslt";
        /// <summary>
        /// CheckVersions compares this value exactly with the export's root xmlns.
        /// </summary>
        private static string s_kVelvabexNamespace = "http://tools.example/velvabex/1_23_0/velvabex";

        private class ResourceResolver : XmlResolver
        {
            public override System.Net.ICredentials Credentials
            {
                set { }
            }

            public override Object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                string embeddedUri = "ExtractSceneExtras.Resources." +
                    System.IO.Path.GetFileName(absoluteUri.AbsolutePath);

                // It's embedded anyway
                return System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream(embeddedUri);
            }
        }

        private static bool m_bRotate = false;

        /// <summary>
        /// This is the temp file created in the constructor. It holds the first transform's output,
        /// and mergelist.xml names it for the merge step.
        /// </summary>
        private string m_extractedPath;

        // Members
        private XmlDocument m_xmlVelvabex;
        private XmlDocument m_output;
    }
}
