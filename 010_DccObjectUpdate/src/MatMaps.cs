/*
 * Pairs each material of a scene with a material on the clothing objects, then rewrites the
 * objects' material lists from those pairs. MatMaps scores every pairing of a scene material with
 * a material of the first object. Each score comes from MatMap, which adds points for an equal
 * shading group, an equal shader type and the share of texture files that agree across all
 * objects. MatMaps then keeps the best pairs one to one and adds texture-only entries for scene
 * materials left unpaired. On apply it clears the object's texture resources and materials, and
 * each MatMap writes one material bag back.
 */
using System;
using System.Collections.Generic;
using Home.Object;

namespace DccObjectUpdate
{
    /// <summary>
    /// Identifies a material by its shading group and shader type alone, so two materials sharing
    /// both are not told apart.
    /// </summary>
    public class MaterialId
    {
        private string _sg;
        private string _type;

        public string ShadingGroupName { get { return _sg; } set { _sg = value; } }
        public string ShaderType { get { return _type; } set { _type = value; } }

        public override string ToString()
        {
            // Joins group and type with a bar, e.g. "shirtSG|skin"; ReduceMapping uses this string
            // as the key that marks a material as taken.
            return _sg + "|" + _type;
        }

        /// <summary>
        /// Reads both fields through ObjNavHelper, so a bag whose lookup throws yields empty
        /// strings.
        /// </summary>
        public MaterialId(ObjectBag matBag) 
        {
            ShadingGroupName = ObjNavHelper.GetMaterialSg(matBag);
            ShaderType = ObjNavHelper.GetMaterialType(matBag);
        }

        public MaterialId(Material material)
        {
            ShadingGroupName = material.ShadingGroupName;
            ShaderType = material.ShaderType;
        }

