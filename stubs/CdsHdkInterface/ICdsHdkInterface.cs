// Stands in for the validation server's interface (CdsHdkInterface, outside code that no registry serves): what a
// package validator that the server loads offers it. The server sets the uploaded package, its scene type and the
// validator's folder, and asks for the results.
using Home.Plugin;

namespace CdsHdkInterface
{
    public interface ICdsHdkInterface
    {
        string ZipFile { get; set; }
        string SceneType { get; set; }
        string DevFolder { get; set; }
        PluginResultsSet RunValidations();
    }
}
