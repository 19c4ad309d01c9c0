/*
 * Exposes the Object Editor's file events and a few editor actions as static members that scripts
 * can use. The static constructor runs the first time any member of the class is touched. It
 * subscribes once to five events on the ObjectEditorFileCommands plugin. Each private handler
 * receives the object definition through the sender and ignores any sender that is not an
 * IObjectDef. When a script has subscribed, the handler wraps the definition in a fresh HomeObject
 * and invokes the matching public event. Those events use custom accessors that store handlers in
 * private delegate fields. GetOpenObjects turns the document editor's SelectedObjects into
 * HomeObject wrappers.
 */
using System;
using System.Collections.Generic;
using HdkApi.Data.Object;
using Home.ObjectEditor;
using Home.ObjectEditor.Commands;
using Home.Object;
using Home.Scripting.Attributes;
using Uuid = HdkApi.Data.Object.Uuid;

namespace HdkApi.ObjectEditor
{
    /// <summary>
    /// Provides access to core functionality of the Object Editor, such as events for when objects are opened.
    /// </summary>
    [HdkExample("Examples/object_editor_example.py")]
    [HdkSeeAlso(typeof(HomeObject))]
    [HdkAccess(HdkAccessType.Full)]
    [HdkVersion("1.65")]
    [HdkAuthor("hdk.author@tools.example")]
    [HdkClassDoc("ObjectEditor", @"Provides access to core functionality of the Object Editor, such as events for when objects are opened.")]
    [HDKLibrary("ObjectEditor")]
    public static class ObjectEditor
    {
        /// <summary>
        /// Shared signature for all five public events, so a single script callback taking one
        /// HomeObject can be attached to any of them.
        /// </summary>
        [HdkDelegateDoc("ObjectAction",
            "Delegate called when an object is saved, packaged or opened")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.Full)]
        public delegate void ObjectAction(
            [HdkParameterDoc("homeObject", "The object which the action is being performed on")]
            HomeObject homeObject);
        
        /// <summary>
        /// Backing delegates for the public events declared below. Each field stays null until a
        /// script subscribes through the matching add accessor, and it returns to null once every
        /// handler has been removed.
        /// </summary>
        private static ObjectAction m_onSaving;
        private static ObjectAction m_onSaved;
        private static ObjectAction m_onOpened;
        private static ObjectAction m_onPackaging;
        private static ObjectAction m_onPackaged;

        /// <summary>
        /// Runs once per process, before the first use of any static member. Scripts therefore
        /// start receiving plugin events only from the point they first touch this class. If the
        /// plugin lookup returns null, the subscriptions throw and the type fails to initialise.
        /// </summary>
        static ObjectEditor()
        {
            var objectEditorFileCommands = ObjectEditorApplication.Editor.Plugins.GetPlugin<ObjectEditorFileCommands>();

            objectEditorFileCommands.OnObjectOpened += commandEvents_ObjectOpened;
            objectEditorFileCommands.OnObjectSaving += commandEvents_ObjectSaving;
            objectEditorFileCommands.OnObjectSaved += commandEvents_ObjectSaved;
            objectEditorFileCommands.OnObjectPackaging += commandEvents_ObjectPackaging;
            objectEditorFileCommands.OnObjectPackaged += commandEvents_ObjectPackaged;
        }

        /// <summary>
        /// Every forwarding handler follows the same pattern. It casts the sender to IObjectDef and
        /// returns quietly on null or on another type. It then builds a new HomeObject for that
        /// definition on every call, so subscribers never share a wrapper between events.
        /// </summary>
        private static void commandEvents_ObjectOpened(object sender, EventArgs e)
        {
            IObjectDef objDef = sender as IObjectDef;
            if (objDef == null)
            {
                return;
            }

            // Invoking a null delegate would throw, and this check also avoids creating a wrapper
            // when no script is listening.
            if (m_onOpened != null)
            {
                HomeObject object_ = new HomeObject(objDef);
                m_onOpened(object_);
            }
        }

        /// <summary>
        /// Forwards the plugin's OnObjectSaving to OnSaving subscribers, using the same cast and
        /// null rules as the opened handler.
        /// </summary>
        private static void commandEvents_ObjectSaving(object sender, EventArgs e)
        {
            IObjectDef objDef = sender as IObjectDef;
            if (objDef == null)
            {
                return;
            }

            if (m_onSaving != null)
            {
                HomeObject object_ = new HomeObject(objDef);
                m_onSaving(object_);
            }
        }

