using System.IO;

using Pridaren.Dom.Editors;
using Pridaren.Dom.Editors.Internal;
using Pridaren.Editors.PropertyEditing;
using Sce.Atf;

namespace SceneEditor.Controls
{
	/// <summary>
	/// Provides UI for picking a path from a specified directory, which is relative
	/// to the project.
	/// </summary>
	public class DirectoryEnumUITypeEditor : EnumUITypeEditor, IAnnotatedParams
	{
		/// <summary>
		/// Initialises this type editor with the specified parameters.
		/// </summary>
		/// <param name="parameters">
		/// The specified parameters. The single parameter indicates the base project
		/// directory to start the drop-down expansion from.
		/// </param>
		public void Initialize(string[] parameters)
		{
            // With no parameters, no enum is defined.
            if (parameters.Length > 0)
			{
                // The parameter is a path relative to the build folder.
                string basePath = Path.Combine(PathUtilities.GetBuildFolder(), parameters[0]);

				// A missing directory gives an empty choice list instead of an error.
				if (!Directory.Exists(basePath))
				{
					DefineEnum(new string[]{});
					return;
				}

				// Get all of the directories inside the specified base path.
                string[] directories = Directory.GetDirectories(basePath);
                string[] directoryNames = new string[directories.Length];
                for (int i = 0; i < directories.Length; ++i)
				{
                    // Forward slashes are normalised first so the split keeps the last segment.
                    // For example, "C:\build/levels/hub" becomes "hub" (on Windows and Mono alike).
                    string path = directories[i].Replace("/", "\\");
				    string[] pathParts = path.Split('\\');
					directoryNames[i] = pathParts[pathParts.Length - 1];
				}

				DefineEnum(directoryNames);
			}
		}
	}
}
