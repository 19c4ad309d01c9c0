using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using Home.Core;
using Home.Anim.Emotes;
using Home.Anim.Repertoire;
using Home.Object;
using Home.Plugin;
using HomeAttribute = Home.Anim.Repertoire.Attribute;



namespace Home.RepertoireEditor
{
    /// <summary>
    /// Singleton class which holds information about which object has been selected, the resources
    /// and repertoires which may be set on that object, and their values.
    /// </summary>
    class RepertoireManager
    {
        //________________________________
        // Data

        private static RepertoireManager m_instance = null;

        private string m_resourceFile; // The resource file of which the repertoire resources are a part

        private string m_buildDir;

        private IObjectDef m_object;

        private string m_objectName;

        private List<RepertoireResource> m_repertoires;

        private Dictionary<string, AnimResource> m_resources;

        private Dictionary<string, AttributePreset> m_attributePresets;

        private List<string> m_protectedActionNames;

        private List<string> m_protectedBehaviourNames;

        //_________________________________
        // Constructors and singleton things

        /// <summary>
        /// Constructor
        /// </summary>
        protected RepertoireManager()
        {
            // Set members to default null values
            m_resourceFile = null;

            // Initialize containers
            m_repertoires = new List<RepertoireResource>();
            m_resources = new Dictionary<string, AnimResource>();

            // Parse config
            ParseAttributePresets();

            // Populate protected name checklists
            GetProtectedActionNames();
            GetProtectedBehaviourNames();
        }

        public static RepertoireManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new RepertoireManager();
                    
                }

