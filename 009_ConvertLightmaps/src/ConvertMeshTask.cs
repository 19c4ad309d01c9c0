namespace ConvertLightmaps
{
    /// <summary>
    /// How a mesh was rendered by the lightmapper.
    /// </summary>
    enum RenderMethod
    {
        Regular,
        LOM,
        RNM,
    }

    /// <summary>
    /// The lightmap a task converts: the "unique" RGB map, the occlusion map or one of the three
    /// radiosity normal maps.
    /// </summary>
    public enum LightmapType
    {
        Regular,
        LOM,
        RNM0,
        RNM1,
        RNM2,
    }

    /// <summary>
    /// One lightmap of one mesh to convert.
    /// </summary>
    public class ConvertMeshTask
    {
        public ConvertMeshTask(LightmapType type, string meshName)
        {
            Type = type;
            MeshName = meshName;
        }

        public LightmapType Type { get; }
        public string MeshName { get; }
    }
}
