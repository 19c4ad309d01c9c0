/*
 * Pairs scene materials with the objects' materials and, unless every pair is perfect, rewrites
 * each object's materials from those pairs.
 */
using System.Collections.Generic;
using Home.Object;

namespace DccObjectUpdate
{
    class UpdateClothingObject
    {
        internal static void Update(List<IObjectDef> objectDefs, SceneInfo dccInfo)
        {
            List<SceneInfo> objectInfos = new List<SceneInfo>();
            foreach (IObjectDef objDef in objectDefs)
            {
                objectInfos.Add(new SceneInfo(objDef));
            }

            MatMaps matMaps = new MatMaps(dccInfo, objectInfos);

            if (!matMaps.IsPerfectMatch())
            {
                // Add slots into the object
                for (int i = 0; i < objectDefs.Count; i++)
                {
                    // objectInfos[i] was read from objectDefs[i] before any change, so the
                    // object's old textures are still available while it is rewritten.
                    matMaps.ApplyMappingToObject(dccInfo, objectInfos[i], objectDefs[i]);
                }
            }
        }
    }
}
