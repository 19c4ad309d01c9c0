/*
 * Checks one object as a plug-in. Run finds the object from its folder name; when there is none,
 * it reports a fatal and stops. Otherwise it runs the check for each requested component key and
 * writes all findings into one PluginResult. The header, resource, thumbnail and
 * clothing-collection checks add their errors or warnings independently. The two file checks share
 * FileExists, which accepts a path whose letter case differs from the case on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Home.Object;
using Home.Plugin;

namespace Home.Validation.Object
{
    /// <summary>
    /// The object checks, a plug-in run over an object's folder (or a file in it): the object must
    /// be one of the object manager's, and each chosen component checks one part of it.
    /// </summary>
    [Serializable]
    public class ObjectValidator : PluginBase
    {
        /// <summary>
        /// Run looks keys up in a List&lt;object&gt; with Contains, which compares boxed values by
        /// type and value. Callers must pass these enum values themselves; an int or a name string
        /// does not match.
        /// </summary>
        public enum ComponentKey
        {
            Header,
            Resources,
            Thumbnails,
            ClothingCollection
        }

        /// <summary>
        /// The culture whose data gives the thumbnail paths that CheckThumbnails tests.
        /// </summary>
        private const string kLanguage = "en-GB";

        public ObjectValidator()
        {
            RegisterComponent(new PluginComponent(ComponentKey.Header, "The object has a header and an English name"));
            RegisterComponent(new PluginComponent(ComponentKey.Resources, "Every local resource's file exists"));
            RegisterComponent(new PluginComponent(ComponentKey.Thumbnails, "The English small and large thumbnails exist"));
            RegisterComponent(new PluginComponent(ComponentKey.ClothingCollection, "A clothing collection keeps its rules and has no item links"));
        }

        public override PluginResult Run(string inputPath, string resourceRoot, List<object> components)
        {
            m_resourceRoot = resourceRoot;
            PluginResult result = new PluginResult();
            // A file path is reduced to its folder, so a file inside an object's folder checks the
            // same object as the folder itself.
            string folder = File.Exists(inputPath) ? Path.GetDirectoryName(inputPath) : inputPath;
            IObjectDef objectDef = null;
            try
            {
                // Trailing separators are trimmed so that 'a/<uuid>/' still yields the uuid as the
                // last name. A name that is not a uuid throws FormatException, which is caught
                // below and leaves objectDef null.
                objectDef = ObjectManager.Instance.GetObject(new Uuid(Path.GetFileName(folder.TrimEnd('/', '\\'))));
            }
            catch (FormatException)
            {
            }
            // Without an object nothing else can be checked, so the result holds only this fatal.
            if (objectDef == null)
            {
                result.Fatal(string.Format("'{0}' is not an object's folder.", inputPath));
                return result;
            }

            if (components.Contains(ComponentKey.Header))
                CheckHeader(objectDef, result);
            if (components.Contains(ComponentKey.Resources))
                CheckResources(objectDef, result);
            if (components.Contains(ComponentKey.Thumbnails))
                CheckThumbnails(objectDef, result);
            // An object without a clothing_collection component skips this check even when it is
            // requested; it is not reported as missing.
            if (components.Contains(ComponentKey.ClothingCollection) && objectDef.GetComponent("clothing_collection") != null)
                CheckClothingCollection(objectDef, result);
            return result;
        }

        private static void CheckHeader(IObjectDef objectDef, PluginResult result)
        {
            // The else-if chain reports at most one problem. Without a header the name is not
            // examined, and the translation warning comes only when an English name exists.
            if (objectDef.GetComponent("header") == null)
                result.Error("The object has no header component.");
            else if (SafeObjectAccess.SafeGetLocalisedNameString(objectDef, "").Length == 0)
                result.Error("The object has no English name.");
            else if (!SafeObjectAccess.IsObjectLocalised(objectDef))
                result.Warning("The object's name is not translated into every language.");
        }

        private static void CheckResources(IObjectDef objectDef, PluginResult result)
        {
            foreach (ObjectResource resource in objectDef.LocalResources)
            {
                ObjectLocalResource local = (ObjectLocalResource)resource;
                // A resource with no file name is skipped. Only a named file that cannot be found
                // in any letter case is an error.
                if (!string.IsNullOrEmpty(local.File) && !FileExists(local.FullFilePath))
                    result.Error(string.Format("The file '{0}' of the resource '{1}' does not exist.", local.File, local.Name));
            }
        }

        private static void CheckThumbnails(IObjectDef objectDef, PluginResult result)
        {
            // With no ODC or no en-GB data, both images are null, so both the small and the large
            // thumbnail are reported, each with an empty name.
            OdcData data = objectDef.Odc == null ? null : objectDef.Odc.GetLanguageData(kLanguage);
            string[] images = { data == null ? null : data.SmallImage, data == null ? null : data.LargeImage };
            string[] names = { "small", "large" };
            for (int i = 0; i < images.Length; i++)
            {
                if (string.IsNullOrEmpty(images[i]) || !FileExists(images[i]))
                    result.Error(string.Format("The English {0} thumbnail '{1}' does not exist.", names[i], images[i]));
            }
        }

        /// <summary>
        /// Whether the file exists, its path's case aside: the object model names paths as on a
        /// case-blind file system (its "Build/" folder, lowered thumbnail paths).
        /// </summary>
        private static bool FileExists(string path)
        {
            // The exact path is tried first; the case-blind walk below runs only when that fails.
            if (File.Exists(path))
                return true;
            // Starting from the root, each part is replaced by the entry of the current folder
            // whose name matches it, ignoring case. For example, with C:\Objects\build\A.png and a
            // disk that holds Build and a.png, found goes C:\ → C:\Objects → C:\Objects\Build →
            // C:\Objects\Build\a.png.
            string found = Path.GetPathRoot(path);
            foreach (string part in path.Substring(found.Length).Split('/', '\\'))
            {
                // Empty parts, which come from doubled or trailing separators, are skipped.
                if (part.Length == 0)
                    continue;
                // If a matched part is a file rather than a folder and parts are still left, the
                // walk ends as not found.
                if (!Directory.Exists(found))
                    return false;
                string match = Directory.GetFileSystemEntries(found).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                if (match == null)
                    return false;
                found = match;
            }
            // The last match must be a file, so a path that resolves to a folder returns false.
            return File.Exists(found);
        }

        /// <summary>Links (item groups) are for previews in the tools only: they cannot be packaged.</summary>
        private static void CheckClothingCollection(IObjectDef objectDef, PluginResult result)
        {
            // Every message from the collection rules, items included, becomes an error; none is
            // kept as a warning.
            foreach (string message in new ClothingCollectionValidator().Validate(objectDef, true))
                result.Error(message);
            // Each group name is reported once, even when none of its items has a readable uuid,
            // because GetItemGroupsInfo keeps the group key either way.
            foreach (string group in ClothingCollectionValidator.GetItemGroupsInfo(objectDef.Uuid).Keys)
                result.Error(string.Format("The items are linked in the group '{0}': a collection with links cannot be packaged.", group));
        }
    }
}
