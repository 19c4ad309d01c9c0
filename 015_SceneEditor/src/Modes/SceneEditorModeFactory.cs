/*
 * Maps a mode name to a mode object. Only "Audio Mode" yields an AudioMode; every other name,
 * unknown ones included, yields a DesignMode.
 */
using System;

namespace SceneEditor.Modes
{
    public class SceneEditorModeFactory
    {
        public static SceneEditorMode CreateMode(String name)
        {
            switch (name)
            {
                case "Audio Mode":
                    return new AudioMode(name);

                default:
                    return new DesignMode(name);
            }
        }
    }
}
