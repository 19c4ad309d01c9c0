/*
 * Default placement mode. On activation the palette receives the complex types that the schema
 * registry returns for the game object type, and on deactivation the same lookup is repeated to
 * unregister them.
 */
using System;
using SceneInterfaces;
using GameObject = Pridaren.Games.Editors.Internal.GameObject;   // the game object type the game editor registers
using Pridaren.Dom.Editors;
using Pridaren.Dom;

namespace SceneEditor.Modes
{
    class DesignMode : SceneEditorMode
    {
        public DesignMode(String name) : base(name)
        {
        }

        public override void OnActivate()
        {
            DomPalette palette = LevelEditorApplication.Plugins.GetPlugin<DomPalette>();
            DomComplexType[] types = DomSchemaRegistry.GetComplexTypes(GameObject.Type);
            palette.RegisterTypes(types);
        }

        public override void OnDeactivate()
        {
            DomPalette palette = LevelEditorApplication.Plugins.GetPlugin<DomPalette>();
            // The types are looked up again rather than stored, so this unregisters whatever the
            // registry returns at this point.
            DomComplexType[] types = DomSchemaRegistry.GetComplexTypes(GameObject.Type);
            palette.UnregisterTypes(types);
        }
    }
}
