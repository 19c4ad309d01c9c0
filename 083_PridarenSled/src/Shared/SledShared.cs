using Pridaren.Dom;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// Process-wide state of the IDE and its plug-ins: where SLED lives, the resource name
    /// prefixes, the project schema and repository, and the open project's name and folders.
    /// </summary>
    public static class SledShared
    {
        public static string DirectoryPath;
        public static string SchemaPath;
        public static string IconPath;
        public static string SledXmlNamespace;
        public static DomSchema Schema;
        public static DomRepository ProjectRepository;
        public static string ProjectName;
        public static string ProjectDirectory;
        public static string AssetDirectory;
    }
}