                return m_instance;
            }
        }

        //_________________________________
        // Properties

        public string ObjectName
        {
            get
            {
                return m_objectName;
            }

        }

        public string ObjectUuid
        {
            get
            {
                if (m_object == null)
                    return "";

                return m_object.Uuid.ToString();
            }

        }

        public string ResourceFile
        {
            get { return m_resourceFile; }

            set { m_resourceFile = value; }
        }

        public string HDKBuildDir
        {
            get { return m_buildDir; }

            set { m_buildDir = value; }
        }

        public List<RepertoireResource> Repertoires
        {
            get
            {
                // If main container has been deallocated, re-create it
                if (m_repertoires == null)
                {
                    m_repertoires = new List<RepertoireResource>();
                }

                return m_repertoires;
            }

        }

        public Dictionary<string, AttributePreset> AttributePresets
        {
            get { return m_attributePresets; }
            set { m_attributePresets = value; }
        }

        //_______________________________
        // Public interface

        /// <summary>
        /// Creates a list of the names of all actions present in all
        /// repertoires
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllActions()
        {
            List<string> list = new List<string>();

            foreach (RepertoireResource rep in Repertoires)
            {
                foreach (Home.Anim.Repertoire.Action action in rep.GetActions())
                {
                    list.Add(action.Name);
                }
            }

            return list;
        }

        /// <summary>
        /// Creates a list of the names of all behaviours present in all
        /// repertoires
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllBehaviours()
        {
            List<string> list = new List<string>();
            foreach (RepertoireResource rep in Repertoires)
            {
                foreach (Behaviour behaviour in rep.GetBehaviours())
                {
                    list.Add(behaviour.Name);
                }
            }

            return list;
        }

        public List<string> GetAttributePresetNameList()
        {
            List<string> list = new List<string>();
            foreach (AttributePreset preset in m_attributePresets.Values)
            {
                list.Add(preset.Name);
            }

            return list;
        }

        public bool GetAttributePresetType(string attrName, out HomeAttribute.AttributeType type)
        {
            if (m_attributePresets.ContainsKey(attrName))
            {
                AttributePreset preset = m_attributePresets[attrName];
                type = preset.Type;
                return true;
            }

            type = default(HomeAttribute.AttributeType);
            return false;
        }

        public bool GetAttributePresetValues(string attrName, List<string> values)
        {
            // The caller owns the list. It is cleared and refilled only when the preset exists;
            // otherwise it is left untouched.
            if ((values == null) || (!m_attributePresets.ContainsKey(attrName)))
            {
                return false;
            }

            values.Clear();

            AttributePreset preset = m_attributePresets[attrName];
            foreach (string val in preset.Values)
            {
                values.Add(val);
            }

            return true;
        }

        //_______________________________
        // Resource management

        /// <summary>
        /// Reads data from the file and sets the members accordingly
        /// </summary>
        private void ParseAttributePresets()
        {
            m_attributePresets = new Dictionary<string, AttributePreset>();

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the config file are never
            // fetched.
            doc.XmlResolver = null;
            
            // The config file is looked up one directory above the executable's folder, so an
            // executable in X\bin loads X\config\RepertoireEditorConfig.xml.
            DirectoryInfo di = Directory.GetParent(Assembly.GetExecutingAssembly().Location);
            string fileNameDir = Path.Combine(di.Parent.FullName, @"config\RepertoireEditorConfig.xml");            
            
            try
            {
                doc.Load(fileNameDir);
            }
            catch
            {
                throw new Exception("The file is not a valid xml document: " + fileNameDir);
            }

            XmlNode rootNode = doc.SelectSingleNode(@"repertoire_editor_config");
            if (rootNode == null)
            {
                throw new Exception("Could not read config data for this tool : " + fileNameDir);
            }

            XmlNodeList attributeNodes = rootNode.SelectNodes(@"attribute_preset");

            // A bad entry is skipped and parsing continues. The error is raised only after the
            // loop, so one pass reports every kind of fault as a single failure. Because this runs
            // from the constructor, that exception also aborts creation of the singleton.
            bool haveError = false;  

            foreach (XmlNode attributeNode in attributeNodes)
            {
                // expecting to find <attribute_preset>, <name> and <type> for each.
                // <values> with 1 or more <value>s is optional.

                XmlNode nameNode = attributeNode.SelectSingleNode(@"name");

                if ((nameNode == null) || (String.IsNullOrEmpty(nameNode.InnerText)))
                {
                    haveError = true;
                    continue;
                }


                XmlNode typeNode = attributeNode.SelectSingleNode(@"type");
                if ((typeNode == null) || (String.IsNullOrEmpty(typeNode.InnerText)))
                {
                    haveError = true;
                    continue;
                }

                AttributePreset preset = new AttributePreset(nameNode.InnerText);

                try
                {
                    // The type text must match an AttributeType member name, ignoring case. An
                    // unknown name drops the whole preset.
                    preset.Type = (HomeAttribute.AttributeType)Enum.Parse(typeof(HomeAttribute.AttributeType), typeNode.InnerText, true); // ignorecase
                }
                catch
                {
                    haveError = true;
                    continue;
                }

                XmlNode valuesNode = attributeNode.SelectSingleNode(@"values");

                if (valuesNode != null) // Values are optional
                {                    
                    XmlNodeList valueNodes = valuesNode.SelectNodes(@"value");
                    foreach (XmlNode valueNode in valueNodes)
                    {
                        // An empty value flags an error but the preset itself is still kept.
                        if (String.IsNullOrEmpty(valueNode.InnerText))
                        {
                            haveError = true;
                        }
                        else
                        {
                            preset.Values.Add(valueNode.InnerText);
                        }
                    }
                }


                // We have a valid attribute preset
                m_attributePresets.Add(preset.Name, preset);

            }

            if (haveError) // Notify that errors were detected in the attribute presets file
            {
                throw new Exception("Errors were detected in the config file for this tool.");
            }
        }


        public bool ResourceExists(string name)
        {
            return m_resources.ContainsKey(name);
        }

        public string[] GetResourceList()
        {
            // Returns a copy of the keys, so callers may add or remove resources while iterating
            // it.
            string[] list = new string[m_resources.Keys.Count];
            m_resources.Keys.CopyTo(list, 0);
            return list;
        }

        public string GetResourceFile(string name)
        {
            if (m_resources.ContainsKey(name))
            {
                return m_resources[name].File;

            }

            return null;
        }

        public bool SetResourceFile(string name, string file)
        {
            if (m_resources.ContainsKey(name))
            {
                m_resources[name].File = file;
                return true;

            }

            return false;
        }

        /// <summary>
        /// Requires a selected object, since m_object is used without a null check.
        /// </summary>
        public bool DoesNamedResourceExist(string name)
        {
            if (m_object.GetResource(name) != null)
            {
                return true;
            }

            if (m_resources.ContainsKey(name))
            {
                return true;
            }

            if (GetNamedRepertoireResource(name) != null)
            {
                return true;
            }

            if (EmoteManager.Instance.GetNamedEmoteResource(name) != null)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Renames an animation resource whilst also updating the dictionary key
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public bool RenameAnimResource(string from, string to)
        {
            // If the name isn't already in use...
            if (!DoesNamedResourceExist(to))
            {
                // ...update the dictionary
                AnimResource resource = m_resources[from];
                // The entry is removed and re-added because a dictionary key cannot change in
                // place; the key must stay equal to resource.Name.
                m_resources.Remove(from);
                resource.Name = to;
                m_resources.Add(to, resource);

                return true;

            }

            return false;
        }

        //__________________________________
        // Object selection

        public bool SelectObject(IObjectDef obj, PluginResult result)
        {
            // The field is assigned before the null check, so passing null clears the selection.
            // The name, resources and repertoires from the previous object stay as they were.
            m_object = obj;

            if (m_object == null)
            {
                return false;
            }

            

            // Set object name
            m_objectName = m_object.GetName(Config.Instance.CurrentCulture.Name);

            if (String.IsNullOrEmpty(m_objectName)) // No object name in current language...
            {
                // ... try default language or the name in the header component instead
                OdcData data = m_object.Odc.GetLanguageData(m_object.Odc.DefaultLanguage);
                if (data != null)
                {
                    m_objectName = data.Name;
                }
                else // fall back on the header name and not hold up the UI.
                {
                    m_objectName = (string)(m_object.GetComponent("header").GetData("name"));
                }
            }

            // HDKBuildDir must be set before selecting, because the stored resource file is made
            // relative to it.
            m_resourceFile = PathUtils.GetRelativeDifference(m_buildDir, m_object.ResourceFileUri.AbsolutePath);

            GetObjectResources(result);
            GetObjectRepertoires(result);

            return true;
        }

        /// <summary>
        /// Fetches all our object's animation resources
        /// </summary>
        /// <param name="result"></param>
        private void GetObjectResources(PluginResult result)
        {
            m_resources.Clear();

            List<ObjectResource> list = m_object.GetResources("anim");

            if ((list == null) || (list.Count == 0))
            {
                return; // Nothing to do
            }

            // Every "anim" entry is cast to ObjectLocalResource. Resource names must be unique
            // here, or Add throws.
            foreach (ObjectLocalResource res in list)
            {
                m_resources.Add(res.Name, new AnimResource(res));
            }
        }

        /// <summary>
        /// Fetches the object's repertoires and prepares data accordingly.
        /// </summary>
        /// <param name="result"></param>
        private void GetObjectRepertoires(PluginResult result)
        {
            // Get resource XML data...
            List<ObjectResource> represources = m_object.GetResources("repertoire");

            // ...and use it to fill in the repertoire manager's repertoire resources
            m_repertoires.Clear();
            ObjectComponent repertoireComponent = m_object.GetComponent("repertoire");
            if (repertoireComponent != null)
            {
                ObjectList targetRigs = (ObjectList)repertoireComponent.GetData("target_rigs");
                if (targetRigs != null)
                {
                    // Targets without a "repertoire_resource" key are ignored. A missing or
                    // unloadable repertoire is reported through result and skipped, so one bad
                    // target does not stop the rest from loading.
                    foreach (ObjectBag target in targetRigs)
                    {
                        if (target.ContainsKey("repertoire_resource"))
                        {
                            string repName = (string)target["repertoire_resource"];
                            ObjectLocalResource localResource = (ObjectLocalResource)m_object.GetResource(repName);

                            if (localResource == null)
                            {
                                result.Error("Failed to load Repertoire \"" + repName + "\": no such resource exists");
                            }
                            else
                            {
                                try
                                {
                                    RepertoireResource thisRes = new RepertoireResource(localResource, target);
                                    result.AddResult(thisRes.Result);
                                    m_repertoires.Add(thisRes);
                                }
                                catch (Exception e)
                                {
                                    result.Error("Failed to load Repertoire \"" + repName + "\": " + e.Message);
                                }
                            }
                        }
                    }
                }
            }

            // If we can't find any associated repertoire data, just leave `repertoires' empty (don't fill it with empty data)
        }


        // The following methods wrap the repertoire list to avoid breaking encapsulation
        // (forcing other classes to talk to the m_repertoires contained directly)

        // Add a repertoire to the repertoire list
        public bool AddRepertoire(RepertoireResource rep)
        {
            if (rep == null)
            {
                return false;
            }

            m_repertoires.Add(rep);

            return true;
        }

        // Remove a repertoire from the list
        public bool RemoveRepertoire(RepertoireResource rep)
        {
            if (!m_repertoires.Contains(rep))
            {
                return false;
            }

            m_repertoires.Remove(rep);

            return true;
        }

        // Given a string name, this returns a reference to the repertoire of that name
        public RepertoireResource GetNamedRepertoireResource(string name)
        {
            foreach (RepertoireResource res in Repertoires)
            {
                if (res.Name == name)
                {
                    return res;
                }
            }
            return null;
        }

        // Check if any of the repertoires share a common name
        public bool RepertoireNameExists(string name)
        {
            foreach (RepertoireResource res in Repertoires)
            {
                if (res.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        private void GetProtectedActionNames()
        {
            m_protectedActionNames = new List<string>();

            m_protectedActionNames.Add("stand_up_from_seat");
            m_protectedActionNames.Add("getUpFromSeat");
        }

        private void GetProtectedBehaviourNames()
        {
            m_protectedBehaviourNames = new List<string>();

            m_protectedBehaviourNames.Add("sitIdle");
            m_protectedBehaviourNames.Add("sit_low");
            m_protectedBehaviourNames.Add("sit_mid");
            m_protectedBehaviourNames.Add("sit_low");
            m_protectedBehaviourNames.Add("sit_high");
            m_protectedBehaviourNames.Add("sit_low_recline");
            m_protectedBehaviourNames.Add("sit_mid_recline");
        }

        /// <summary>
        /// Checks if the given action name is one of a list of names expected to be key to any sitting-related behaviour.
        /// If it is, we want to ensure it ends up in all repertoires we create for an object.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsProtectedActionName(string name)
        {
            // The name is trimmed but the match is case-sensitive.
            return (m_protectedActionNames.Contains(name.Trim()) ? true : false);
        }

        public bool IsProtectedBehaviourName(string name)
        {
            return (m_protectedBehaviourNames.Contains(name.Trim()) ? true : false);
        }

        public bool AddRepertoire(string name, string file, RepertoireResource.RigType rigType, string label, bool load)
        {
            // With load false, a new repertoire file is written first, and the repertoire is
            // listed only if that save succeeds. With load true, an existing file is read instead.
            RepertoireResource newRep = new RepertoireResource(name, file, rigType, label);

            if (!load)
            {
                bool result = newRep.SaveRepertoire();
                if (result)
                {
                    m_repertoires.Add(newRep);
                }
                return result;
            }
            else
            {
                if (newRep.LoadRepertoire())
                {
                    m_repertoires.Add(newRep);
                    return true;
                }
            }

            return false;
        }

        // Takes two paths and returns if they point to the same place
        public bool PathsAreIdentical(string path1, string path2)
        {
            string unifiedPath1 = "";
            string unifiedPath2 = "";

            // Null or empty paths become "", so two empty paths compare as identical.
            if (!String.IsNullOrEmpty(path1))
            {
                unifiedPath1 = PathUtils.GetComparablePath(path1);
            }

            if (!String.IsNullOrEmpty(path2))
            {
                unifiedPath2 = PathUtils.GetComparablePath(path2);
            }

            return (unifiedPath1 == unifiedPath2);
        }

        public bool RepertoirePathIsAlreadyInUse(string path)
        {
            foreach (RepertoireResource rep in Repertoires)
            {
                if (PathsAreIdentical(rep.File, path))
                {
                    return true;
                }
            }

            return false;
        }

        public bool PathContainsInvalidCharacters(string path)
        {
            // check for any invalid characters in the path
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"[^.:\w\\/-]");
            bool result = r.IsMatch(path);

            return result;
        }

        // checks that the path points to somewhere within the HDK's Build directory
        public bool IsValidResourcePath(string path)
        {
            string simplePath = PathUtils.Simplify(path);

            // Resolve path separator issues (Windows only: on Linux a leading '/' is the root)
            if (Path.DirectorySeparatorChar == '\\' && (simplePath.StartsWith(@"\") || (simplePath.StartsWith(@"/"))))
            {
                simplePath = simplePath.Substring(1);
            }

            // Relative paths are always rejected. Rooted paths pass when they start with the build
            // directory, compared case-insensitively.
            if (Path.IsPathRooted(simplePath))
            {
                string buildDir = HDKBuildDir.ToLower();
                string simplePath2 = simplePath.ToLower();

                if (simplePath2.StartsWith(buildDir))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        public string AddNewResource(string file)
        {
            // Generated names are newResource, then newResource_2, newResource_3 and so on; "_1"
            // is never produced. The first free name is used.
            string baseName = "newResource";

            if (!m_resources.ContainsKey(baseName))
            {
                m_resources.Add(baseName, new AnimResource(baseName, file));
                return baseName;
            }
            else
            {
                int i = 2;
                while (true)
                {
                    string name = baseName + "_" + i;
                    if (!m_resources.ContainsKey(name))
                    {
                        m_resources.Add(name, new AnimResource(name, file));
                        return name;
                    }
                    i++;
                }
            }

        }

        public void RemoveResource(string resName)
        {
            if (m_resources.ContainsKey(resName))
            {
                m_resources.Remove(resName);
            }
        }


        /// <summary>
        /// Sets XML data on the object we're editing to indicate associated repertoires
        /// </summary>
        public void WriteObjectRepertoires()
        {
            if (m_object == null)
            {
                return; // don't need to do anything
            }

            // Names and files are pushed onto the object resources before the removal pass below.
            // That way a renamed resource is matched by its new name and is not deleted.
            foreach (AnimResource res in m_resources.Values)
            {
                // Set data for file
                res.ObjResource.File = res.File;

                // Set data for name
                res.ObjResource.Name = res.Name;

                // Add new resources
                if (!m_object.LocalResources.Contains(res.ObjResource))
                {
                    m_object.AddLocalResource(res.ObjResource);
                }
            }

            // Remove any remaining unused resources
            foreach (ObjectLocalResource res in m_object.GetResources("anim"))
            {
                if (!m_resources.ContainsKey(res.Name))
                {
                    m_object.RemoveResource(res);
                }
            }





            // Scrap any existing repertoire data, including all related resources, as we'll write this component out afresh
            ObjectComponent oldComponent = m_object.GetComponent("repertoire");
            if (oldComponent != null)
            {
                // Remove component from object
                m_object.RemoveComponent(oldComponent);
            }

            // Remove related resources
            foreach (ObjectLocalResource res in m_object.GetResources("repertoire"))
            {
                bool exists = false;

                // Check this resource is still in use
                foreach (RepertoireResource rep in m_repertoires)
                {
                    // "Still in use" means it is the same resource object held by a current
                    // repertoire, not merely one with the same name.
                    if (res == rep.ObjResource)
                    {
                        exists = true;
                    }
                }

                // Remove it if not
                if (!exists)
                {
                    m_object.RemoveResource(res);
                }
            }

            // If we don't have any repertoires to write out, don't write the repertoire data to the object...
            if( m_repertoires.Count == 0 )
            {
                return;
            }

            // Create new XML
            ObjectComponent newComponent = m_object.CreateComponent("repertoire");
            m_object.AddComponent(newComponent);

            // Add target rigs
            ObjectList targetRigs = m_object.AddObjectList("target_rigs", newComponent);

            // Add target data for each repertoire
            foreach (RepertoireResource rep in m_repertoires)
            {
                // Save repertoire so everything is up to date.
                rep.SaveRepertoire();

                // Set data for file
                rep.ObjResource.File = rep.File;

                // Set data for name
                rep.ObjResource.Name = rep.Name;

                // Add new resources
                if (!m_object.LocalResources.Contains(rep.ObjResource))
                {
                    m_object.AddLocalResource(rep.ObjResource);
                }

                // Write target rigs
                ObjectBag target = m_object.AddObjectBag("target", targetRigs);
                target["repertoire_resource"] = rep.Name; // Changes to repertoire name here also propagate to XML
                target["rig"] = rep.GetTargetRigID();
                target["label"] = rep.Label;
                if (rep.EmoteData != null)
                {
                    target["emote_resource"] = rep.EmoteData.Name;
                }
                else
                {
                    // An empty string marks a non-emote target, so the key is present on every
                    // target.
                    target["emote_resource"] = ""; // This target is not an emote
                }


            }


        }


    }
}
