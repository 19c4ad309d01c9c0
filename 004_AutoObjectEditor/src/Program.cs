/*
 * Builds or updates one object definition from an options file and an XML config, then writes it
 * to disk. Its steps run in this order: parse options, find or create the object, clear its
 * resources, and fill in localisation, header, component, thumbnails and metadata. Next it runs
 * the external manager tool on the object folder, writes the object, lists the folder's files in
 * the response file and runs the tool again with that file. Finally it warns about missing local
 * resources and registers the object's uuid in the project inventory.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Inventory;
using Home.Object;
using ExportUtils;
using System.IO;
using Home.Object.Search;
using Pridaren.Dom;
using Home.Core.FileUtils;
using Localisation;
using System.Diagnostics;


namespace AutoObjectEditor
{
    public class Program
    {
        static void Main(string[] args)
        {
            Primer.Initialise();
            // Options are parsed before anything else because every later step reads its paths and
            // flags from Options.Get.
            Options.Get.ProcessCommandLine(args);

            if (ObjectManager.Instance == null)
            {
                ObjectManager.Create();
            }
            
            Localiser.Init(Options.Get.LocalisationFile);
            DomPersister.RegisterPersister(new DomXmlPersister("oxml"));

            // The object type selects which options class is used. That class then loads its
            // settings, including the target uuid, from the object options file.
            ObjectOptionsBase objectOptions = ObjectOptionsBase.GetObjectOptions(Options.Get.Objecttype).LoadObjectFromFile(Options.Get.ObjectOptionsFile);

            XmlDocument inputDoc = new XmlDocument();
            inputDoc.Load(Options.Get.ConfigFile);

            ExportEnvironment ee = new ExportEnvironment();
            ee.ProjectRoot = Options.Get.ProjectRoot;
            ee.SourceExt = Options.Get.SourceExt;
            ee.SourceFile = Options.Get.SourceFile;
            ee.SourceRel = Options.Get.SourceRel;

            IObjectDef objectDef = GetObjectDef(objectOptions, ObjectManager.Instance, inputDoc.DocumentElement, ee);
            // GetObjectDef can still return null when its uuid lookup fails. In that case a fresh
            // object is created, and the warning reports both the uuid that was asked for and the
            // new one.
            if (objectDef == null)
            {
                objectDef = ObjectManager.Instance.CreateObject();
                Console.WriteLine("Warning: Object not found: " + objectOptions.Uuid);
                Console.WriteLine("Warning: Creating replacement object: " + objectDef.Uuid);
            }
            // Existing resources are removed first so the save steps below rebuild the list from
            // scratch instead of adding to what the object already held.
            ClearResourcesFromObjectDef(objectDef);

            
            // Get The localisation resources
            objectOptions.SaveLocalisation(objectDef);

            // Save the header details
            objectOptions.SaveHeader(objectDef);

            // Get the component
            objectOptions.SaveComponent(objectDef, inputDoc.DocumentElement, ee);

            // Create the thumbnails images
            objectOptions.SaveThumbnails(objectDef);

            // Update metadata from XML
            objectOptions.UpdateMetadata(objectDef);

            // The manager tool is run on the object's build folder before Write, so the files
            // already in that folder are handled by the tool before they are overwritten.
            Checkout1(objectDef);

            objectDef.Write();

            // The response file is filled only after Write, so it lists the files the write
            // produced. The second tool run then reads that list.
            SetupResponseFile(objectDef);
            Checkout2();

            WarnIfObjectResourcesDoNotExist(objectDef);

            // Create editor file
            if (objectOptions.Uuid == ObjectOptionsBase.NEW_OBJECT_ID)
            {
                // The editor file is made only when the options still carry the new-object id,
                // meaning GetObjectDef matched no existing object and created one.
                ObjectManager.Instance.CreateEditorFile(objectDef.Uuid);
            }

            // The inventory is updated last, with the uuid of the object actually written, which
            // may be a replacement uuid.
            UpdateInventory(objectDef.Uuid);
            Finder.Close();
        }

        /// <summary>
        /// Runs the manager tool with a wildcard over every file in
        /// &lt;ProjectRoot&gt;/build/objects/&lt;uuid&gt;/ and blocks until the tool exits. The
        /// command line is echoed to the console first.
        /// </summary>
        private static void Checkout1(IObjectDef objectDef)
        {
            string arguments = "";
            arguments += "-a 9 ";
            string objectSourceFolder = Options.Get.ProjectRoot + "/build/objects/" + objectDef.Uuid + "/";
            arguments += "-f \"" + objectSourceFolder + "*\"";
            Console.WriteLine(Options.Get.PerforceManagerPath + " " + arguments);

            Process p = new Process();
            p.StartInfo.FileName = Options.Get.PerforceManagerPath;
            p.StartInfo.Arguments = arguments.ToString();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            p.OutputDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);
            p.WaitForExit();
            Console.WriteLine();
        }

        /// <summary>
        /// Same as Checkout1, except that the tool is given the response file through -x instead of
        /// a folder wildcard.
        /// </summary>
        private static void Checkout2()
        {
            string arguments = "";
            arguments += "-a 9 ";
            arguments += "-x \"" + Options.Get.P4responseFile + "\"";
            Console.WriteLine(Options.Get.PerforceManagerPath + " " + arguments);

            Process p = new Process();
            p.StartInfo.FileName = Options.Get.PerforceManagerPath;
            p.StartInfo.Arguments = arguments.ToString();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            p.OutputDataReceived += new DataReceivedEventHandler(proc_OutputDataReceived);
            p.WaitForExit();
            Console.WriteLine();
        }

        private static void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.Write(e.Data);
        }

        /// <summary>
        /// Writes the full path of each file directly inside the object's build folder, one per
        /// line, to the response file. Subfolders are not searched. Any failure, such as a missing
        /// folder, is printed and does not stop the program.
        /// </summary>
        private static void SetupResponseFile(IObjectDef objectDef)
        {
            // iterate through all files in the object dir
            // write files out 
            try
            {
                string objectFolder = Options.Get.ProjectRoot + "/build/objects/" + objectDef.Uuid + "/";

                DirectoryInfo directoryInfo = new DirectoryInfo(objectFolder);

                FileInfo[] fileInfos = directoryInfo.GetFiles("*", SearchOption.TopDirectoryOnly);

                // AppendText creates the file if it is missing and otherwise adds to its end, so
                // lines from earlier runs are kept.
                StreamWriter sw = System.IO.File.AppendText(Options.Get.P4responseFile);

                foreach (FileInfo fileInfo in fileInfos)
                {
                    sw.WriteLine(fileInfo.FullName);
                }
                sw.Flush();
                sw.Close();
            }
            catch(Exception exception)
            {
                Console.WriteLine("Error: " + exception.Message);
                Console.WriteLine(exception.StackTrace);
            }
        }

        private static void ClearLocalisiedItemsFromObjectDef(IObjectDef objectDef)
        {
            while (objectDef.LocalisedItems.Count != 0)
            {
                objectDef.RemoveLocalisedItem(objectDef.LocalisedItems[0]);
            }
        }

        private static void WarnIfObjectResourcesDoNotExist(IObjectDef objectDef)
        {
            foreach (ObjectLocalResource localResource in objectDef.LocalResources)
            {
                if (!File.Exists(localResource.FullFilePath))
                {
                    Console.WriteLine("Warning: Local resource '" + localResource.File + "' does not exist. This object will not currently work.");
                }
            }
        }

        /// <summary>
        /// The first entry is removed repeatedly until the count reaches zero. This avoids
        /// enumerating a collection while it is being changed.
        /// </summary>
        private static void ClearResourcesFromObjectDef(IObjectDef objectDef)
        {
            while (objectDef.Resources.Count != 0)
            {
                objectDef.RemoveResource(objectDef.Resources[0]);
            }
        }

        /// <summary>
        /// If the options name an existing uuid, that object is looked up. If the uuid is the
        /// new-object id, or the lookup fails, the uuid is reset to the new-object id and
        /// UpdateUuidByResources may replace it with a uuid matched from the resource list. Note
        /// that this overwrites objectOptions.Uuid, and Main relies on that value later.
        /// </summary>
        private static IObjectDef GetObjectDef(ObjectOptionsBase objectOptions, ObjectManager objectManager, XmlElement documentElement, ExportEnvironment ee)
        {
            IObjectDef objectDef = null;

            if (objectOptions.Uuid != ObjectOptionsBase.NEW_OBJECT_ID)
            {
                objectDef = objectManager.GetObject(new Uuid(objectOptions.Uuid));
            }
            if (objectOptions.Uuid == ObjectOptionsBase.NEW_OBJECT_ID || objectDef == null)
            {
                objectOptions.Uuid = ObjectOptionsBase.NEW_OBJECT_ID;
                List<string> resources = objectOptions.GetResources(ee);
                objectOptions.UpdateUuidByResources(resources, Options.Get.ProjectRoot, objectManager);
            }
            // A uuid found from the resources is looked up again. This can return null, which Main
            // handles by creating a replacement.
            if (objectOptions.Uuid != ObjectOptionsBase.NEW_OBJECT_ID)
            {
                objectDef = objectManager.GetObject(new Uuid(objectOptions.Uuid));
                return objectDef;
            }
            objectDef = objectManager.CreateObject();
            return objectDef;
        }
        private static void UpdateInventory(Uuid uuid)
        {
            try
            {
                Inventory inventory;
                // The -useDefaultInventory flag chooses which local inventory of the project root
                // is loaded.
                LocalInventoryType inventoryType = (Options.Get.UseDefaultInventory) ? LocalInventoryType.Default : LocalInventoryType.Source;
                inventory = Inventory.CreateFromLocalType(Options.Get.ProjectRoot, inventoryType);
                InventoryItem newItem = new InventoryItem(uuid.ToString());
                // The uuid is added only when it is not already listed, so running the tool again
                // for the same object leaves a single entry. The inventory is saved either way.
                if (!inventory.Items.Contains(newItem))
                {
                    inventory.Items.Add(newItem);
                }
                inventory.Save();
            }
            catch (Exception exception)
            {
                // Inventory failures are reported but not rethrown, so the object already written
                // stays on disk.
                Console.WriteLine("Error: Could not write to inventory file. Does this file need to be checked out by Source Control?");
                Console.WriteLine("Error: " + exception.Message);
            }
        }
    }
}
