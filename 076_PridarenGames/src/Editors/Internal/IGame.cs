using System.Windows.Forms;
using Pridaren.Dom;

namespace Pridaren.Games.Editors.Internal
{
	/// <summary>
	/// Implemented by Game; folders are found by interface type or by toc entry name.
	/// </summary>
	public interface IGame : IDomObjectInterface
	{
		string Name { get; set; }

		T GetFolder<T>() where T : class, IDomObjectInterface;

        DomObject GetFolder(string folderName);

        void SetFolder(string folderName, IDomObjectInterface folderInterface);

		Grid GridObject { get; }
	}
}
