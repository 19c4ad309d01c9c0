/*
 * Models an object's resources and manages objects stored as one folder per uuid under
 * ObjectFolder, plus a phrase lookup used for user-facing messages. ObjectResource and its local
 * and external subclasses check property sets and report each change as a ResourceEventArgs
 * through one handler chain, which Bind connects to the owning ObjectDef. ObjectManager is a
 * process-wide singleton: a Create overload builds it, and Initialise loads schemas and registers
 * DOM interfaces and the XML persister once per process, then rebuilds component definitions from
 * schema annotations. Loaded objects are cached by folder path, so GetObject hands out one shared
 * instance per uuid until the cache is cleared. ApplicationLocalisation resolves phrases by
 * reference from the Localisation resource, falling back to en-US and then to an unlocalised
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing.Design;
using Pridaren.Dom;
using Pridaren.Dom.Internal;
using Home.Object.Search;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;
using Home.Object.ObjectCatalogue;

namespace Home.Object
{
    /// <summary>
    /// Which fields are filled depends on the constructor used: the two-name one gives
    /// kNameChanged, the uuid one gives kExternalResourceChanged, and the value one gives the
    /// remaining kinds; fields a kind does not use stay null.
    /// </summary>
    public class ResourceEventArgs : EventArgs
    {
        public enum ResourceChangedEventType
        {
            kNameChanged,
            kTypeChanged,
            kInternalResourceChanged,
            kExternalResourceChanged,
            kDeferredLoadingChanged,
            kOverridesChanged
        }
        
        /// <summary>
        /// Constructor used to indicate a name change only 
        /// </summary>
        public ResourceEventArgs(string oldName, string newName)
        {
            m_oldName = oldName;
            m_newName = newName;
            m_eventType = ResourceChangedEventType.kNameChanged;
        }

        /// <summary>
        /// Only internal-resource, type and deferred-loading kinds store value; an overrides change
        /// keeps its kind only; any other kind passed here leaves EventType at its default,
        /// kNameChanged, and drops value.
        /// </summary>
        public ResourceEventArgs(string oldName, string newName, string value, ResourceChangedEventType type)
        {
            m_oldName = oldName;

            m_newName = newName;

            // Each branch stores value in a different field, so a listener must read the property
            // that matches EventType: File, Type or DeferredLoading.
            if (type == ResourceChangedEventType.kInternalResourceChanged)
            {
                m_eventType = type;
                m_file = value;
            }
            else if (type == ResourceChangedEventType.kTypeChanged)
            {
                m_eventType = type;
                m_type = value;
            }
            else if (type == ResourceChangedEventType.kDeferredLoadingChanged)
            {
                m_eventType = type;
                m_deferredLoading = value;
            }
            else if (type == ResourceChangedEventType.kOverridesChanged)
            {
                m_eventType = type;
            }
        }

        /// <summary>
        /// The only constructor that fills ExternalName and ObjectUuid; both current values are
        /// always passed, whichever one changed.
        /// </summary>
        public ResourceEventArgs(string oldName, string newName, string externalName, Uuid uuid)
        {
            m_oldName = oldName;
            m_newName = newName;
            m_externalName = externalName;
            m_uuid = uuid;

            m_eventType = ResourceChangedEventType.kExternalResourceChanged;
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Retrieve what type of resource change this is (ie. change in name/file etc)
        /// </summary>
        public ResourceChangedEventType EventType
        {
            get { return m_eventType; }
        }

        public string NewName
        {
            get { return m_newName; }
        }

        public string OldName
        {
            get { return m_oldName; }
        }

        /// <summary>
        /// Set only for kTypeChanged; null for every other kind.
        /// </summary>
        public string Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// The stored relative path, set only for kInternalResourceChanged.
        /// </summary>
        public string File
        {
            get { return m_file; }
        }

        public string ExternalName
        {
            get { return m_externalName; }
        }

        /// <summary>
        /// Holds the flag as text from bool.ToString, so it reads "True" or "False".
        /// </summary>
        public string DeferredLoading
        {
            get { return m_deferredLoading; }
        }

        /// <summary>
        /// Set only for kExternalResourceChanged.
        /// </summary>
        public Uuid ObjectUuid
        {
            get { return m_uuid; }
        }

        //--------------------------------------------------------------------
        private string m_oldName;
        private string m_newName;
        private string m_type;
        private string m_deferredLoading;

        private ResourceChangedEventType m_eventType;

        private string m_file;

        private string m_externalName;
        private Uuid m_uuid;
    }


    public abstract partial class ObjectResource 
    {
        public delegate void ResourceChangedHandler(object sender, ResourceEventArgs e);
        /// <summary>
        /// One handler chain serves both Bind and the public Changed event; OnChanged invokes it
        /// with this resource as sender.
        /// </summary>
        private ResourceChangedHandler m_resourceChanged;

        private string m_type;
        private string m_name;

        private bool m_deferredLoading;

        //-------------------------------------------------------------------
        internal ObjectResource(string name, string type, bool deferredLoading)
        {
            // Fields are assigned directly, bypassing the property setters, so construction
            // neither validates the type or name nor raises Changed.
            m_name = name;
            m_type = type;

            m_deferredLoading = deferredLoading;
        }

        //-------------------------------------------------------------------
        public bool Equals(ObjectResource res)
        {
            // Equality is by Name alone; type, deferred flag and subclass fields are ignored, and
            // a null res throws NullReferenceException.
            return (res.Name == Name);
        }

        //-------------------------------------------------------------------
        [Editor(typeof(Home.Object.PropertyEditing.ResourceTypeEditor), typeof(UITypeEditor))]
        public string Type
        {
            get { return m_type; }
            set 
            {
                // Only names that appear as child elements of the local resource list schema type
                // pass (see IsAllowedResource); on a throw the old type is kept and no event is
                // raised.
                if (!ObjectManager.IsAllowedResource(value)) { throw new InvalidOperationException(ApplicationLocalisation.Instance.GetPhrase("ResourceTypeNotAllowed")); }

                m_type = value;
                // Old and new name are both the current Name, because only the type changed.
                OnChanged(new ResourceEventArgs(Name, Name, m_type, ResourceEventArgs.ResourceChangedEventType.kTypeChanged));
            }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                // Only the exact empty string is refused; null or whitespace-only names are
                // accepted.
                if (value == "") { throw new InvalidOperationException(ApplicationLocalisation.Instance.GetPhrase("Cannot have a blank name")); }

                // The previous name is captured before the overwrite so the kNameChanged event can
                // carry both names.
                string oldName = m_name;
                m_name = value;
                OnChanged(oldName, m_name);
            }
        }

        public bool DeferredLoading
        {
            get { return m_deferredLoading; }
            set
            {
                m_deferredLoading = value;
                // The flag is sent as its ToString text, e.g. true becomes "True", in
                // ResourceEventArgs.DeferredLoading.
                OnChanged(new ResourceEventArgs(Name, Name, m_deferredLoading.ToString(), ResourceEventArgs.ResourceChangedEventType.kDeferredLoadingChanged));
            }
        }

        //--------------------------------------------------------------------        
        //
        // this section is for eventing -- reflecting changes in underlying
        // dom to ObjEd classes
        //
        internal void Bind(ObjectDef o)
        {
            // From here on every property change on this resource reaches the owner's
            // ResourceChanged, and the owner is recorded.
            m_resourceChanged += new ResourceChangedHandler(o.ResourceChanged);
            m_owner = o;
        }

        internal void Unbind(ObjectDef o)
        {
            // A newly built delegate still unsubscribes the earlier one, because delegate removal
            // matches by target and method rather than by instance; the owner is cleared too.
            m_resourceChanged -= new ResourceChangedHandler(o.ResourceChanged);
            m_owner = null;
        }

        public event ResourceChangedHandler Changed
        {   
            // Synchronized makes each accessor lock the instance while it changes the shared
            // handler chain.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_resourceChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_resourceChanged -= value;
            }
        }

        /// <summary>
        /// Shorthand that raises a kNameChanged event carrying only the two names.
        /// </summary>
        protected void OnChanged(string oldName, string newName)
        {
            OnChanged(new ResourceEventArgs(oldName, newName));
        }

        protected void OnChanged(ResourceEventArgs args)
        {
            // With no handler attached, for example before Bind or any Changed subscription, the
            // event is simply not raised.
            if (m_resourceChanged != null)
            {
                m_resourceChanged(this, args);
            }
        }
    }

    public partial class ObjectLocalResource : ObjectResource
    {
        /// <summary>
        /// Always relative to BuildFolder once the File setter has run.
        /// </summary>
        private string m_file;

        //--------------------------------------------------------------------
        public ObjectLocalResource(string name, string type, string file, bool deferredLoading)
            :
            base(name, type, deferredLoading)
        {
            // Assigning through the File setter simplifies the path and makes it relative; the
            // event it raises reaches no one, since nothing can be subscribed yet, and an absolute
            // path outside the build folder makes the constructor throw.
            File = file;
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// File must always be stored as a relative path. Conversion from fullpath to relative occurs
        /// as part of set.
        /// 
        /// If we are unable to do this, an exception will be raised.
        /// </summary>
        [Editor(typeof(Home.Object.PropertyEditing.RelativePathEditor), typeof(UITypeEditor))]
        public string File
        {
            get
            {
                return m_file;
            }
            set
            {
                string sanitised = Home.Core.PathUtils.Simplify(value);  // make sanitised file name

                // if we are given an absolute path convert it to a relative path
                // (A path inside the build folder keeps its slash: on Linux that is its root.)
                if ((sanitised.StartsWith("\\") || sanitised.StartsWith("/")) && !sanitised.ToLower().StartsWith(ObjectManager.BuildFolder.ToLower())) { sanitised = sanitised.Substring(1); }
                // A leading slash on a path outside the build folder was stripped above, so on
                // Windows "/tex/a.dds" arrives here as the relative "tex/a.dds" and is stored
                // as-is.
                if (Path.IsPathRooted(sanitised))
                {
                    string buildFolderLC = ObjectManager.BuildFolder.ToLower();

                    // Prefix test is case-insensitive, but the tail keeps its case: with
                    // BuildFolder "c:/proj/build/", a sanitised "C:/Proj/Build/tex/a.dds" stores
                    // "tex/a.dds".
                    if (sanitised.ToLower().StartsWith(buildFolderLC)) { m_file = sanitised.Substring(buildFolderLC.Length); }
                    else
                    {
                        // Rooted paths outside the build folder are refused; m_file keeps its
                        // previous value and no event is raised.
                        throw new InvalidOperationException(ApplicationLocalisation.Instance.GetPhrase("FileNotInBuildFolder"));
                    }
                }
                else
                {
                    // we are relative path `sanitised' already, so use
                    // as-is
                    m_file = sanitised;
                }

                // Raised only after m_file is set, and it carries the stored relative path, not
                // the value that was passed in.
                OnChanged(Name, Name, File);
            }
        }

        [Browsable(false)]
        public string FullFilePath
        {
            // Reverses the File setter's stripping by joining BuildFolder with the relative File,
            // so it changes whenever the resource root changes.
            get { return System.IO.Path.Combine(ObjectManager.BuildFolder, File); }
        }

        //--------------------------------------------------------------------
        protected void OnChanged(string oldName, string newName, string file)
        {
            // Routed through the kInternalResourceChanged branch, so listeners read the path from
            // ResourceEventArgs.File.
            OnChanged(new ResourceEventArgs(oldName, newName, file, ResourceEventArgs.ResourceChangedEventType.kInternalResourceChanged));
        } 
    }

    /// <summary>
    /// A resource identified by an external name and an object uuid instead of a file; neither
    /// value is validated here.
    /// </summary>
    public class ObjectExternalResource : ObjectResource
    {
        private string m_externalName;
        private Uuid m_objectUuid;
        
        public ObjectExternalResource(string name, string type, string externalName, Uuid uuid, bool deferredLoading)
            :
            base(name, type, deferredLoading)
        {
            // Set directly, so construction raises no event.
            m_externalName = externalName;
            m_objectUuid = uuid;
        }

        /// <summary>
        /// Each external change event carries both the current ExternalName and the current
        /// ObjectUuid, whichever of them changed.
        /// </summary>
        private void OnChanged(string oldName, string newName, string externalName, Uuid uuid)
        {
            OnChanged(new ResourceEventArgs(oldName, newName, externalName, uuid));
        }

        public string ExternalName
        {
            get { return m_externalName; }
            set 
            {                                                
                m_externalName = value;    // Note: any validation should occur in the UI layer
                OnChanged(Name, Name, ExternalName, ObjectUuid);
            }
        }

        public Uuid ObjectUuid
        {
            get { return m_objectUuid; }            
            set
            {
                m_objectUuid = value;    // Note: any validation should occur in the UI layer
                
                OnChanged(Name, Name, ExternalName, ObjectUuid);
            }

        }

    }
}

namespace Home.Object
{
    public partial class ObjectManager
    {
        /// <summary>
        /// The same namespace is used by the component data type classes' complex types and by the
        /// root element CreateEditorFile writes.
        /// </summary>
        public const string ms_objectNamespace       = "http://home.scedev.net/schema/object";
        /// <summary>
        /// Per-object file names; each object keeps these in its own folder, named by its uuid,
        /// under ObjectFolder.
        /// </summary>
        private const string ms_objectFilename       = "object.xml";
        private const string ms_resourcesFilename    = "resources.xml";
        private const string ms_localisationFilename = "localisation.xml";
        private const string ms_metadataFilename     = "metadata.xml";
        private const string ms_editorFilename       = "editor.oxml";
        private const string ms_odcFilename          = "object.odc";
        private static string[] ms_supportedLanguages = new string[] { "en-GB", "fr-FR", "de-DE", "it-IT", "es-ES", "ja-JP", "ko-KR", "en-SG", "zh-HK", "zh-TW" };

        //--------------------------------------------------------------------
        private static Dictionary<string, string> ms_resourceTypeExtensions = null;

        /// <summary>
        /// Process-wide singleton, assigned by Create, by the Instance setter and again by
        /// Initialise.
        /// </summary>
        private static ObjectManager m_instance;
        /// <summary>
        /// Becomes true during the first Initialise of the process, so later managers skip schema
        /// loading, interface registration and persister registration.
        /// </summary>
        private static bool ms_registered;

        /// <summary>
        /// Keyed by each complex type's home.objed component annotation; rebuilt by LoadComponents
        /// on every Initialise.
        /// </summary>
        private Dictionary<string, ComponentDefinition> m_componentDefinitions;
        private Dictionary<string, DomComplexType> m_componentComplexTypes;
        /// <summary>
        /// Cache of loaded objects keyed by ToLoadedObjectKey, i.e. the object's folder path
        /// without its trailing separator.
        /// </summary>
        private Dictionary<string, IObjectDef> m_loadedObjects;

        /// <summary>
        /// Created once per process in Initialise; its constructor also sets
        /// ApplicationLocalisation.Instance, which the resource setters use for their error
        /// messages.
        /// </summary>
        private static ApplicationLocalisation m_localisation;

        private ISourceControlService m_sourceControlService;

        //--------------------------------------------------------------------
        // Paths
        //--------------------------------------------------------------------
        private static string m_objectFolder;
        /// <summary>
        /// These paths are static although set by the instance constructors, so static members such
        /// as BuildFolder, ObjectFolder and LoadOdc read whatever the last constructed manager set.
        /// </summary>
        private static string m_resourceRoot;
        private static string m_schemaFolder;
        private static string ms_objectDBPath;

        //--------------------------------------------------------------------
        public static ObjectManager Create()
        {
            // Any Create overload called a second time throws rather than returning the existing
            // manager; Instance returns it instead.
            if (m_instance == null)
            {
                m_instance = new ObjectManager();
            }
            else
            {
                throw new InvalidOperationException("ObjectManager has already been created");
            }
            return m_instance;
        }

        /// <summary>
        /// Creates a new object manager using the specified folders
        /// </summary>
        /// <param name="objectFolder">Path to object folders</param>
        /// <param name="resourceRoot">Path to resource root</param>
        /// <param name="schemaFolder">Path to schema folder</param>
        /// <returns></returns>
        public static ObjectManager Create(string objectFolder,
                                               string resourceRoot,
                                               string schemaFolder)
        {
            // Passes true, so the finder database is opened just as the parameterless Create does.
            return Create(objectFolder, resourceRoot, schemaFolder, true);
        }

        /// <param name="initialiseDatabase">False leaves the object database (the finder) closed, as a batch build does.</param>
        public static ObjectManager Create(string objectFolder,
                                               string resourceRoot,
                                               string schemaFolder,
                                               bool initialiseDatabase)
        {
            if (m_instance == null)
            {
                m_instance = new ObjectManager(objectFolder,
                                               resourceRoot,
                                               schemaFolder);
                // InitialiseDatabase runs only after the constructor has finished Initialise, and
                // false skips it entirely.
                if (initialiseDatabase)
                {
                    m_instance.InitialiseDatabase();
                }
            }
            else
            {
                throw new InvalidOperationException("ObjectManager has already been created");
            }
            return m_instance;
        }

        /// <summary>
        /// Stores the given folders exactly as passed, without the Simplify step the parameterless
        /// constructor applies, then runs Initialise.
        /// </summary>
        private ObjectManager(string objectFolder,
                                  string resourceRoot,
                                  string schemaFolder)
        {
            // update paths                                      
            m_objectFolder = objectFolder;
            m_resourceRoot = resourceRoot;
            m_schemaFolder = schemaFolder;

            //--------------------------------------------------------------------
            // initialisation and setup
            Initialise();
        }

        /// <summary>
        /// Folders are derived from the project and tools roots: objects under build/objects, the
        /// resource root at the project root and schemas under schema, each simplified; this
        /// constructor also always opens the database.
        /// </summary>
        private ObjectManager()
        {
            // update paths
            m_objectFolder = Home.Core.PathUtils.Simplify(Path.Combine(Home.Core.PathUtils.GetProjectRoot(), "build/objects"));
            m_resourceRoot = Home.Core.PathUtils.Simplify(Home.Core.PathUtils.GetProjectRoot());
            m_schemaFolder = Home.Core.PathUtils.Simplify(Path.Combine(Home.Core.PathUtils.GetToolsRoot(), "schema"));

            //--------------------------------------------------------------------
            // initialisation and setup
            Initialise();
            
            //--------------------------------------------------------------------
            InitialiseDatabase();
        }

        //--------------------------------------------------------------------
        public static ObjectManager Instance
        {
            get { return m_instance; }
            // Replacing the instance does not rerun Initialise or change the static paths.
            set { m_instance = value; }
        }

        //--------------------------------------------------------------------
        public IObjectDef CreateObject()
        {
            Uuid uuid = Uuid.NewUuid();

            // A new uuid only collides if its folder already holds object.xml, in which case
            // ObjEdObjectAlreadyExistsException is thrown.
            if (DoesObjectExist(uuid)) { throw new ObjEdObjectAlreadyExistsException(uuid.ToString()); }

            Uri uri = CreateObjectUri(uuid);
            
            // create new object
            ObjectDef result = new ObjectDef(uuid); 
            // Every new object starts with a header component named "Untitled";
            // SetDefaultHeaderData can overwrite it later.
            ObjectComponent header = result.CreateComponent("header");
            result.AddComponent(header);            
            header.SetValue("name", "Untitled"); 

            // ensure new object added to our loaded objects list
            // added to the cache...
            m_loadedObjects.Add(ToLoadedObjectKey(uri), result);

            // create odc file
            result.Odc.Update(result);

            // Until object.xml is written, DoesObjectExist reports false for this uuid while
            // GetObject still returns it from the cache.
            return result;
        }

        public IObjectDef Clone(IObjectDef o)
        {
            // Only a concrete ObjectDef can be copied, under a fresh uuid; any other
            // implementation, or null, throws, and the copy is not added to the cache.
            if (o is ObjectDef)
            {
                return new ObjectDef(Uuid.NewUuid(), o as ObjectDef);
            }
            throw new Exception("Not clonable");
        }
        /// <summary>
        /// Writes an empty editor document for the specified object.
        /// This is necessary if we are making an object library
        /// </summary>
        /// <param name="uuid"></param>
        public void CreateEditorFile(Uuid uuid)
        {
            Uri objectUri = CreateObjectUri(uuid);
            // Resolving against the folder uri appends the file name because CreateObjectUri ends
            // the folder with a slash; without it the uuid segment would be replaced.
            Uri editorUri = new Uri(objectUri, EditorFilename);

            XmlQualifiedName rootName = new XmlQualifiedName("editor", ms_objectNamespace);

            // The collection holds only an empty editor root element in the object namespace.
            DomCollection collection = new DomCollection(editorUri, rootName);

            collection.Write((Stream)null);
        }

        /// <summary>
        /// Given a uuid, remove all files associated with the object, and unloads it from the system
        /// </summary>
        /// <param name="uuid">uuid which will be deleted</param>
        public void DeleteObject(Uuid uuid)
        {
            // dispose of object
            Uri objectUri = CreateObjectUri(uuid);

            // remove from cache
            m_loadedObjects.Remove(ToLoadedObjectKey(objectUri));

            // The cache entry goes first, so the object is unloaded even if a delete below throws,
            // e.g. when the folder does not exist.
            string oFilename = Path.Combine(objectUri.LocalPath, ObjectFilename);
            string rFilename = Path.Combine(objectUri.LocalPath, ResourcesFilename);
            string lFilename = Path.Combine(objectUri.LocalPath, LocalisationFilename);
            string mFilename = Path.Combine(objectUri.LocalPath, MetadataFilename);
            string eFilename = Path.Combine(objectUri.LocalPath, EditorFilename);
            string dFilename = Path.Combine(objectUri.LocalPath, OdcFilename);
            string cFilename = Path.Combine(objectUri.LocalPath, CatalogueEntryFilename);

            // delete files within folder
            File.Delete(oFilename);
            File.Delete(rFilename);
            File.Delete(lFilename);
            File.Delete(mFilename);
            File.Delete(eFilename);
            File.Delete(dFilename);
            File.Delete(cFilename);

            // delete folder
            string[] dirs = Directory.GetDirectories(objectUri.LocalPath);
            string[] files = Directory.GetFiles(objectUri.LocalPath);
            // The folder is removed only when nothing else remains in it, so subfolders or other
            // files such as validations.log keep it in place.
            if ((dirs.Length == 0) && (files.Length == 0))
            {
                Directory.Delete(objectUri.LocalPath);
            }               
        }

        /// <summary>
        /// Gets an object associated with the specified uuid. If an object is already loaded it returns a cached version,
        /// else if the object can be located on disk it will load it and return it.
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public IObjectDef GetObject(Uuid uuid)
        {
            Uri objectUri = CreateObjectUri(uuid);

            // A cache hit returns the same instance every time, so all callers share its edits.
            if (IsObjectLoaded(uuid))
            {
                return m_loadedObjects[ToLoadedObjectKey(objectUri)];
            }
            else
            {
                if (DoesObjectExist(uuid))
                {
                    // Loading happens in the ObjectDef constructor; any exception there, I/O or
                    // otherwise, yields null and leaves nothing cached.
                    try
                    {
                        ObjectDef objectDef = new ObjectDef(uuid);
                        m_loadedObjects.Add(ToLoadedObjectKey(objectUri), objectDef);
                        return objectDef;
                    }
                    catch (IOException)
                    {
                        // file error
                        return null;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    // Neither cached nor backed by object.xml on disk gives null.
                    return null;
                }
            }
        }

        /// <summary>
        /// Retrieves the ODC associated with a given object. If the object is loaded in the ObjEd it returns the object's
        /// ODC. Else it loads it from disk.
        /// 
        /// WARNING! This function is being used when trying to load dependants OBJECTS odc. This code is not loading
        /// the odc of related sub-objects
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public static Odc GetOdc(Uuid uuid)
        {
            // Works even with no manager: it then always reads from disk.
            if (Instance != null)
            {
                // A loaded object's in-memory Odc is returned, so unsaved changes are visible;
                // otherwise a new Odc is read from disk on each call.
                if (Instance.IsObjectLoaded(uuid))
                {
                    IObjectDef def = Instance.GetObject(uuid);
                    return def.Odc;
                }
            }
            return LoadOdc(uuid);
        }

        /// <summary>
        /// Loads the ODC from disk
        /// 
        /// WARNING! check for null before accessing
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns>Null or a valid object</returns>
        public static Odc LoadOdc(Uuid uuid)
        {
            // Built from the static ObjectFolder, e.g. ObjectFolder/uuid/object.odc, so a manager
            // must already have set that folder.
            string filename = Path.Combine(ObjectFolder, Path.Combine(uuid.ToString(), OdcFilename));
            if (File.Exists(filename))
            {
                try
                {
                    XmlSerializer   serializer  = new XmlSerializer(typeof(Odc));
                    XmlReader       reader      = XmlReader.Create(filename);                    
                    Odc             result      = (Odc)serializer.Deserialize(reader);

                    // Initialise runs on the deserialised Odc and Dirty is then cleared, so a
                    // freshly read ODC counts as unchanged.
                    result.Initialise();    
                    result.Dirty = false;
                    reader.Close();

                    return result;
                }
                catch (Exception)
                {
                    // Any failure while reading or deserialising, including a malformed file,
                    // returns null just as a missing file does.
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        
        //--------------------------------------------------------------------
        public Uri CreateObjectUri(Uuid uuid)
        {
            // The trailing slash marks the uri as a folder, which both relative resolution in
            // CreateEditorFile and the cache key in ToLoadedObjectKey depend on.
            string objectPath = Path.Combine(m_objectFolder, uuid.ToString()+"/");
            return new Uri(objectPath);
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Extracts the uuid portion from a filename/uri, regardless of what 
        /// case it is in.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns>uuid portion of the uri, or null if nothing found</returns>
        public static Uuid GetUuidFromObjectUri(Uri uri)
        {
            string localPath = Path.GetDirectoryName(uri.LocalPath);
            // Matches four hyphen-separated runs of eight hex digits in either case, braces
            // optional; the greedy leading .* and the lazy closing brace mean the captured text is
            // the last such run in the whole path, without braces.
            string bracedUuidRegEx = @".*(?<uuid>(\{){0,1}[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}(\}){0,1}?).*";
            Regex uuidRegEx = new Regex(bracedUuidRegEx);           
            Match match = uuidRegEx.Match(uri.LocalPath);
            if (match.Success)
            {
                return new Uuid(match.Groups["uuid"].Value);
            }
            else
            {
                // No run of that shape anywhere in the path gives null.
                return null;
            }
        }

        //--------------------------------------------------------------------
        public bool DoesObjectExist(Uuid uuid)
        {
            // Same folder as CreateObjectUri; an object counts as existing only when object.xml is
            // there, not merely its folder.
            string objectPath = Path.Combine(m_objectFolder, uuid.ToString()+"/");

            // check if object.xml exists
            string objectFilename = Path.Combine(objectPath, ObjectFilename);
            
            return File.Exists(objectFilename);
        }

        //--------------------------------------------------------------------
        public static bool IsAllowedResource(string resourceName)
        {
            // Allowed types are the child element names of the local resource list schema type,
            // compared exactly and case-sensitively.
            foreach (DomMetaElement element in Dom.DomLocalResourceList.Type.Children)
            {
                if (element.Name == resourceName)
                {
                    return true;
                }
            }
            return false;
        }

        //--------------------------------------------------------------------
        public static string GetResourceTypeForFile(string filename)
        {
            // The extension map is built on the first call from the resources type's
            // home.objed.dictionary annotation and kept for the rest of the process.
            if (ms_resourceTypeExtensions == null)
            {
                ms_resourceTypeExtensions = new Dictionary<string, string>();

                string dictionary = Dom.DomResources.Type.FindAnnotation("home.objed.dictionary", "values");
                if (dictionary != null)
                {
                    // The annotation is a comma-separated list of type:extension pairs stored
                    // extension to type, e.g. "texture:dds" maps dds to texture; a pair without a
                    // colon or a repeated extension throws, leaving the map partly filled and not
                    // rebuilt.
                    string[] pairs = dictionary.Split(new char[] { ',' });

                    foreach (string pair in pairs)
                    {
                        string[] split = pair.Split(new char[] { ':' });
                        ms_resourceTypeExtensions.Add(split[1], split[0]);
                    }
                }
            }

            // The extension loses its dot and is matched case-sensitively, so "a.DDS" does not
            // find a "dds" entry and a name without an extension gives "file".
            string extension = Path.GetExtension(filename).Replace(".", "");

            if (ms_resourceTypeExtensions.ContainsKey(extension))
            {
                return ms_resourceTypeExtensions[extension];
            }
            else
            {
                return "file";// unknown file type
            }
        }

        //--------------------------------------------------------------------
        public static string ObjectFolder
        {
            get { return m_objectFolder; }
        }

        public static string ResourceRoot
        {
            get { return m_resourceRoot; }
        }

        public static string BuildFolder
        {
            get
            {
                // Rebuilt on every read from the resource root plus "Build/"; the trailing slash
                // lets the File setter strip the whole prefix, leaving no leading separator.
                return Path.Combine(m_resourceRoot, "Build/");
            }
        }

        public static string SchemaFolder
        {
            get { return m_schemaFolder; }
        }

        public string[] ComponentDescriptions
        {
            get
            {
                // Values enumerate in the same order as the keys, so each entry lines up with
                // AvailableComponents; a type without a description annotation gives null.
                string[] result = new string[m_componentDefinitions.Count];
                
                int index = 0;
                foreach (ComponentDefinition def in m_componentDefinitions.Values)
                {
                    result[index] = def.Description;
                    index++;
                }

                return result;
            }
        }

        //--------------------------------------------------------------------
        public static string ObjectFilename
        {
            get { return ms_objectFilename; }
        }

        public static string ResourcesFilename
        {
            get { return ms_resourcesFilename; }
        }

        public static string LocalisationFilename
        {
            get { return ms_localisationFilename; }
        }

        public static string MetadataFilename
        {
            get { return ms_metadataFilename; }
        }

        public static string EditorFilename
        {
            get { return ms_editorFilename; }
        }

        public static string OdcFilename 
        {
            get { return ms_odcFilename; }
        }
        //--------------------------------------------------------------------
        // object database
        private static string ms_kObjectDBFilename = "object.db";           

        //--------------------------------------------------------------------
        //
        public string[] AvailableComponents
        {
            get
            {
                // Returns a copy of the component names, so callers cannot change the registered
                // set.
                string[] types = new string[m_componentDefinitions.Keys.Count];
                m_componentDefinitions.Keys.CopyTo(types, 0);
                return types;
            }
        }

        public string[] AllowedResources
        {
            get
            {
                // The same names IsAllowedResource checks, in schema child order.
                string[] allows = new string[Dom.DomLocalResourceList.Type.Children.Length];
                int i = 0;
                foreach (DomMetaElement element in Dom.DomLocalResourceList.Type.Children)
                {
                    allows[i] = element.Name;
                    i++;
                }
                return allows;
            }
        }

        public static string CatalogueEntryFilename
        {
            // Taken from the catalogue Manager, so DeleteObject and GetObjectFilelist use the same
            // name it does.
            get { return Manager.CatalogueEntryFilename; }
        }

        /// <summary>
        /// The log4net logger that the object tools write to.
        /// </summary>
        public const string LoggerName = "Home.Object";

        /// <summary>
        /// The validation log written beside an object's files.
        /// </summary>
        public static string ValidationsFilename
        {
            get { return "validations.log"; }
        }

        /// <summary>
        /// The files of an object's folder (none for no object), for source control.
        /// </summary>
        public static Uri[] GetObjectFilelist(IObjectDef o)
        {
            // A null object gives an empty array; otherwise the static instance is used, so a
            // manager must exist.
            if (o == null)
            {
                return new Uri[0];
            }
            Uri folder = m_instance.CreateObjectUri(o.Uuid);
            // The same seven files DeleteObject removes, each resolved inside the object's folder
            // uri whether or not it exists on disk.
            string[] names = { ObjectFilename, ResourcesFilename, LocalisationFilename, MetadataFilename, EditorFilename, OdcFilename, CatalogueEntryFilename };
            return Array.ConvertAll(names, name => new Uri(folder, name));
        }

        /// <summary>
        /// Sets the name and description of an object's header component.
        /// </summary>
        public void SetDefaultHeaderData(IObjectDef o, string name, string description)
        {
            // Overwrites the "Untitled" name CreateObject sets and adds a description to the same
            // header component.
            ObjectComponent header = o.GetComponent("header");
            header.SetValue("name", name);
            header.SetValue("description", description);
        }

        /// <summary>
        /// The uuid in a path relative to the build folder, or null when it names no object.
        /// </summary>
        public static Uuid GetUuidFromRelativeObjectUri(Uri uri)
        {
            // The relative uri is first made absolute under BuildFolder, then scanned for a uuid
            // by GetUuidFromObjectUri.
            return GetUuidFromObjectUri(new Uri(new Uri(BuildFolder), uri));
        }


        //--------------------------------------------------------------------
        /// <summary>
        /// Writes all loaded objects to disk
        /// </summary>
        public void WriteAll()
        {
            // Calls Write on every cached object, including ones never saved before; an exception
            // from one stops the rest.
            foreach (IObjectDef o in m_loadedObjects.Values)
            {
                o.Write();
            }
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// Retrieves a component definition without checking if it exists or not
        /// </summary>
        /// <param name="name">Name of component definition to retrieve</param>
        /// <returns>Component definition</returns>
        public ComponentDefinition GetComponentDefinition(string name)
        {
            // An unknown name throws KeyNotFoundException from the dictionary indexer.
            return m_componentDefinitions[name];
        }

        /// <summary>
        /// Clear all cached objects
        /// </summary>
        public void ClearCache()
        {
            // Later GetObject calls reload from disk and return new instances, so references
            // handed out earlier no longer match the cache.
            m_loadedObjects.Clear();
        }

        /// <summary>
        /// Clear a single cached object's representation from memory
        /// </summary>
        /// <param name="uuid"></param>
        public void ClearCache(Uuid uuid)
        {
            // Uses the same folder-path key as GetObject, so only that uuid's entry is dropped.
            m_loadedObjects.Remove(ToLoadedObjectKey(CreateObjectUri(uuid)));            
        }

        public static string[] SupportedLanguages
        {
            get { return ms_supportedLanguages; }
        }

        public static System.Drawing.Image ThumbnailNotFound
        {
            get { return Properties.Resources.thumb_not_found; }
        }

        public ISourceControlService SourceControlService
        {
            get { return m_sourceControlService; }
            set { m_sourceControlService = value; }
        }

        //--------------------------------------------------------------------
        internal void Initialise()
        {            
            // The cache is replaced on every call, dropping cached objects; schema, interface and
            // persister registration run only for the first instance of the process.
            m_loadedObjects = new Dictionary<string, IObjectDef>();
            // From this point Instance refers to this manager, before registration and component
            // loading run.
            m_instance = this;

            if (!ms_registered)
            {
                ms_registered = true;

                // Must exist before any localised message is requested, since the resource setters
                // throw with phrases from ApplicationLocalisation.Instance.
                m_localisation = new ApplicationLocalisation();

	            LoadSchema();

                DomInterfaceRegistry.RegisterInterface<Dom.DomObjectDef>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomResources>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomMetadataSet>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomLocalResourceList>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomExternalResourceList>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomLocalisedPhraseCollection>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomLocalisedPhrase>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomObjectBag>();
                DomInterfaceRegistry.RegisterInterface<Dom.DomCatalogueEntry>();

                // ObjEd Extension component Types registration -- dependant on being called before LoadComponents();
                DomInterfaceRegistry.RegisterInterface<Home.Object.Dom.Types.ComponentDataTypeString>();
                DomInterfaceRegistry.RegisterInterface<Home.Object.Dom.Types.ComponentDataTypeBool>();
                DomInterfaceRegistry.RegisterInterface<Home.Object.Dom.Types.ComponentDataTypeInt>();
                DomInterfaceRegistry.RegisterInterface<Home.Object.Dom.Types.ComponentDataTypeFloat>();
                DomInterfaceRegistry.RegisterInterface<Home.Object.Dom.Types.ComponentDataTypeVector>();
                DomInterfaceRegistry.RegisterInterface<Home.Object.Dom.Types.ComponentDataTypeList>();
                DomInterfaceRegistry.RegisterInterface<Home.Object.Dom.Types.ComponentDataTypeBag>();


                DomPersister.RegisterPersister(new DomXmlPersister(new XmlResourceResolver(), "xml"));
                
                
            }
            // Outside the once-only block, so every new manager rebuilds its component list from
            // the schemas already loaded in the registry.
            LoadComponents();
        }

        /// <summary>
        /// Initialises and loads the database, registers finder DOM interfaces
        /// </summary>
        private void InitialiseDatabase()
        {	
            // Tells the finder whether a Windows Forms message loop is running on the current
            // thread.
            Finder.Create(System.Windows.Forms.Application.MessageLoop);
        }

        internal Dictionary<string, ComponentDefinition> GetRegisteredComponentTypes()
        {
            // Returns the live dictionary rather than a copy, unlike AvailableComponents.
            return m_componentDefinitions;
        }

        //--------------------------------------------------------------------
        // private functions
        //--------------------------------------------------------------------
        private void LoadSchema()
        {
            // Each path joins SchemaFolder with a fixed name, so the folder given to Create must
            // contain ObjectEditor.xsd, ObjectCatalogue.xsd, ObjectCatalogueEntry.xsd and an ObjEd
            // subfolder.
            DomSchemaRegistry.Load(Path.Combine(m_schemaFolder, "ObjectEditor.xsd"));
            DomSchemaRegistry.Load(Path.Combine(m_schemaFolder, "ObjEd/object.xsd"));			
			DomSchemaRegistry.Load(Path.Combine(m_schemaFolder, "ObjEd/resources.xsd"));
			DomSchemaRegistry.Load(Path.Combine(m_schemaFolder, "ObjEd/localisation.xsd"));
			DomSchemaRegistry.Load(Path.Combine(m_schemaFolder, "ObjEd/metadata.xsd"));
            DomSchemaRegistry.Load(Path.Combine(m_schemaFolder, "ObjectCatalogue.xsd"));
            DomSchemaRegistry.Load(Path.Combine(m_schemaFolder, "ObjectCatalogueEntry.xsd"));
        }

        
        //--------------------------------------------------------------------
        private void LoadComponents()
        {
            // Both dictionaries are recreated, so definitions held by a previous manager are
            // dropped.
            m_componentDefinitions = new Dictionary<string,ComponentDefinition>();
            m_componentComplexTypes = new Dictionary<string, DomComplexType>();

            List<string> loadedXsds = new List<string>();
            
            // Every complex type in the schema registry is checked; only those with a home.objed
            // component annotation become components, keyed by that annotation.
            foreach (DomComplexType type in DomSchemaRegistry.GetComplexTypes())
            {
                string componentAnnotation    = type.FindAnnotation("home.objed", "component");
                string displayNameAnnotation  = type.FindAnnotation("home.objed", "name");
                string descriptionAnnotation  = type.FindAnnotation("home.objed", "description");

                // Two types with the same component annotation make Add throw ArgumentException;
                // display name and description are null when their annotations are absent.
                if (componentAnnotation != null)
                {
                    m_componentDefinitions.Add(componentAnnotation, new ComponentDefinition(type,
                                                                                            displayNameAnnotation,
                                                                                            descriptionAnnotation) { Component = componentAnnotation });
                }
            }
        }

        /// <summary>
        /// Returns true if the object has been loaded into the editor
        /// 
        /// WARNING: Does not check the physical existence of the object, if this is necessary use DoesObjectExist furst.
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        private bool IsObjectLoaded(Uuid uuid)
        {
            Uri uri = CreateObjectUri(uuid);
            // The key must be built exactly as GetObject and CreateObject build it, or lookups
            // miss.
            return m_loadedObjects.ContainsKey(ToLoadedObjectKey(uri));
        }

        /// <summary>
        /// Converts a URI to the key format of the loaded objects cache
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private string ToLoadedObjectKey(Uri uri)
        {
            // GetDirectoryName drops the trailing separator that CreateObjectUri adds, so the key
            // is the folder path itself, ending in the uuid.
            return Path.GetDirectoryName(uri.LocalPath);
        }
    }


    //--------------------------------------------------------------------
    public class ComponentDefinition
    {
        private DomComplexType m_complexType;

        private string m_displayName;
        private string m_description;

        //--------------------------------------------------------------------
        public ComponentDefinition(DomComplexType type, string displayName, string description)
        {
            // Component is not set here; LoadComponents assigns it through an object initialiser.
            m_complexType = type;
            m_displayName = displayName;
            m_description = description;
        }

        //--------------------------------------------------------------------
        public DomComplexType ComplexType
        {
            get { return m_complexType; }
        }

        /// <summary>The component's name (its home.objed component annotation).</summary>
        public string Component { get; internal set; }

        public string DisplayName
        {
            get { return m_displayName;  }
        }

        public string Description
        {
            get { return m_description; }
        }
    }

    //--------------------------------------------------------------------
    public class ObjEdMultipleComponentException : SystemException
    {
        //--------------------------------------------------------------------
        public ObjEdMultipleComponentException(string type)
            :
            base(string.Format("Error: multiple instances of component type {0} in object", type))
        {
        }
    }

    //--------------------------------------------------------------------
    public class ObjEdRemoveRequireComponentException : SystemException
    {
        //--------------------------------------------------------------------
        public ObjEdRemoveRequireComponentException(string msg)
            :
            base(msg)
        {
        }
    }

    //--------------------------------------------------------------------
    public class ObjEdMultipleResourceException : SystemException
    {
        //--------------------------------------------------------------------
        public ObjEdMultipleResourceException(string name)
            :
            base(string.Format("Error: resource named {0} already exists", name))
        {
        }
    }

    //--------------------------------------------------------------------
    public class ObjEdObjectAlreadyExistsException : SystemException
    {
        //--------------------------------------------------------------------
        public ObjEdObjectAlreadyExistsException(string id)
            :
            base(string.Format("Error: Object {0} already exists", id))
        {
        }
    }


    //--------------------------------------------------------------------
    public class ObjEdUnknownResourceType : SystemException
    {
        public ObjEdUnknownResourceType(string type)
            :
            base(string.Format("Error: Unknown resource type: {0}", type))
        {
        }
    }

    //--------------------------------------------------------------------
    public class ObjEdMissingHeaderException : SystemException
    {
       public ObjEdMissingHeaderException(string message) : base(message)
       {
       }
    }

    //--------------------------------------------------------------------
    public class ApplicationLocalisation
    {
        public enum LanguageType
        {
            kEng = 0,
            kFre = 1,
            kGer = 2,
            kIta = 3,
            kSpa = 4,
            kJap = 5,
            kKor = 6
        }
        
        public ApplicationLocalisation()
        {
            // Each new instance replaces the static Instance; ObjectManager creates one in its
            // first Initialise.
            m_instance = this;

            m_document = new XmlDocument();
            // Phrases come from the Localisation resource, parsed once here and searched on every
            // GetPhrase.
            m_document.LoadXml(Properties.Resources.Localisation);           

            // Language starts as the current thread's culture name, e.g. "fr-FR", replacing the
            // "en-US" field default.
            m_language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
        }

        public string GetPhrase(string reference)
        {
            // Every PHRASE element is scanned on each call; each must have a LANG child with ID
            // "REF" holding text, or the lookup throws.
            XmlNodeList nl = m_document.DocumentElement.GetElementsByTagName("PHRASE");
            foreach (XmlNode n in nl)
            {
                
                XmlNode refChild = n.SelectSingleNode("./LANG[@ID = \"REF\"]");                
                if (refChild.FirstChild.Value == reference)
                {
                    // A matching phrase uses the LANG for Language, else en-US; an empty LANG
                    // element gives "".
                    XmlNode refPhrase = n.SelectSingleNode("./LANG[@ID = \"" + Language + "\"]");
                    if (refPhrase == null)
                    {
                        string fallback = "en-US";
                        refPhrase = n.SelectSingleNode("./LANG[@ID = \"" + fallback + "\"]");
                    }
                    // If neither language exists, the scan moves on to later PHRASE elements with
                    // the same reference.
                    if (refPhrase != null)
                    {
                        return (refPhrase.FirstChild == null) ? "" : refPhrase.FirstChild.Value;
                    }
                }
            }
            // Unknown phrases return the UnlocalisedContent text plus the reference.
            if (reference == "UnlocalisedContent")
            {
                // Ends the recursion below: without an UnlocalisedContent phrase the prefix is ""
                // and an unknown reference comes back as itself.
                return "";
            }
            return GetPhrase("UnlocalisedContent") + reference;
        }

        public static ApplicationLocalisation Instance
        {
            get { return m_instance; }
        }

        public string Language
        {
            get { return m_language; }
            set { m_language = value; }
        }

        //--------------------------------------------------------------------
        private static ApplicationLocalisation m_instance;

        private XmlDocument m_document;

        private string m_language = "en-US";
    }
}
