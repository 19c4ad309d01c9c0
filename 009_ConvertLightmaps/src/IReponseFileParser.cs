using System.Collections.Generic;

namespace ConvertLightmaps
{
    /// <summary>
    /// Reads a lightmapper response file into the list of mesh conversions it asks for.
    /// </summary>
    public interface IReponseFileParser
    {
        List<ConvertMeshTask> GetTasks(string responseFile);
    }
}
