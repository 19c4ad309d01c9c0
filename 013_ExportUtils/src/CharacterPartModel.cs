/*
 * Describes character clothing parts for export and writes them into the object definition;
 * ObjectOptionsBase.GetObjectOptions returns this class for the "Char" profile. Type and Rig hold
 * entries from localiser string lists. They are edited through the two drop-down editors below and
 * can be guessed from the source path by InferComponentDefaults. SaveComponent rebuilds the
 * "clothing" component from the exporter's info XML, adding three LOD models, texture resources
 * and map entries. UpdateMetadata and GetResources report the type, the rig and the model files.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Design;
using Home.Object;
using GUILibDotNet;

namespace ExportUtils
{
    public class CharCompObjectOptions : ObjectOptionsBase
    {
        /// <summary>
        /// Each read asks the localiser again, since nothing is cached in this class.
        /// </summary>
        public static List<string> Types { get { return Localisation.Localiser.GetStrings ( "English", "ObjectOptions", "Component" ); } }
        public static List<string> Rigs { get { return Localisation.Localiser.GetStrings ( "English", "ObjectOptions", "Rig" ); } }
        public static List<string> AwardableOptions { get { return Localisation.Localiser.GetStrings ( "English", "ObjectOptions", "Awardable" ); } }
        
        private string type = Types[0];
        /// <summary>
        /// The setter passes the value to Validate.SetIfLegalEnum with the localised Component
        /// list, which is the same list CharComp_DropDown shows.
        /// </summary>
        [Editor ( typeof ( CharComp_DropDown ), typeof ( UITypeEditor ) )]
        [Category ( "Component Specific" )]
        [ReadOnly ( false )]
        [Description ( "" )]
        public string Type { get { return type; } set { Validate.SetIfLegalEnum ( ref type, value, UiTypeEditors.GetLocalisedContents ( Types, "Component" )); } }

        private string rig = Rigs[0];
        /// <summary>
        /// Rig is not read back by LoadComponent and is not touched by the localise methods. It
        /// comes from the editor or from InferComponentDefaults.
        /// </summary>
        [ReadOnly(false)]
        [Editor ( typeof ( Rigs_DropDown ), typeof ( UITypeEditor ) )]
        public string Rig { get { return rig; } set { Validate.SetIfLegalEnum ( ref rig, value, UiTypeEditors.GetLocalisedContents ( Rigs, "Rig" )); } }

        /// <summary>
        /// Loads the clothing type from the clothing component.
        /// </summary>
        public override void LoadComponent(IObjectDef obj)
        {
            ObjectComponent component = obj.GetComponent("clothing");
            Type = (string)component.GetData("type");
        }

        public override void LocaliseComponent()
        {
            // Turns the stored key into its display string on the Component page.
            // DelocaliseComponent reverses this by searching Types.
            Type = UiTypeEditors.GetLocalisedContent("Component", Type);
        }

        public override void DelocaliseComponent()
        {
            Type = UiTypeEditors.GetDelocalisedContent(Types, "Component", Type);
        }
        public override void SaveComponent(IObjectDef objectDef, XmlElement docElement, ExportEnvironment env)
        {
            CharCompObjectOptions options = this;
            // Any existing clothing component is dropped and a fresh one is added, so nothing from
            // an earlier save survives into this one.
            ObjectComponent compDeg = objectDef.GetComponent("clothing");
            if (compDeg != null)
            {
                objectDef.RemoveComponent(compDeg);
            }
            compDeg = objectDef.CreateComponent("clothing");
            objectDef.AddComponent(compDeg);

            #region Component structure requirement to outcut a Character Component
            compDeg.SetValue("name", options.Name);
            compDeg.SetValue("type", options.Type);
            ObjectList modelsList = (ObjectList) compDeg.GetData("models");
            // Clearing the list leaves exactly one model bag, named after the source file.
            modelsList.Clear();
            ObjectBag model = objectDef.AddObjectBag("model", modelsList);
            model["name"] = env.SourceFile;
            #endregion

            #region Find the relevent lod datafrom the export.oct document info stuff
            // Reads lod0 to lod2 and stores them as lod1 to lod3. With SourceFile "maleShirt",
            // SourceRel "chars" and lod0 text "shirtA", the resource is "maleShirt.lod1" at
            // "chars/shirtA.mdl". A missing lod node makes the Value read throw.
            for (int i = 0; i < 3; i++)
            {
                string mdlName = docElement.SelectSingleNode(@"/Info/lods/lod" + i + @"/text()").Value;
                ObjectLocalResource mdl = new ObjectLocalResource(env.SourceFile + ".lod" + (i + 1), "model", env.SourceRel + "/" + mdlName + ".mdl", true);
                mdl.DeferredLoading = true;
                ((ObjectBag)model["lods"])["lod" + (i + 1)]=mdl.Name;
                objectDef.AddLocalResource(mdl);
            }
            #endregion

            // This is an exact, case-sensitive comparison with English type names. Head-worn parts
            // get the head skeleton, and every other type leaves skeleton unset.
            if ( Type == "Hair" || Type == "Hat" || Type == "JewelLeftEar" || Type == "JewelRightEar" || Type == "Glasses" || Type == "HeadPhones" || Type == "FacialHair" )
            {
                model[ "skeleton" ] = "head";
            }

            // Each Material element becomes a material bag under the model, with one map bag for
            // each TextureMap child.
            XmlNodeList xmlMaterials = docElement.SelectNodes(@"/Info/Materials/Material");
            foreach (XmlElement xmlMaterial in xmlMaterials)
            {
                string shadingGroup = xmlMaterial.SelectSingleNode(@"ShadingGroup/text()").Value;
                ObjectBag material = objectDef.AddObjectBag("material", (IParentable)model["materials"]);
                material["shadingGroup"] = shadingGroup;

                string materialType = xmlMaterial.SelectSingleNode(@"Type/text()").Value;
                material["type"] = materialType;

                XmlNodeList xmlMaps = xmlMaterial.SelectNodes(@"TextureMap");
                foreach (XmlElement xmlMap in xmlMaps)
                {
                    string resource = xmlMap.SelectSingleNode(@"File/text()").Value;
                    string nameAttr = xmlMap.SelectSingleNode(@"Name/text()").Value;
                    // The texture resource is registered for every map, including skin maps whose
                    // bag points at a generated source. An example name is
                    // "maleTorso.skinSG.colourMap".
                    ObjectLocalResource localResource = new ObjectLocalResource(env.SourceFile + "." + shadingGroup + "." + nameAttr, "texture", resource, true);
                    localResource.DeferredLoading = true;
                    objectDef.AddLocalResource(localResource);

                    ObjectBag mapBag = objectDef.AddObjectBag("map", (IParentable)material["maps"]);
                    mapBag["name"] = nameAttr;

                    // For skin materials, every map except normalMap uses a generated name; for
                    // example, colourMap on "maleTorso" gives "MaleSkinBodyColour". All other maps
                    // point at the registered resource.
                    if (materialType == "skin" && nameAttr != "normalMap")
                    {
                        mapBag["source"] = DeriveGeneratedSource(nameAttr, env.SourceFile);
                        mapBag["format"] = "generated";
                    }
                    else
                    {
                        mapBag["source"] = localResource.Name;
                        mapBag["format"] = "resource";
                    }
                }
            }
            
        }

        /// <summary>
        /// The name is Male if name starts with "male" (ignoring case) and Female otherwise, then
        /// SkinBody, then Colour for exactly "colourMap" and Specular for any other map. For
        /// example, ("specularMap", "femaleLegs") gives "FemaleSkinBodySpecular".
        /// </summary>
        public string DeriveGeneratedSource(string textureName, string name)
        {
            string naming = "";
            if (name.StartsWith("male", StringComparison.InvariantCultureIgnoreCase))
                naming += "Male";
            else
                naming += "Female";
            naming += "SkinBody";
            if (textureName == "colourMap")
                naming += "Colour";
            else
                naming += "Specular";
            
            return naming;
        }

        public override void UpdateMetadata(IObjectDef obj)
        {
            obj.Metadata.SetData("clothing", Type);
            obj.Metadata.SetData("tags", Name, "lang", "en-GB");
            string rigs = "";
            // Only the exact string "Male" selects the first rig id. Any other Rig value gets the
            // second.
            if (Rig == "Male")
                rigs = "00000000-00000000-00000010-00000000";
            else
                rigs = "00000000-00000000-00000010-00000001";

            obj.Metadata.SetData("rigs", rigs);    
        }

        public override void InferComponentDefaults(ExportEnvironment ee)
        {
            // The folder and file name are joined directly and searched for an entry of Types. An
            // empty result means no match and leaves Type as it is.
            string type = Validate.GetFoundSubstring(ee.SourceRel + "" + ee.SourceFile, Types);
            if (type != "")
                Type = type;

            string rig = Validate.GetFoundSubstring(ee.SourceRel + "" + ee.SourceFile, Rigs);
            if (rig != "")
                Rig = rig;
        }

        public override List<string> GetResources(ExportEnvironment ee)
        {
            List<string> resources = new List<string>();
            // No separator is inserted, so "chars/" and "maleShirt" give
            // "chars/maleShirt_lod1.mdl". UpdateUuidByResources searches by the first entry only.
            resources.Add(ee.SourceRel + ee.SourceFile + "_lod1.mdl");
            resources.Add(ee.SourceRel + ee.SourceFile + "_lod2.mdl");
            resources.Add(ee.SourceRel + ee.SourceFile + "_lod3.mdl");
            return resources;
        }

        public override List<string> GetResources ( System.Xml.XmlElement docElement )
        {
            List<string> resources = new List<string> ();
            string sourcePath = "";
            string sourceFile = "";
            try
            {
                // When the node is missing, SelectSingleNode returns null, so reading Value throws
                // and the catch leaves the string empty.
                sourcePath = docElement.SelectSingleNode ( @"/Info/SourceRel/text()" ).Value;
            }
            catch ( NullReferenceException )
            {

            }
            try
            {
                sourceFile = docElement.SelectSingleNode ( @"/Info/SourceFile/text()" ).Value;
            }
            catch ( NullReferenceException )
            {

            }

            // Three paths are always returned; if both nodes are missing, they start "/_lod1.mdl".
            resources.Add ( sourcePath + "/" + sourceFile + "_lod1.mdl" );
            resources.Add ( sourcePath + "/" + sourceFile + "_lod2.mdl" );
            resources.Add ( sourcePath + "/" + sourceFile + "_lod3.mdl" );
            return resources;
        }
    }

    internal class CharComp_DropDown : Editor_DropDown
    {
        private CharComp_DropDown()
        {
            base.Stride = 1;
            base.SetContents ( UiTypeEditors.GetLocalisedContents ( ExportUtils.CharCompObjectOptions.Types, "Component" ) );
        }
    }

    internal class Rigs_DropDown : Editor_DropDown
    {
        private Rigs_DropDown()
        {
            base.Stride = 1;
            base.SetContents ( UiTypeEditors.GetLocalisedContents ( ExportUtils.CharCompObjectOptions.Rigs, "Rig" ) );
        }
    }

}