        /// <summary>
        /// Returns the first scene material whose shader type equals this one and whose shading
        /// group equals this one or is empty, or null when none fits; a material with an empty
        /// group therefore matches any group once the type agrees.
        /// </summary>
        public Material GetMaterial(SceneInfo sceneInfo)
        {
            foreach (Material m in sceneInfo.Materials)
            {
                bool sgMatches = false;
                bool typeMatches = false;

                sgMatches = string.Compare(ShadingGroupName, m.ShadingGroupName) == 0;
                typeMatches = string.Compare(ShaderType, m.ShaderType) == 0;

                // Don't bother checking SG if we don't have one
                if (m.ShadingGroupName == "")
                {
                    sgMatches = true;
                }

                if (sgMatches)
                {
                    if (typeMatches)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One candidate pairing of a scene material with an object material, plus its score; the
    /// weights make a group match alone outweigh a type match plus full texture agreement, which
    /// adds at most 10.
    /// </summary>
    public class MatMap : IComparable
    {
        public const int kQuality_MatchedSgName = 1000;
        public const int kQuality_MatchedTypeName = 100;
        public const int kQuality_MatchedAllTextures = 10;
        /// <summary>
        /// Zero also marks entries that have no object material; SetMappingOnObjectDef then copies
        /// the scene textures unchanged.
        /// </summary>
        public const int kQuality_UseDccTextures = 0;
        public const int kQuality_NotInited = -1;

        private MaterialId _dccMaterialId;
        private MaterialId _objectMaterialId;

        private int _mappingQuality = kQuality_NotInited;

        public int MappingQuality { get { return _mappingQuality; } set { _mappingQuality = value; } }
        public MaterialId SceneMaterialId { get { return _dccMaterialId; } set { _dccMaterialId = value; } }
        public MaterialId ObjectMaterialId { get { return _objectMaterialId; } set { _objectMaterialId = value; } }

        public MatMap(MaterialId dccMaterialId, MaterialId objectMaterialId)
        {
            _dccMaterialId = dccMaterialId;
            _objectMaterialId = objectMaterialId;
        }

        public bool IsPerfectMatch()
        {
            // Needs more than 1100, so group and type must both match and the texture ratio must
            // reach at least 0.1: 1000 + 100 + 10 = 1110 passes, while 1000 + 100 + (int)(0.05 *
            // 10) = 1100 does not.
            return _mappingQuality > kQuality_MatchedSgName + kQuality_MatchedTypeName;
        }

        /// <summary>
        /// Must run before IsPerfectMatch or sorting, since the score starts at -1. Texture
        /// agreement is the best ratio over all objects, scaled by 10 and truncated: a ratio of
        /// 0.75 adds (int)7.5 = 7.
        /// </summary>
        public void GenerateMappingQuality(SceneInfo dccInfo, List<SceneInfo> objectInfos)
        {
            _mappingQuality = 0;

            if (Criteria_SgMatches())
            {
                _mappingQuality += kQuality_MatchedSgName;
            }

            if (Criteria_TypeMatches())
            {
                _mappingQuality += kQuality_MatchedTypeName;
            }

            // The scene material is looked up again by group and type, so the one scored is
            // whichever GetMaterial finds first.
            Material dccMaterial = _dccMaterialId.GetMaterial(dccInfo);
            float bestMapMatchRatio = Criteria_GetBestMapMatchRatio(dccMaterial, objectInfos);

            _mappingQuality += (int)(bestMapMatchRatio * kQuality_MatchedAllTextures);
        }

        private bool Criteria_SgMatches()
        {
            return _dccMaterialId.ShadingGroupName == _objectMaterialId.ShadingGroupName;
        }

        private bool Criteria_TypeMatches()
        {
            return _dccMaterialId.ShaderType == _objectMaterialId.ShaderType;
        }

        /// <summary>
        /// Objects without a material matching the object id are skipped; if no object has one, the
        /// ratio stays 0.
        /// </summary>
        private float Criteria_GetBestMapMatchRatio(Material dccMaterial, List<SceneInfo> objectInfos)
        {
            float bestMapMatchRatio = 0.0f;

            foreach (SceneInfo objInfo in objectInfos)
            {
                Material mat = _objectMaterialId.GetMaterial(objInfo);
                if (mat == null)
                    continue;
                float mapMatchRatio = Criteria_GetMapMatchRatio(dccMaterial, mat);

                if (mapMatchRatio > bestMapMatchRatio)
                {
                    bestMapMatchRatio = mapMatchRatio;
                }
            }

            return bestMapMatchRatio;
        }

        /// <summary>
        /// Divides the number of scene slots whose file equals the object's file for the same slot
        /// name by the number of scene slots; if the object lacks any scene slot, the ratio is 0
        /// outright. Slots only the object has are ignored. E.g. the scene has colourMap and
        /// normalMap, the object has both, and only colourMap's file agrees: 1 / 2 = 0.5.
        /// </summary>
        private float Criteria_GetMapMatchRatio(Material dccMaterial, Material objectMaterial)
        {
            int numDccSlots = dccMaterial.TextureMaps.Count;
            int numMatchingSlots = 0;

            foreach (string dccSlotName in dccMaterial.TextureMaps.Keys)
            {
                if (objectMaterial.TextureMaps.ContainsKey(dccSlotName))
                {
                    if(FilenamesAreTheSame(dccMaterial.TextureMaps[dccSlotName], objectMaterial.TextureMaps[dccSlotName]))
                    {
                        numMatchingSlots++;
                    }
                }
                else
                {
                    return 0.0f;
                }
            }
            // With no scene slots this is 0 / 0, which is NaN; the caller's greater-than test is
            // false for NaN, so the best ratio stays 0.
            return (float)numMatchingSlots / numDccSlots;
        }

        private bool FilenamesAreTheSame(string dccFile, string objectFile)
        {
            dccFile = GetNormalisedFilename(dccFile);
            objectFile = GetNormalisedFilename(objectFile);
            return dccFile == objectFile;
        }

        /// <summary>
        /// Lower-cases, turns backslashes into forward slashes and strips slashes at both ends, so
        /// "\Tex\Shirt.DDS" and "tex/shirt.dds/" both become "tex/shirt.dds".
        /// </summary>
        private string GetNormalisedFilename(string filename)
        {
            filename = filename.ToLower();
            filename = filename.Replace('\\', '/');
            filename = filename.Trim('/');
            return filename;
        }

        /// <summary>
        /// Mappings with quality zero carry no object material and take the scene textures as they
        /// are, as does an object that lacks the mapped material. Any other mapping keeps the object's
        /// file for each slot both share and takes the scene file for slots only the scene has.
        /// </summary>
        public void SetMappingOnObjectDef(SceneInfo dccInfo, SceneInfo objectInfo, IObjectDef objectDef)
        {
            // The object-material lookup is reached only when the score is not zero, so unpaired
            // entries, whose object id is null, are never dereferenced here.
            if (_mappingQuality == kQuality_UseDccTextures || _objectMaterialId.GetMaterial(objectInfo) == null)
            {
                AddMaterialIntoObjectDef(dccInfo.SceneName, _dccMaterialId.GetMaterial(dccInfo).TextureMaps, objectDef);
            }
            else
            {
                Dictionary<string, string> dccMapsList = _dccMaterialId.GetMaterial(dccInfo).TextureMaps;
                Dictionary<string, string> objMapsList = _objectMaterialId.GetMaterial(objectInfo).TextureMaps;
                Dictionary<string, string> newMaps = new Dictionary<string, string>();

                // The new map set follows the scene's slot names, so slots only the object had are
                // dropped.
                foreach (string mapName in dccMapsList.Keys)
                {
                    if (objMapsList.ContainsKey(mapName))
                    {
                        newMaps.Add(mapName, objMapsList[mapName]);
                    }
                    else
                    {
                        newMaps.Add(mapName, dccMapsList[mapName]);
                    }
                }
                AddMaterialIntoObjectDef(dccInfo.SceneName, newMaps, objectDef);
            }
        }

        /// <summary>
        /// Appends one material bag tagged with the scene material's group and type, whichever
        /// object material was paired. For every slot it adds a deferred-loading texture resource
        /// named scene.group.slot, e.g. "sceneA.shirtSG.colourMap", and a map bag that points to
        /// it. Skin materials instead point every slot except normalMap at a generated source,
        /// although the resource is still added.
        /// </summary>
        private void AddMaterialIntoObjectDef(string dccSceneName, Dictionary<string, string> textureMaps, IObjectDef objectDef)
        {
            // <material shadingGroup="" type="">
            // <map name="colourMap" source="mynewtexture" format="resource" />
            // <map name="normalMap" source="mynewtexture2" format="resource" />
            // <map name="specularMap" source="mynewtexture3" format="resource" />
            // </material>

            ObjectList materialsList = ObjNavHelper.GetMaterialsObjectList(objectDef);
            ObjectBag newMaterialBag = objectDef.AddObjectBag("material", materialsList);
            newMaterialBag["shadingGroup"] = _dccMaterialId.ShadingGroupName;
            newMaterialBag["type"] = _dccMaterialId.ShaderType;

            foreach (string mapName in textureMaps.Keys)
            {
                string file = textureMaps[mapName];
                string textureResName = dccSceneName + "." + _dccMaterialId.ShadingGroupName + "." + mapName;

                ObjectLocalResource localRes = new ObjectLocalResource(textureResName, "texture", file, true, objectDef);
                localRes.DeferredLoading = true;
                objectDef.AddLocalResource(localRes);

                ObjectBag newMapBag = objectDef.AddObjectBag("map", (ObjectList)newMaterialBag["maps"]);
                newMapBag["name"] = mapName;

                if (_dccMaterialId.ShaderType == "skin" && mapName != "normalMap")
                {
                    newMapBag["source"] = DeriveGeneratedSource(mapName, dccSceneName);
                    newMapBag["format"] = "generated";
                }
                else
                {
                    newMapBag["source"] = localRes.Name;
                    newMapBag["format"] = "resource";
                }
            }
        }

        /// <summary>
        /// Builds the name from three parts: "Male" when the scene name starts with "male" in any
        /// case and "Female" otherwise, then "SkinBody", then "Colour" for colourMap and "Specular"
        /// for any other slot. E.g. scene "MALE_top" with specularMap gives "MaleSkinBodySpecular";
        /// "female_top" gives Female because it does not start with "male".
        /// </summary>
        private string DeriveGeneratedSource(string mapName, string sceneName)
        {
            string newSource = "";

            if (sceneName.StartsWith("male", StringComparison.InvariantCultureIgnoreCase))
            {
                newSource += "Male";
            }
            else
            {
                newSource += "Female";
            }

            newSource += "SkinBody";

            if (mapName == "colourMap")
            {
                newSource += "Colour";
            }
            else
            {
                newSource += "Specular";
            }

            return newSource;
        }

        int IComparable.CompareTo(object obj)
        {
            MatMap objectToCompareTo = obj as MatMap;
            // Subtracts this score from the other's, so List.Sort puts higher scores first: this
            // at 100 against another at 1110 returns 1010, which is positive, so this sorts after
            // it.
            return objectToCompareTo.MappingQuality - _mappingQuality;
        }
    }

    /// <summary>
    /// Holds the final pairings; after construction each scene group and type pair appears in at
    /// most one entry.
    /// </summary>
    public class MatMaps
    {
        private List<MatMap> _matMaps = new List<MatMap>();

        /// <summary>
        /// With no objects it returns with an empty list, so no pairing is made and IsPerfectMatch
        /// reports true. The steps must run in this order: the reduction reads every entry's object
        /// id, and the later unfilled-slot entries leave that id null.
        /// </summary>
        public MatMaps(SceneInfo dccInfo, List<SceneInfo> objectInfos)
        {
            if (objectInfos.Count == 0)
            {
                return;
            }

            // Generate Initial Mappings
            GenerateInitialMaps(dccInfo, objectInfos);

            // Reduce set
            ReduceMapping();

            // Add materials for unfilled dcc slots
            AddMapsForUnfilledDccSlots(dccInfo);
        }

        /// <summary>
        /// Adds a zero-score entry with no object material for each scene material the reduction
        /// left unpaired, e.g. when the scene has more materials than the first object.
        /// </summary>
        private void AddMapsForUnfilledDccSlots(SceneInfo dccInfo)
        {
            foreach (Material mat in dccInfo.Materials)
            {
                if (GetMatMapForDccMaterial(mat) == null)
                {
                    MatMap newMatMap = new MatMap(new MaterialId(mat), null);
                    newMatMap.MappingQuality = MatMap.kQuality_UseDccTextures;
                    _matMaps.Add(newMatMap);
                }
            }
        }

        private MatMap GetMatMapForDccMaterial(Material material)
        {
            foreach (MatMap m in _matMaps)
            {
                if(m.SceneMaterialId.ShadingGroupName == material.ShadingGroupName &&
                   m.SceneMaterialId.ShaderType == material.ShaderType)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// True on an empty list; any zero-score unpaired entry makes it false.
        /// </summary>
        public bool IsPerfectMatch()
        {
            foreach (MatMap m in _matMaps)
            {
                if (!m.IsPerfectMatch())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every texture resource and every material is removed before the mappings are written, so
        /// the object ends with exactly one material per entry. The object's old textures survive
        /// only through objectInfo, which was read before this call.
        /// </summary>
        public void ApplyMappingToObject(SceneInfo dccInfo, SceneInfo objectInfo, IObjectDef objectDef)
        {
            RemoveTextureResourcesFromObject(objectDef);
            RemoveMaterialsFromObject(objectDef);

            foreach (MatMap m in _matMaps)
            {
                m.SetMappingOnObjectDef(dccInfo, objectInfo, objectDef);
            }
        }
        
		private static ObjectResource GetTextureResourceFromObject(IObjectDef objectDef)
		{
			foreach (ObjectLocalResource rsrc in objectDef.Resources)
			{
				if (rsrc.Type == "texture")
				{
					return rsrc;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches again after each removal instead of removing inside one foreach, which would
		/// change the collection while it is enumerated; stops once no resource has type texture.
		/// </summary>
		private static void RemoveTextureResourcesFromObject(IObjectDef objectDef)
        {
			while (true)
			{
				ObjectResource textureResource = GetTextureResourceFromObject(objectDef);
				if(textureResource == null)
					break;
                objectDef.RemoveResource(textureResource);
			}
        }

        /// <summary>
        /// Empties the first model's materials list by removing its head until none remain.
        /// </summary>
        private void RemoveMaterialsFromObject(IObjectDef objectDef)
        {
            ObjectList materialsList = ObjNavHelper.GetMaterialsObjectList(objectDef);
            while (materialsList.Count > 0)
            {
                materialsList.Remove(materialsList[0]);
            }
        }
		
        /// <summary>
        /// Pairs every scene material with every material of that one object, e.g. 3 by 4 materials
        /// gives 12 entries, but each entry is scored against the textures of all objects.
        /// </summary>
        private void GenerateInitialMaps(SceneInfo sceneInfo, List<SceneInfo> objectInfos)
        {
            // Just use the first object for generating a perfect list
            SceneInfo objectInfo = objectInfos[0];

            foreach (Material dccMaterial in sceneInfo.Materials)
            {
                foreach (Material objectMaterial in objectInfo.Materials)
                {
                    MatMap newMapping = new MatMap(new MaterialId(dccMaterial), new MaterialId(objectMaterial));
                    newMapping.GenerateMappingQuality(sceneInfo, objectInfos);
                    _matMaps.Add(newMapping);
                }
            }
        }

        /// <summary>
        /// Greedy one-to-one assignment: walking from the best score down, a pair is kept only if
        /// neither its scene id nor its object id was taken by a better pair. E.g. A-X 1110, A-Y
        /// 1100, B-X 1000 and B-Y 100 keep A-X and then B-Y. Ids are compared as group|type
        /// strings, and List.Sort is not stable, so ties fall in no fixed order.
        /// </summary>
        private void ReduceMapping()
        {
            // Sort List on quality
            _matMaps.Sort();

            // Iterate down list until we find a match that hasn't been used for the
            // dcc material or the object material
            List<MatMap> reducedList = new List<MatMap>();
            List<string> usedDccSlots = new List<string>();
            List<string> usedBagSlots = new List<string>();
            foreach (MatMap m in _matMaps)
            {
                string dccId = m.SceneMaterialId.ToString();
                string bagId = m.ObjectMaterialId.ToString();
                if (!usedDccSlots.Contains(dccId) && !usedBagSlots.Contains(bagId))
                {
                    reducedList.Add(m);
                    usedDccSlots.Add(dccId);
                    usedBagSlots.Add(bagId);
                }
            }
            _matMaps = reducedList;
        }
    }
}
