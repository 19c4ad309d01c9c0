/*
 * Keeps a most-recent-first list of camera snapshots per document, keyed by document path, and
 * persists it through the settings service as one XML string. SaveCameras copies the given cameras
 * into the document's entry, and LoadCameras returns the stored array or an empty list. Both move
 * a found entry to the head of the linked list. The CameraHistorySettings getter writes the first
 * MaximumCameraHistories entries, and its setter rebuilds the list from that XML. Init registers
 * the settings and looks up the file commands plugin used by SaveCameras.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.Graphics;

using Pridaren.Editors.Plugins;
using Pridaren.Editors.Models;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// This plugin remembers camera settings for each Model document.
    /// </summary>
    public class CameraHistoryService : PluginBase
    {
        /// <summary>
        /// Implements the PluginBase.Init() method.  Required for self-discovered plugins.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            // If this leaves the field null, SaveCameras skips the untitled check and records
            // every document.
            m_fileCommandsPlugin = plugins.TryGetPlugin<StandardFileCommands>();
            RegisterSettings(plugins);

            return base.Init(plugins);
        }

        /// <summary>
        /// Saves the ModelControl's current camera position for the specific document.</summary>
        /// <param name="document">Document whose current camera position is to be saved</param>
        /// <param name="cameras">List of cameras</param>
        public void SaveCameras(IDocument document, IList<Camera> cameras)
        {
            // Untitled documents are skipped, so entries exist only for documents that have a path
            // name.
            if (m_fileCommandsPlugin != null && m_fileCommandsPlugin.IsUntitled(document))
                return;
            // With create true an entry always comes back, already placed at the head of the list
            // as the most recent.
            DocumentCameraState docCameraState = FindOrCreateCameraState(document.PathName, true);
            docCameraState.Cameras = new Camera[cameras.Count];
            for (int i = 0; i < cameras.Count; i++)
            {
                // Each saved camera is a new Camera initialized from the caller's, so the stored
                // array never holds the caller's instances.
                docCameraState.Cameras[i] = new Camera();
                docCameraState.Cameras[i].Init(cameras[i]);
            }
        }

        /// <summary>
        /// Retreives a previously saved camera position based on the specified document.</summary>
        /// <param name="document">Document whose saved camera position is to be loaded</param>
        /// <returns>Cameras associated with the specified document.  Returns an empty list if not found.</returns>
        public IList<Camera> LoadCameras(IDocument document)
        {
            // With create false an unknown path yields null instead of a new entry, but a found
            // entry is still moved to the head.
            DocumentCameraState docCameraState = FindOrCreateCameraState(document.PathName, false);
            if (docCameraState == null)
            {
                return new List<Camera>();
            }
            // The stored array itself is returned, so changing its Camera objects changes the
            // saved state.
            return docCameraState.Cameras;
        }

        /// <summary>
        /// Not intended to be publicly visible, so we declare it as private
        /// </summary>
        private void RegisterSettings(PluginDictionary plugins)
        {
            ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
            // The GUID identifies this settings group, and the single descriptor names this
            // object's CameraHistorySettings property, which the service reads and writes as a
            // string.
            settingsService.RegisterSettings(
                new Guid("{01552126-91A2-4462-86E8-34535004E203}"),
                new PropertyDescriptorCollection(new PropertyDescriptor[]{
                    new BoundPropertyDescriptor(   
                        this, 
                        "CameraHistorySettings", 
                        "CameraHistorySettings", 
                        null, 
                        null),
                })
            );
        }

        /// <summary>
        /// Gets or sets serialized CameraHistorySettings as an XML string</summary>
        public string CameraHistorySettings
        {
            get
            {
                // Saves the state of the ModelControl
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", System.Text.Encoding.UTF8.WebName, "yes"));
                XmlElement savedCameraStates = xmlDoc.CreateElement("CameraHistorySettings");
                xmlDoc.AppendChild(savedCameraStates);

                int count = 0;
                foreach (DocumentCameraState docCameraState in m_savedCameraStates)
                {
                    // The comparison uses the value before the increment. With the limit at 20,
                    // entries 0 to 19 are written and the 21st stops the loop. Because the list is
                    // most-recent first, the oldest entries are the ones dropped.
                    if (count++ >= this.MaximumCameraHistories)
                        break;

                    XmlElement docElem = xmlDoc.CreateElement("DocumentCameraState");
                    savedCameraStates.AppendChild(docElem);
                    docCameraState.Save(docElem, xmlDoc);
                }

                return xmlDoc.InnerXml;
            }
            set
            {
                // Restores the control state from the last time the user exited.
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver, LoadXml does not fetch external resources named in the text.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(value);
                XmlElement rootElement = xmlDoc.DocumentElement;
                // If the root is missing or named differently, the current list is left untouched.
                if (rootElement == null || rootElement.Name != "CameraHistorySettings")
                    return;
                
                m_savedCameraStates.Clear();
                int count = 0;
                foreach (XmlElement docElem in rootElement.GetElementsByTagName("DocumentCameraState"))
                {
                    // The same limit applies when reading. Entries are appended in file order,
                    // which keeps the saved most-recent-first order.
                    if (count++ >= this.MaximumCameraHistories)
                        break;
                    DocumentCameraState docCameraState = new DocumentCameraState();
                    docCameraState.Load(docElem, xmlDoc);
                    m_savedCameraStates.AddLast(docCameraState);
                }
            }
        }

        private DocumentCameraState FindOrCreateCameraState(string documentPath, bool create)
        {
            // This is a linear search by exact, case-sensitive path comparison. A hit is unlinked
            // and relinked at the head, so every lookup also counts as a use.
            for (LinkedListNode<DocumentCameraState> node = m_savedCameraStates.First; node != null; node = node.Next)
            {
                if (node.Value.PathName == documentPath)
                {
                    m_savedCameraStates.Remove(node);
                    m_savedCameraStates.AddFirst(node);
                    return node.Value;
                }
            }

            if (create)
            {
                DocumentCameraState newState = new DocumentCameraState();
                newState.PathName = documentPath;
                m_savedCameraStates.AddFirst(newState);
                return newState;
            }

            return null;
        }

        /// <summary>
        /// One list entry, holding a document path and that document's cameras.
        /// </summary>
        private class DocumentCameraState
        {
            public string PathName;
            public Camera[] Cameras;


            #region Serialization
            public void Save(XmlElement rootElement, XmlDocument xmlDoc)
            {
                rootElement.SetAttribute("path", this.PathName);
                foreach (Camera camera in this.Cameras)
                {
                    XmlElement cameraElem = xmlDoc.CreateElement("camera");
                    rootElement.AppendChild(cameraElem);
                    camera.GetState(cameraElem, xmlDoc);
                }
            }

            public void Load(XmlElement rootElement, XmlDocument xmlDoc)
            {
                string path = rootElement.GetAttribute("path");
                if (path == null)
                    return;
                this.PathName = path;
                List<Camera> cameraStates = new List<Camera>();
                // GetElementsByTagName matches descendants at any depth, not only direct children.
                foreach (XmlElement cameraElem in rootElement.GetElementsByTagName("camera"))
                {
                    Camera tempCamera = new Camera();
                    tempCamera.SetState(cameraElem, xmlDoc);
                    cameraStates.Add(tempCamera);
                }
                this.Cameras = cameraStates.ToArray();
            }
            #endregion
        }

        private StandardFileCommands m_fileCommandsPlugin = null;
        /// <summary>
        /// The limit applies only when serializing and deserializing. The in-memory list is never
        /// trimmed, so it grows with each new document path.
        /// </summary>
        public int MaximumCameraHistories = 20; // only save a handful, not the entire project
        private LinkedList<DocumentCameraState> m_savedCameraStates = new LinkedList<DocumentCameraState>();
    }
}
