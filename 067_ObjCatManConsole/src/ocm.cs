/*
 * Maintains an object catalogue and per-object files from the command line. Main sets up file
 * utilities, reads folder settings from an XML config, creates the object manager if none exists,
 * then acts on the arguments: it can update one catalogue entry, rebuild the whole catalogue and a
 * Lua catalogue, rewrite each object's catalogueentry.xml, resave odc files, or replace long-named
 * odc files with the standard name. Most modes scan the object folder's subdirectories, turn each
 * into a uuid and skip folders that are not objects. Most source-control work goes through
 * QuickSC, which holds one connection, but the -rodc mode starts separate p4 processes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Xml;

namespace ObjCatManConsole
{
    class Program
    {
        /// <summary>
        /// Default root used when the config file cannot be loaded or lacks resource_root;
        /// LoadConfig may replace it.
        /// </summary>
        private static string m_resourceRoot = "d:/online/hub/";
        /// <summary>
        /// Static initialisers run in text order, so this is built from the default root above.
        /// LoadConfig rebuilds it only when object_folder is present, so a configured root alone
        /// does not move it.
        /// </summary>
        private static string m_objectFolder = m_resourceRoot + "build/objects/";
        /// <summary>
        /// Resolved against the working directory when the type is initialised, so this default
        /// depends on where the tool is started.
        /// </summary>
        private static string m_schemaFolder = Path.Combine(Environment.CurrentDirectory, "../schema");

        /// <summary>
        /// Main's steps run in a fixed order. The config must be loaded before the object manager
        /// is created, because Create receives the folder values that LoadConfig may change. The
        /// manager is created only if no instance exists yet. The first matching mode returns, and
        /// anything unmatched falls through to the usage text.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //Initialise fileutils primer
            Home.Core.FileUtils.Primer.Initialise();

            //Check for config file
            LoadConfig();

            //Fire up object manager
            if (Home.Object.ObjectManager.Instance == null)
            {
                Home.Object.ObjectManager.Create(m_objectFolder, m_resourceRoot, m_schemaFolder);
            }

            //Create catalogue using manager.
            Home.Object.ObjectCatalogue.Manager catalogue = new Home.Object.ObjectCatalogue.Manager(Path.Combine(m_objectFolder, "ObjectCatalogue.xml"));

            // "-u" is recognised only as the first argument and only with a uuid after it. The
            // other flags are found anywhere in args and are tested in the order -all, -e, -odc,
            // -rodc, so "ocm -e -all" runs -all. A lone "-u" matches nothing and prints help.
            if (args.Length > 0)
            {
                if (args[0] == "-u" && args.Length > 1)
                {
                    //Update catalogue entry and write back to disk
                    Home.Object.Uuid nextUuid = new Home.Object.Uuid(args[1]);
                    // The lookup goes through the manager singleton, so it relies on the Create
                    // call above having run.
                    Home.Object.IObjectDef objectdef = Home.Object.ObjectManager.Instance.GetObject(nextUuid);
                    catalogue.UpdateObject(objectdef);
                    catalogue.Write();
                    return;
                }
                // Always true here, because the enclosing check already requires at least one
                // argument.
                if (args.Length >= 1)
                {
                    // The array is cast to ICollection<string> to use Contains, which compares
                    // whole arguments exactly, so "-ALL" or "-all=1" does not match.
                    if (((ICollection<string>)args).Contains("-all"))
                    {
                        // Only immediate subdirectories are scanned, and each one is turned into
                        // an object uuid from its path.
                        string[] directories = Directory.GetDirectories(m_objectFolder);
                        List<Home.Object.Uuid> uuids = new List<Home.Object.Uuid>();

                        foreach (string directory in directories)
                        {
                            try
                            {
                                // GetUuidFromObjectUri gives null for folders it does not treat as
                                // objects; those are reported and skipped. Any exception for one
                                // folder is printed, and the scan continues with the next.
                                Home.Object.Uuid directoryUuid = Home.Object.ObjectManager.GetUuidFromObjectUri(new Uri(directory));
                                if (directoryUuid != null)
                                {
                                    uuids.Add(directoryUuid);
                                }
                                else
                                {
                                    Console.WriteLine("Not an object: " + directory);
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message + "\n");
                            }
                        }
                        //Update using uuid list
                        catalogue.Update(uuids.ToArray());
						// The Lua catalogue path must be set before UpdateLuaCatalogue, which
						// receives the same uuid list as the XML catalogue update.
						catalogue.LuaCataloguePath = Path.Combine(m_objectFolder,"luacatalogue.lua");
						catalogue.UpdateLuaCatalogue(uuids.ToArray());
                        // The XML catalogue is written last, after both updates.
                        catalogue.Write();
                        return;
                    }
                    if (((ICollection<string>)args).Contains("-e"))
                    {
                        string[] directories = Directory.GetDirectories(m_objectFolder);
                        List<Home.Object.Uuid> uuids = new List<Home.Object.Uuid>();

                        foreach (string directory in directories)
                        {
                            try
                            {
                                Home.Object.Uuid directoryUuid = Home.Object.ObjectManager.GetUuidFromObjectUri(new Uri(directory));
                                if (directoryUuid != null)
                                {
                                    uuids.Add(directoryUuid);
                                }
                                else
                                {
                                    Console.WriteLine("Not an object: " + directory);
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message + "\n");
                            }
                        }

                        // Constructing QuickSC opens the source-control connection, so this mode
                        // connects even before any file is touched.
                        QuickSC sc = new QuickSC();

                        foreach (Home.Object.Uuid uuid in uuids)
                        {
                            Home.Object.IObjectDef objectdef = Home.Object.ObjectManager.Instance.GetObject(uuid);
                            if (objectdef != null)
                            {
                                // The entry file sits in the object's own folder, found from the
                                // AbsolutePath of the object's uri.
                                string filename = Path.Combine(Home.Object.ObjectManager.Instance.CreateObjectUri(uuid).AbsolutePath,
                                    "catalogueentry.xml");
                                // A file already under source control is checked out for edit;
                                // otherwise it is marked for add before it is written. Because
                                // IsControlled returns false on any error, a failed query leads to
                                // an add attempt. Objects that come back null are skipped with no
                                // message.
                                if (sc.IsControlled(filename))
                                {
                                    Console.WriteLine("Check out: " + filename);
                                    sc.CheckOut(filename);
                                }
                                else
                                {
                                    Console.WriteLine("Adding to source control : " + filename);
                                    sc.Add(filename);
                                }
                                // Writes the individual entry file only; the shared catalogue file
                                // is not written in this mode.
                                catalogue.WriteCatalogueEntry(objectdef);
                            }
                        }
                        return;
                    }
                    if (((ICollection<string>)args).Contains("-odc"))
                    {

                        // The flag's position decides where the optional uuid is read. For "ocm
                        // -odc 1234", odcindex is 0 and Length 2 > 1, so "1234" is taken. For "ocm
                        // -odc" alone it stays null and every object is processed. Whatever
                        // follows -odc is taken as the uuid, even another flag.
                        int odcindex = ((IList<string>)args).IndexOf("-odc");

                        string optional_object = null;

                        if (args.Length > odcindex + 1)
                            optional_object = args[odcindex + 1];

                        QuickSC sc = new QuickSC();
                        
                        if (optional_object == null)
                        {
                            // The no-uuid path makes two passes over the same list: all odc files
                            // are checked out first, then every object is loaded and resaved.
                            string[] directories = Directory.GetDirectories(m_objectFolder);
                            foreach (string directory in directories)
                            {
                                try
                                {
                                    Home.Object.Uuid directoryUuid = Home.Object.ObjectManager.GetUuidFromObjectUri(new Uri(directory));
                                    if (directoryUuid != null)
                                    {
                                        // The odc path is built from the manager's ObjectFolder
                                        // rather than the scanned m_objectFolder, with the
                                        // folder's uuid as the subfolder name.
                                        string filename = Path.Combine(
                                            Home.Object.ObjectManager.ObjectFolder,
                                            Path.Combine(directoryUuid.ToString(),
                                            Home.Object.ObjectManager.OdcFilename));
                                        sc.CheckOut(filename);
                                        Console.WriteLine("Check out: " + filename);
                                    }
                                    else
                                        Console.WriteLine("Not an object folder: " + directory);
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.Message + "\n");
                                }
                            }
                            foreach (string directory in directories)
                            {
                                Home.Object.Uuid directoryUuid = Home.Object.ObjectManager.GetUuidFromObjectUri(new Uri(directory));
                                if (directoryUuid != null)
                                {
                                    try
                                    {
                                        Home.Object.IObjectDef objectdef = Home.Object.ObjectManager.Instance.GetObject(directoryUuid);
                                        if (objectdef != null)
                                        {
                                            // Only objects flagged Dirty also get their metadata
                                            // and catalogue-entry files checked out. The odc file
                                            // was already checked out in the first pass.
                                            if (objectdef.Dirty)
                                            {
                                                //Check out metadata and catalogueentry
                                                string filenamemeta = Path.Combine(
                                                    Home.Object.ObjectManager.ObjectFolder,
                                                    Path.Combine(directoryUuid.ToString(),
                                                    Home.Object.ObjectManager.MetadataFilename));
                                                string filenamecat = Path.Combine(
                                                    Home.Object.ObjectManager.ObjectFolder,
                                                    Path.Combine(directoryUuid.ToString(),
                                                    Home.Object.ObjectCatalogue.Manager.CatalogueEntryFilename));
                                                sc.CheckOut(filenamemeta);
                                                sc.CheckOut(filenamecat);
                                                Console.WriteLine("Check out: " + filenamemeta);
                                                Console.WriteLine("Check out: " + filenamecat);
                                            }
                                            // ForceWrite runs for every loaded object, dirty or
                                            // not.
                                            objectdef.ForceWrite(false, false, false, false, true);
                                        }
                                    }
                                    catch (Home.Object.ObjEdMissingHeaderException e)
                                    {
                                        // An object with a missing header is reported, and the
                                        // loop moves on to the next folder.
                                        Console.WriteLine(e.Message + "\n");
                                    }
                                    catch (SystemException e)
                                    {
                                        Console.WriteLine(e.Message + "\n");
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("Not an object folder: " + directory);
                                }
                            }
                            return;
                        }

                        try
                        {
                            Home.Object.Uuid uuid = new Home.Object.Uuid(optional_object);
                            string filename = Path.Combine(
                                Home.Object.ObjectManager.ObjectFolder,
                                Path.Combine(uuid.ToString(),
                                Home.Object.ObjectManager.OdcFilename));
                            //Check out odc
                            sc.CheckOut(filename);
                            // The odc file is checked out before the object is loaded and resaved,
                            // in the same order as the all-objects path.
                            Home.Object.IObjectDef objectdef = Home.Object.ObjectManager.Instance.GetObject(uuid);
                            objectdef.ForceWrite(false, false, false, false, true);
                        }
                        catch (Home.Object.ObjEdMissingHeaderException e)
                        {
                            // Errors from parsing, checkout or writing are printed, and the tool
                            // then returns without the usage text.
                            Console.WriteLine(e.Message);
                        }
                        catch (SystemException e)
                        {
                            Console.WriteLine(e.Message);
                        }
                        return;
                    }

                    if (((ICollection<string>)args).Contains("-rodc"))
                    {
                        // Works in two passes over the same directory list: every standard-named
                        // odc file is deleted first, then recreated from the long-named <uuid>.odc
                        // file where one exists.
                        string[] directories = Directory.GetDirectories(m_objectFolder);

                        //First Delete odc and copy new one
                        foreach (string directory in directories)
                        {
                            try
                            {
                                Home.Object.Uuid directoryUuid = Home.Object.ObjectManager.GetUuidFromObjectUri(new Uri(directory));
                                if (directoryUuid != null)
                                {
                                    string filename = Path.Combine(
                                        Home.Object.ObjectManager.ObjectFolder,
                                        Path.Combine(directoryUuid.ToString(),
                                        Home.Object.ObjectManager.OdcFilename));
                                    if (File.Exists(filename))
                                    {
                                        // Clearing the attributes first lets the delete succeed on
                                        // a read-only file.
                                        File.SetAttributes(filename, FileAttributes.Normal);
                                        File.Delete(filename);
                                    }
                                }
                                else
                                    Console.WriteLine("Not an object folder: " + directory);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message);
                            }
                        }

                        //Now copy odc
                        foreach (string directory in directories)
                        {
                            try
                            {
                                Home.Object.Uuid directoryUuid = Home.Object.ObjectManager.GetUuidFromObjectUri(new Uri(directory));
                                if (directoryUuid != null)
                                {
                                    // For a folder named after uuid U, the long file is U/U.odc
                                    // and the standard one is U/ followed by OdcFilename.
                                    string filenameLong = Path.Combine(
                                        Home.Object.ObjectManager.ObjectFolder,
                                        Path.Combine(directoryUuid.ToString(),
                                        directoryUuid.ToString() + ".odc"));
                                    string filename = Path.Combine(
                                        Home.Object.ObjectManager.ObjectFolder,
                                        Path.Combine(directoryUuid.ToString(),
                                        Home.Object.ObjectManager.OdcFilename));
                                    // If U/U.odc exists, it is copied over the standard name and a
                                    // p4 delete is started for the long file. Folders with no long
                                    // file are left with no standard odc after the first pass, so
                                    // no add is started for them.
                                    if (File.Exists(filenameLong))
                                    {
                                        if (File.Exists(filename))
                                            File.SetAttributes(filename, FileAttributes.Normal);
                                        File.Copy(filenameLong, filename, true);
                                        // Process.Start returns without waiting, so the p4
                                        // commands run alongside the loop and their results are
                                        // not checked.
                                        Process.Start("p4", "delete \"" + filenameLong + "\"");
                                    }
                                    if (File.Exists(filename))
                                        Process.Start("p4", "add \"" + filename + "\"");
                                }
                                else
                                {
                                    Console.WriteLine("Not an object folder: " + directory);
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message + "\n");
                            }

                        }
                        return;
                    }
                }
            }

            // Printed when no arguments are given or none of the modes matched.
            string help = "\n\nUsage:\n";
            help += "\tocm -u <uuid> : Update the catalogue entry for the object <uuid>\n";
            help += "\tocm -all : Update all catalogue entries for objects in object folder\n";
            help += "\tocm -e : Check out and update all the inidividual catalogueentry.xml files\n";
            help += "\tocm -odc : Check out and resave all odc files.\n";
            help += "\tocm -odc <uuid> : Check out and resave the odc file for object <uuid>\n";
            help += "\nConfiguration:\n";
            help += "\tCheck ocmconfig.xml for configuration details\n\n";

            Console.WriteLine(help);
        }


        /// <summary>
        /// The config path is relative to the working directory. If loading fails, DocumentElement
        /// stays null and all defaults are kept. Each setting is read in its own try, so a missing
        /// element only leaves that one value at its default and prints a message. An element with
        /// no child text throws NullReferenceException, a SystemException, which is caught the same
        /// way.
        /// </summary>
        private static void LoadConfig()
        {
            XmlDocument config = new XmlDocument();
            try
            {
                config.Load("resources/ocm/ocmconfig.xml");
            }
            catch
            {
                Console.WriteLine("Couldn't load omcconfig.xml, using defaults");
            }

            if (config.DocumentElement != null)
            {
                try
                {
                    //Root folder
                    XmlNodeList resList = config.DocumentElement.GetElementsByTagName("resource_root");
                    if (resList.Count == 0)
                    {
                        throw new InvalidOperationException("Cannot find resource_root element in config file");
                    }
                    // The root is taken verbatim. The object folder below is combined with it, so
                    // resource_root has to be read first.
                    m_resourceRoot = resList[0].FirstChild.Value;
                }
                catch (SystemException e)
                {
                    Console.WriteLine(e.Message);
                }

                try
                {
                    //Object folder
                    XmlNodeList objectList = config.DocumentElement.GetElementsByTagName("object_folder");
                    if (objectList.Count == 0)
                    {
                        throw new InvalidOperationException("Cannot find object_folder element in config file");
                    }
                    // Path.Combine joins the configured root and object_folder. If object_folder
                    // is itself rooted, Path.Combine returns it unchanged and the root is ignored.
                    m_objectFolder = Path.Combine(m_resourceRoot, objectList[0].FirstChild.Value);
                }
                catch (SystemException e)
                {
                    Console.WriteLine(e.Message);
                }

                try
                {
                    //Schema folder
                    XmlNodeList schemaList = config.DocumentElement.GetElementsByTagName("schema_folder");
                    if (schemaList.Count == 0)
                    {
                        throw new InvalidOperationException("Cannot find schema_folder element in config file");
                    }
                    // Relative to the working directory, not to the resource root.
                    m_schemaFolder = Path.Combine(Environment.CurrentDirectory, schemaList[0].FirstChild.Value);
                }
                catch (SystemException e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private static string ConvertToP4Path(string path)
        {
            // Lowercases the whole path and replaces every occurrence of the lowercased root with
            // "//hub". Matching therefore ignores case, but the returned path is entirely
            // lowercase. The root's trailing separator is part of what gets replaced.
            return path.ToLower().Replace(m_resourceRoot.ToLower(), "//hub");
        }
    }

    /// <summary>
    /// Thin wrapper over one P4API connection, opened in the constructor and kept for the object's
    /// life. CheckOut and Add map to the edit and add commands and print errors instead of
    /// throwing.
    /// </summary>
    class QuickSC
    {
        private P4API.P4Connection m_p4;

        public QuickSC()
        {
            //Connect   
            m_p4 = new P4API.P4Connection();
            // If Connect throws, the exception leaves the constructor, and nothing in Main catches
            // it there.
            m_p4.Connect();
        }

        public void CheckOut (string path)
        {
            this.Run("edit", new string[]{path});
        }

        public void Add (string path)
        {
            this.Run("add", new string[]{path});
        }

        /// <summary>
        /// A path counts as controlled when fstat returns at least one record. Any exception is
        /// treated as not controlled.
        /// </summary>
        public bool IsControlled(string path)
        {
            try
            {
                var rstats = m_p4.Run("fstat", new string[]{path});
                if (rstats.Records.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one command with the given parameters. An exception is written with Console.Write,
        /// without a newline, and swallowed, so callers cannot tell success from failure. The
        /// return value is null on every path.
        /// </summary>
        private Array Run(String cmd, String[] param)
        {

            try
            {
                m_p4.Run(cmd, param);
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }

            return null;
        }
    }
}