        /// <summary>
        /// Forwards the plugin's OnObjectSaved to OnSaved subscribers.
        /// </summary>
        private static void commandEvents_ObjectSaved(object sender, EventArgs e)
        {
            IObjectDef objDef = sender as IObjectDef;
            if (objDef == null)
            {
                return;
            }

            if (m_onSaved != null)
            {
                HomeObject object_ = new HomeObject(objDef);
                m_onSaved(object_);
            }
        }

        /// <summary>
        /// Forwards the plugin's OnObjectPackaging to OnPackaging subscribers.
        /// </summary>
        private static void commandEvents_ObjectPackaging(object sender, EventArgs e)
        {
            IObjectDef objDef = sender as IObjectDef;
            if (objDef == null)
            {
                return;
            }

            if (m_onPackaging != null)
            {
                HomeObject object_ = new HomeObject(objDef);
                m_onPackaging(object_);
            }
        }

        /// <summary>
        /// Forwards the plugin's OnObjectPackaged to OnPackaged subscribers.
        /// </summary>
        private static void commandEvents_ObjectPackaged(object sender, EventArgs e)
        {
            IObjectDef objDef = sender as IObjectDef;
            if (objDef == null)
            {
                return;
            }

            if (m_onPackaged != null)
            {
                HomeObject object_ = new HomeObject(objDef);
                m_onPackaged(object_);
            }
        }

        /// <summary>
        /// Opens an object through the file-commands plugin using the Uuid's InternalUuid value,
        /// then calls BindOpenObjects on the editor once the open call has returned.
        /// </summary>
        [HdkAccess(HdkAccessType.Interal)]
        public static void OpenObjectByUuid(Uuid uuid)
        {
            var objectEditorFileCommands = ObjectEditorApplication.Editor.Plugins.GetPlugin<ObjectEditorFileCommands>();
            objectEditorFileCommands.OnObjectOpening += (sender, e) => { };
            objectEditorFileCommands.OpenObject(uuid.InternalUuid);
            ObjectEditorApplication.Editor.BindOpenObjects();   
        }

        [HdkAccess(HdkAccessType.Interal)]
        public static void CloseEditor()
        {
            // Closes the host application's main form directly rather than going through the file
            // commands.
            ObjectEditorApplication.Host.MainForm.Close();
        }

        [HdkEventDoc("OnSaving", "Event called when an object is about to be saved in the Object Editor")]
        [HdkAccess(HdkAccessType.Full)]   
        [HdkVersion("1.65")]
        public static event ObjectAction OnSaving
        {
            // The accessors only combine or remove delegates in the backing field. The order of
            // subscription decides the order of invocation, and a handler added twice runs twice.
            add { m_onSaving += value; }
            remove { m_onSaving -= value; }
        }

        [HdkEventDoc("OnSaved", "Event called when an object has been saved in the Object Editor")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.65")]
        public static event ObjectAction OnSaved
        {
            add { m_onSaved += value; }
            remove { m_onSaved -= value; }
        }

        [HdkEventDoc("OnOpened", "Event called when an object has been opened in the Object Editor")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.65")]
        public static event ObjectAction OnOpened
        {
            add { m_onOpened += value; }
            remove { m_onOpened -= value; }
        }

        [HdkEventDoc("OnPackaging", "Event called when an object is about to be packaged in the Object Editor")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.65")]
        public static event ObjectAction OnPackaging
        {
            add { m_onPackaging += value; }
            remove { m_onPackaging -= value; }
        }

        [HdkEventDoc("OnPackaged", "Event called when an object has been packaged in the Object Editor")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkVersion("1.65")]
        public static event ObjectAction OnPackaged
        {
            add { m_onPackaged += value; }
            remove { m_onPackaged -= value; }
        }

        [HdkMethodDoc("GetOpenObjects", "Gets the currently open objects in the Object Editor")]
        [HdkVersion("1.65")]
        [HdkAccess(HdkAccessType.Full)]
        [HdkAuthor("hdk.author@tools.example")]
        [return: HdkReturnValueDoc("IEnumerable<HomeObject>", "The currently open objects")]
        public static IEnumerable<HomeObject> GetOpenObjects()
        {
            // Builds a new list on each call, so callers get a snapshot. Later changes to the
            // editor's selection are not reflected in a list already returned. With nothing
            // selected the result is empty, not null.
            List<HomeObject> list = new List<HomeObject>();

            var objectDocumentEditor = ObjectEditorApplication.Editor.Plugins.GetPlugin<ObjectDocumentEditor>();
            foreach (IObjectDef objectDef in objectDocumentEditor.SelectedObjects)
            {
                HomeObject homeObject = new HomeObject(objectDef);
                list.Add(homeObject);
            }
            return list;
        }
    }
}
