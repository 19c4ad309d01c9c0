namespace SceneEditor
{
    /// <summary>
    /// The target namespaces of the scene editor's schemas, by version.
    /// </summary>
    public static class SceneEditorNamespace
    {
        public const string Version_1_3_0 = LevelEditorApplication.m_schemaNamespace;
    }
}
