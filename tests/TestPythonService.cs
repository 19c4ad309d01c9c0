using System.Text;
using Sce.Atf.Applications;

namespace TestHosts
{
    /// <summary>The Python service of the script API tests: keeps what the scripts print.</summary>
    public class TestPythonService : BasicPythonService
    {
        public readonly StringBuilder Output = new StringBuilder();
        public override void Print(string message) { Output.Append(message); }
        public override void PrintError(string message) { Output.Append(message); }
        public override void PrintMessage(string message) { Output.Append(message); }
        public override void Clear() { }
        public override void Focus() { }
        public override void ProcessHelpCommand(string command) { }
    }
}
