/*
 * Declares building a whole project file and packaging one object or scene node.
 */
using System.Windows.Forms;

using Home.Project;

namespace Home.Build
{
    public interface IBuilder
    {
        void Build(string projectPath);

        void PackageItem(Node obj);
    }
}
