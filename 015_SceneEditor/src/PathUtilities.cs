/*
 * Static helpers that build tool and output paths from two sources: the resource root that the
 * application sets on DomXmlPersister at startup, and the path of the active scene document.
 * GetActiveDocument lower-cases the document path and can cut it down to the part below the first
 * "build/" folder. GetDocumentName builds on that, so both read the active document.
 */
using System;
using Home.Core;

namespace SceneEditor
{
    public class PathUtilities
    {
        public static string GetBuildFolder()
        {
            String proj = GetResourceRoot();
            String ret = System.IO.Path.Combine(proj, "Build/");
            return PathUtils.Simplify(ret);
        }

        public static string GetDevelopersSelf()
        {
            String buildFolder = GetBuildFolder();

            // The developer subfolder comes from the user settings plugin; for example, a setting
            // of "dev1" under "<root>/Build/" gives "<root>/Build/dev1".
            SceneEditorSettingsPlugin settings = LevelEditorApplication.Plugins.GetPlugin<SceneEditorSettingsPlugin>();
            buildFolder = System.IO.Path.Combine(buildFolder, settings.DeveloperSelf);
            return buildFolder;
        }

        public static string GetPS3RunExe()
        {
            string sn_ps3_path = System.Environment.GetEnvironmentVariable("SN_PS3_PATH");

            // Returns an empty string when SN_PS3_PATH is unset, so callers test for "" rather
            // than null.
            if (sn_ps3_path == null)
            {
                return "";
            }

            return System.IO.Path.Combine(sn_ps3_path, "bin/ps3run.exe");
        }

        public static string GetResourceRoot()
        {
            return Pridaren.Dom.DomXmlPersister.ResourceRoot;
        }

        public static string GetActiveDocument(bool relativeToBuild)
        {
            Pridaren.Dom.Editors.IDomDocument doc = Pridaren.Dom.Editors.DomDocument.ActiveDocument;
            // the full path (a resource_root link resolved under the project root)
            string path = doc.PathName;
            path = path.ToLower();

            if (relativeToBuild == false)
            {
                return path;
            }

            path = ConvertToUnixPath(path);

            // Example: "C:\Proj\Build\Levels\A.scene" becomes "c:/proj/build/levels/a.scene".
            // "build/" is found at index 8, the index moves past it to 14, and "levels/a.scene" is
            // returned. With no "build/" in the path, the result is an empty string.
            int index = path.IndexOf("build/");
            if (index >= 0)
            {
                index += "build/".Length;
            }

            if (index < 0)
            {
                return "";
            }

            return path.Substring(index);
        }

        public static string GetDocumentName()
        {
            return GetDocumentName(true);
        }

        public static string GetDocumentName(bool withExtension)
        {
            string path = GetActiveDocument(true);
            path = ConvertToUnixPath(path);
            string[] parts = path.Split(new char[] {'/'});

            if (withExtension)
            {
                return parts[parts.Length - 1];
            }

            // Strips ".scene" from the file name, so "a.scene" gives "a". The name is already
            // lower-cased by GetActiveDocument.
            return parts[parts.Length - 1].Replace(".scene", "");
        }

        public static string GetSceneEditorResources()
        {
            return System.IO.Path.Combine(GetResourceRoot(), "Artsource/Tools/SceneEditor");
        }

        public static string GetArchiverPath()
        {
            return System.IO.Path.Combine(GetResourceRoot(), "tools/utilities/archiver.jar");
        }

        public static string GetArchiveDirectory()
        {
            String path = System.IO.Path.GetDirectoryName(GetActiveDocument(false));
            return System.IO.Path.Combine(path, "Archive/");
        }

        public static string ConvertToUnixPath(String path)
        {
            return path.Replace("\\", "/");
        }

        public static string ConvertToWindowsPath(String path)
        {
            // the platform's separator: on Linux '\' separates nothing, and a path holding one makes no file URI
            return path.Replace("/", "\\").Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }
    }
}
