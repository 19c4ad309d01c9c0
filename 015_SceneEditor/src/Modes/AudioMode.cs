/*
 * Defines the audio editing mode. While it is active, the palette offers only sound object types,
 * and the scene lister limits selection to those types plus the video screen type. The constructor
 * resolves every type once from the scene editor schema namespace. OnActivate registers the types
 * with the palette and the lister, and OnDeactivate undoes both. Around each change to the
 * lister's selectable list, the expansion of the top-level tree nodes is recorded and then
 * reapplied by position, and m_expandedNodes holds that state between the two steps.
 */
using System;
using System.Collections.Generic;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;
using Pridaren.Dom;
using SceneEditor.Controls;

namespace SceneEditor.Modes
{
    class AudioMode : SceneEditorMode
    {
        /// <summary>
        /// Holds the expanded flag of each top-level lister node, in tree order. It is rebuilt on
        /// every activate and deactivate, so it only holds the state from the latest call.
        /// </summary>
        private List<bool> m_expandedNodes = new List<bool>();

        public AudioMode(String name) : base(name)
        {
            // InitSchemas runs before the plugins are added, so the schema registry already holds
            // these types when the mode plugin creates its modes. The zone type is looked up under
            // the name soundZone2Type.
            DomComplexType pointSoundType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("pointSoundType", LevelEditorApplication.SchemaNamespace));
            DomComplexType soundBankType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("soundBankType", LevelEditorApplication.SchemaNamespace));
            DomComplexType ambientSoundType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("ambientSoundType", LevelEditorApplication.SchemaNamespace));
            DomComplexType videoScreenType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("videoScreenType", LevelEditorApplication.SchemaNamespace));
            DomComplexType spherePointSoundType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("spherePointSoundType", LevelEditorApplication.SchemaNamespace));
            DomComplexType cubePointSoundType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("cubePointSoundType", LevelEditorApplication.SchemaNamespace));
            DomComplexType conePointSoundType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("conePointSoundType", LevelEditorApplication.SchemaNamespace));
            DomComplexType cylinderPointSoundType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("cylinderPointSoundType", LevelEditorApplication.SchemaNamespace));
            DomComplexType soundZoneType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("soundZone2Type", LevelEditorApplication.SchemaNamespace));
            DomComplexType soundPortalType = DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("soundPortalType", LevelEditorApplication.SchemaNamespace));

            m_categories = new string[1];
            m_categories[0] = "Sound";
            m_limitPalette = true;
            // The palette gets nine sound types. videoScreenType is left out here but appears in
            // the selectable list below, so video screens can be selected in this mode without
            // being offered on the palette.
            m_paletteTypes = new DomComplexType[] 
            {
                pointSoundType,
                soundBankType,
                ambientSoundType,
                spherePointSoundType,
                cubePointSoundType,
                conePointSoundType,
                cylinderPointSoundType,
                soundZoneType,
                soundPortalType,
            };

            m_limitSelection = true;
            m_selectableTypes = new DomComplexType[] 
            {
                pointSoundType,
                soundBankType,
                ambientSoundType,
                videoScreenType,
                spherePointSoundType,
                cubePointSoundType,
                conePointSoundType,
                cylinderPointSoundType,
                soundZoneType,
                soundPortalType,
            };
        }

        public override void OnActivate()
        {
            DomPalette palette = LevelEditorApplication.Plugins.GetPlugin<DomPalette>();
            palette.RegisterTypes(m_paletteTypes);

            SceneLister sceneLister = LevelEditorApplication.Plugins.GetPlugin<SceneLister>();
            // Expansion is recorded before SetSelectableList and reapplied after it, so the
            // top-level nodes keep the expanded state they had before the call.
            BuildExpandedNodesList(sceneLister.TreeControl);
            sceneLister.SetSelectableList(m_selectableTypes);
            ExpandNodes(sceneLister.TreeControl);
        }

        public override void OnDeactivate()
        {
            DomPalette palette = LevelEditorApplication.Plugins.GetPlugin<DomPalette>();
            palette.UnregisterTypes(m_paletteTypes);

            SceneLister sceneLister = LevelEditorApplication.Plugins.GetPlugin<SceneLister>();
            BuildExpandedNodesList(sceneLister.TreeControl);
            // When leaving the mode, null is passed in place of a type list, and expansion is
            // restored the same way as in OnActivate.
            sceneLister.SetSelectableList(null);
            ExpandNodes(sceneLister.TreeControl);
        }

        private void BuildExpandedNodesList(Sce.Atf.Controls.TreeControl tree)
        {
            m_expandedNodes.Clear();
            foreach (Sce.Atf.Controls.TreeControl.Node node in tree.Root.Children)
            {
                m_expandedNodes.Add(node.Expanded);
            }
        }

        private void ExpandNodes(Sce.Atf.Controls.TreeControl tree)
        {
            int nodeID = 0;
            foreach (Sce.Atf.Controls.TreeControl.Node node in tree.Root.Children)
            {
                // Nodes are matched by position. If the tree now has more top-level nodes than
                // were recorded, the extra ones keep their current state; for example, 3 recorded
                // flags and 4 nodes leave the fourth node untouched.
                if (nodeID >= m_expandedNodes.Count)
                {
                    break;
                }
                node.Expanded = m_expandedNodes[nodeID];
                nodeID++;
            }
        }
    }
}
