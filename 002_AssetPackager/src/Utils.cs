/*
 * Path helpers for the packager: mapping build-folder files back to their intermediate sources and
 * scanning text files for .dds references used to find child assets.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace AssetPackager
{
    internal class Utils
    {
        internal static string GetBuildRelativePath(string fullPath, string resourceRoot)
        {
            string relPath = fullPath;
            string buildPath = Path.Combine(resourceRoot, @"build\").ToLower();
            // The test is case-insensitive; when it matches, the first buildPath.Length characters
            // are cut, e.g. root c:\home gives c:\home\build\ (14 characters), turning
            // c:\home\build\models\a.mdl into models\a.mdl. Otherwise the path comes back
            // unchanged.
            if (fullPath.ToLower().IndexOf(buildPath) != -1)
            {
                relPath = fullPath.Substring(buildPath.Length);
            }
            return relPath;
        }

        internal static string GetSourcePathForModel(Asset srcAsset)
        {
            string sourcePath = null;
            // The extension test is case-sensitive, so .MDL yields null.
            if (Path.GetExtension(srcAsset.Path) == ".mdl")
            {
                // Strips an LOD suffix. For example, "rock_lod2.mdl" maps to "rock.velvabex" in the
                // intermediate folder.
                System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"(?<root>[\w\d-_]+)(?<lod>_lod[\d])\.mdl", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.Match match = rex.Match(srcAsset.Path);
                // Only one LOD digit fits, so rock_lod12.mdl fails the match and takes the plain
                // branch.
                if (match.Success)
                {
                    // The build-to-intermediate swap runs after backslashes become forward
                    // slashes, so it applies whichever separator the path used.
                    string lodlessPath = srcAsset.Path.Replace(@"\", @"/").ToLower();
                    lodlessPath = lodlessPath.Replace(@"/build/", @"/intermediate/");
                    lodlessPath = Path.GetDirectoryName(lodlessPath);
                    sourcePath = string.Format(@"{0}\{1}.velvabex", lodlessPath, match.Groups["root"]);
                }
                else
                {
                    // Lowercased, and the build-to-intermediate swap matches either slash separator.
                    sourcePath = Path.ChangeExtension(srcAsset.Path, ".velvabex").ToLower();
                    sourcePath = sourcePath.Replace(@"/build/", @"/intermediate/").Replace(@"\build\", @"\intermediate\");
                }
            }
            return sourcePath;
        }

        internal static string GetSourcePathForCollision(Asset srcAsset)
        {
            string sourcePath = null;
            if (Path.GetExtension(srcAsset.Path) == ".hkx")
            {
                // E.g. wall.hkx becomes wall.hkx.xml, lowercased, then moved from build to
                // intermediate as in the model case.
                sourcePath = Path.ChangeExtension(srcAsset.Path, ".hkx.xml").ToLower();
                sourcePath = sourcePath.Replace(@"/build/", @"/intermediate/").Replace(@"\build\", @"\intermediate\");
            }
            return sourcePath;
        }

        internal static List<string> ScanFileForTextures(string sourceFile)
        {
            string m = string.Empty;
            List<string> resources = new List<string>();

            using (StreamReader reader = File.OpenText(sourceFile))
            {
                m = reader.ReadToEnd();
                reader.Close();
            }
            // A match needs at least one backslash-terminated folder segment before the name, so a
            // bare name or a forward-slash path is not found.
            System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(m, @"([\w-\s]+\\)+[\w-\s]+\.dds");

            foreach (System.Text.RegularExpressions.Match match in mc)
            {
                // Duplicates are removed by exact, case-sensitive string, keeping first-seen
                // order.
                if (!resources.Contains(match.Value))
                    resources.Add(match.Value);
            }
            return resources;
        }
    }
}
