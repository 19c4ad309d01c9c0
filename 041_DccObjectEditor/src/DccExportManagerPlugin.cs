using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using Home.Dcc.Object;
using Home.Dcc.Object.Handlers;
using Home.Object;
using Home.Object.Controls;
using Home.Object.Controls.ObjectListEditor;


namespace DccObjectEditor
{
    public class DccExportManagerPlugin : IExportManagerPlugin
    {
        private IObjectHandler m_objectHandler;
        private SceneInfo m_sceneInfo;

        public IObjectHandler ObjectHandler
        {
            get
            {
                return m_objectHandler;
            }
            set
            {
                m_objectHandler = value;
            }
        }

        private List<String> loadedObjectNames = new List<string>();

        /// <summary>
        /// Constructor sets up member variables
        /// </summary>
        /// <param name="sceneInfo">holds relevent scene information for the editor</param>
        /// <param name="objectType">what type of object is being edited</param>
        public DccExportManagerPlugin(SceneInfo sceneInfo,string objectType)
        {
            m_sceneInfo = sceneInfo;
            // The handler is resolved once from the type's profile id; all adds and loads use it
            // unless ObjectHandler is reassigned.
            m_objectHandler = HandlerFactory.GetHandlerFromObjectType(ObjectTypeCore.GetFromProfileId(objectType));
        }

        //This is called when the plugin is attached to a export manager
        //
        //Hook into the ObjectAdd and ObjectLoaded events with the appropriate methods
        void IExportManagerPlugin.Bind(EditManager exportManager)
        {
            // Each call adds another subscription, so binding a manager twice runs each handler
            // twice per event.
            exportManager.ObjectAdding += new EditManager.ObjectAddingEventHandler(exportManager_ObjectAdding);
            exportManager.ObjectLoaded += new EditManager.ObjectLoadedEventHandler(exportManager_ObjectLoaded);
        }

        //This is called when someone adds a new object to the edit manager
        //
        // Create a dcc object using the handlers from this plugin
        // Then set its name to an empty string
        private void exportManager_ObjectAdding(object sender, Uuid uuid)
        {
            // Create comes first so the lookup below finds the new object.
            m_objectHandler.Create(uuid, m_sceneInfo);
            IObjectDef objDef = ObjectManager.Instance.GetObject(uuid);
            String undefinedName = String.Empty;
            SafeObjectAccess.SafeSetLocalisedNameString(objDef, undefinedName);
            // Each added object appends an empty entry, so the list can repeat empty strings.
            loadedObjectNames.Add(undefinedName);
        }

        /// <summary>
        /// Stops at the first match; an empty list gives false, and an empty suffix matches any
        /// entry.
        /// </summary>
        private bool StringWithSuffixExists(List<String> strings, String suffix)
        {
            foreach (String checkString in strings)
            {
                if (checkString.EndsWith(suffix))
                {
                    return true;
                }
            }
            return false;
        }

        //This is called when the edit manager loads a object from a file
        //This function checks to see if the object should be updated by the ruleset
        //If it needs updating it is marked as updatable in the edit manager
        //If it needs to report a problem to the user it is marked with a problem
        private void exportManager_ObjectLoaded(object sender, Uuid uuid)
        {
            String updateMessage = "";
            if (m_objectHandler.AutoUpdate(uuid, m_sceneInfo, ref updateMessage))
            {
                (sender as EditManager).SetExportType(uuid, EditType.Edit);
                (sender as EditManager).SetExtraInfo(uuid, ExtraInfoType.ManualFix, updateMessage);
            }
            //Report back as a normal problem
            String manualEditMessage = "";
            // Runs whether or not the auto update matched, so one object can be both updatable and
            // flagged with a problem.
            if (m_objectHandler.NeedsManualUpdate(uuid, m_sceneInfo, ref manualEditMessage))
            {
                (sender as EditManager).SetExtraInfo(uuid, ExtraInfoType.Problem, manualEditMessage);
            }
            IObjectDef objDef = ObjectManager.Instance.GetObject(uuid);
            // Falls back to an empty string, the same name new objects get.
            String name = SafeObjectAccess.SafeGetLocalisedNameString(objDef, "");
            loadedObjectNames.Add(name);

        }
    };
};
