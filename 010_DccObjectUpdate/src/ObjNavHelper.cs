/*
 * Reads the clothing component's material data: the material list of the first model entry, fields
 * of a material bag by key, and the files of local resources by name.
 */
using System;
using Home.Object;

namespace DccObjectUpdate
{
    public class ObjNavHelper
    {
        /// <summary>
        /// Only model entry 0 is reached, so materials of later model entries are neither read nor
        /// cleared by the callers.
        /// </summary>
        public static ObjectList GetMaterialsObjectList(IObjectDef objectDef)
        {
            // Get to the materials list
            ObjectComponent clothingProperties = objectDef.Components["clothing"];
            ObjectList models = clothingProperties.GetData("models") as ObjectList;
            ObjectBag lod1 = models[0] as ObjectBag;
            return lod1["materials"] as ObjectList;
        }

        /// <summary>
        /// Counts the materials of the first model entry whose type equals the given one, using an
        /// exact string comparison.
        /// </summary>
        public static int GetNumMaterialsWithType(IObjectDef objectDef, string type)
        {
            ObjectList materialsList = GetMaterialsObjectList(objectDef);

            int numSkinMaterials = 0;
            foreach (ObjectBag matBag in materialsList)
            {
                if (type == GetMaterialType(matBag))
                {
                    numSkinMaterials++;
                }
            }

            return numSkinMaterials;
        }

        /// <summary>
        /// Returns an empty string when the bag lookup throws, and null when the value exists but
        /// is not a string.
        /// </summary>
        public static string GetMaterialSg(ObjectBag material)
        {
            try
            {
                return material["shadingGroup"] as string;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetMaterialType(ObjectBag material)
        {
            try
            {
                return material["type"] as string;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetMaterialName(ObjectBag material)
        {
            try
            {
                return material["name"] as string;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the file of the first local resource whose name equals the given source, or an
        /// empty string when none does.
        /// </summary>
        public static string GetTextureResourceFile(IObjectDef objectDef, string name)
        {
            foreach (ObjectLocalResource resource in objectDef.LocalResources)
            {
                if (resource.Name == name)
                {
                    return resource.File;
                }
            }
            return "";
        }
    }
}
