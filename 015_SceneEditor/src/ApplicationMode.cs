namespace SceneEditor
{
    /// <summary>
    /// How LevelEditorApplication.Run starts: with a new scene, with a scene file open, or only
    /// loading a scene file (testing) without showing the editor.
    /// </summary>
    public enum ApplicationMode
    {
        NewScene,
        OpenSceneFile,
        Testing
    }
}
