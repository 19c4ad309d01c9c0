/*
 * Describes furniture props for export; ObjectOptionsBase.GetObjectOptions returns this class for
 * the "Prop" profile. Appliance and Category come from localiser string lists, are edited through
 * the two drop-downs below and can be guessed from the source path. The appliance is stored in the
 * "furniture" component and the category in the "furniture" metadata entry, and LoadComponent
 * reads each one back from there. SaveComponent also registers the model and collision files and
 * turns each seat in the info XML into a list item.
 */
using System;
using System.Collections.Generic;
using Home.Object;
using System.Windows.Forms;
using GUILibDotNet;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using System.Globalization;

namespace ExportUtils
{
    public class FurnitureObjectOptions : ObjectOptionsBase
    {
        /// <summary>
        /// These lists are read again from the localiser on each access. The first entry of each
        /// list is the starting value for a new instance.
        /// </summary>
        public static List<string> Categories { get { return Localisation.Localiser.GetStrings ( "English", "ObjectOptions", "Category" ); } }
        public static List<string> Appliances { get { return Localisation.Localiser.GetStrings ( "English", "ObjectOptions", "Appliance" ); } }

        private string appliance = Appliances[0];
        /// <summary>
        /// The setter passes the value to Validate.SetIfLegalEnum with the localised Appliance
        /// list, which is also what Appliances_DropDown shows.
        /// </summary>
        [Category ( "Furniture Specific" )]
        [Editor ( typeof ( Appliances_DropDown ), typeof ( UITypeEditor ) )]
        [Description ( "" )]
        public string Appliance { get { return appliance; } set { Validate.SetIfLegalEnum ( ref appliance, value, UiTypeEditors.GetLocalisedContents ( Appliances, "Appliance" )); } }

        private string category = Categories[0];
        [Editor(typeof(Categories_DropDown), typeof(UITypeEditor))]
        [Category ( "Furniture Specific" )]
        [Description("")]
        public string Category { get { return category; } set { Validate.SetIfLegalEnum ( ref category, value, UiTypeEditors.GetLocalisedContents (Categories, "Category")); } }

        /// <summary>
        /// Both editable values are mapped through the localiser, each on its own page.
        /// </summary>
        public override void LocaliseComponent()
        {
            Appliance = UiTypeEditors.GetLocalisedContent("Appliance", Appliance);
            Category = UiTypeEditors.GetLocalisedContent("Category", Category);
        }

        public override void DelocaliseComponent()
        {
            Appliance = UiTypeEditors.GetDelocalisedContent(Appliances, "Appliance", Appliance);
            Category = UiTypeEditors.GetDelocalisedContent(Categories, "Category", Category);
        }

        /// <summary>
        /// Loads the appliance from the furniture component and the category from the metadata.
        /// </summary>
        public override void LoadComponent(IObjectDef obj)
        {
            ObjectComponent component = obj.GetComponent("furniture");
            Appliance = (string)component.GetData("appliance");
            // Category round-trips through the metadata entry that UpdateMetadata writes.
            Category = obj.Metadata.GetData("furniture");
        }

        /// <summary>
        /// Replaces the furniture component, adds the model and collision resources and the seats.
        /// </summary>
        public override void SaveComponent(IObjectDef objectDef, XmlElement docElement, ExportEnvironment env)
        {
            FurnitureObjectOptions options = this;
            // Replacing the component discards seats and values from a previous save, so seats are
            // added to the new component's list.
            ObjectComponent compDeg = objectDef.GetComponent("furniture");
            if (compDeg != null)
                objectDef.RemoveComponent(compDeg);

            compDeg = objectDef.CreateComponent("furniture");
            objectDef.AddComponent(compDeg);
            compDeg.SetValue("appliance", options.Appliance);
            // These strings name the two local resources added next, so they must stay in step
            // with them.
            compDeg.SetValue("model", "model");
            compDeg.SetValue("collision", "collision");

            // A separator is inserted here, so SourceRel "props" and SourceFile "lamp" give
            // "props/lamp.mdl" and "props/lamp.hkx".
            objectDef.AddLocalResource(new ObjectLocalResource("model", "model", env.SourceRel + "/" + env.SourceFile + ".mdl", false));
            objectDef.AddLocalResource(new ObjectLocalResource("collision", "collision", env.SourceRel + "/" + env.SourceFile + ".hkx", false));

            XmlNodeList seats = docElement.SelectNodes(@"/Info/Seating/Seat");
            ObjectList seatsList = (ObjectList)compDeg.GetData("seats");
            foreach (XmlElement xmlSeat in seats)
            {
                // Each seat holds four numbers split on single spaces: x y z rotation. Fewer
                // tokens or double spaces throw. float.Parse uses the invariant culture.
                string[] tokens = xmlSeat.InnerText.Split(new char[] {' ' });
                float x = float.Parse(tokens[0], CultureInfo.InvariantCulture);
                float y = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                float z = float.Parse(tokens[2], CultureInfo.InvariantCulture);
                float rotation = float.Parse(tokens[3], CultureInfo.InvariantCulture);
                
                // All four numbers are parsed before the item is created, so a bad seat adds
                // nothing for itself, although earlier seats are already in the list. For example,
                // "1.5 0 -2 90" gives position {1.5, 0, -2} and angle 90.
                ObjectBag seat = (ObjectBag)objectDef.CreateListItem(seatsList);
                seat["position"] = new float[]{x, y, z};
                seat["angle"] =rotation; 
            }
        }

        /// <summary>
        /// Picks the category and appliance from the source path, where found.
        /// </summary>
        /// <param name="ee"></param>
        public override void InferComponentDefaults(ExportEnvironment ee)
        {
            // The folder and file name are joined directly. An empty result means no match and
            // keeps the current value.
            string watch = Validate.GetFoundSubstring(ee.SourceRel + "" + ee.SourceFile, Categories);
            if (watch != "")
                Category = watch;

            string watch1 = Validate.GetFoundSubstring(ee.SourceRel + "" + ee.SourceFile, Appliances);
            if (watch1 != "")
                Appliance = watch1;


        }

        public override void UpdateMetadata(IObjectDef obj)
        {
            obj.Metadata.SetData("furniture", Category);
            obj.Metadata.SetData("tags", Name, "lang", "en-GB");  
        }

        /// <summary>
        /// The model comes first, so UpdateUuidByResources finds existing objects by the .mdl path.
        /// </summary>
        public override List<string> GetResources(ExportEnvironment ee)
        {
            List<string> resources = new List<string>();
            resources.Add(ee.SourceRel + "" + ee.SourceFile + ".mdl");
            resources.Add(ee.SourceRel + "" + ee.SourceFile + ".hkx");
            return resources;
        }

        public override List<string> GetResources ( System.Xml.XmlElement docElement )
        {
            List<string> resources = new List<string> ();
            string sourcePath = "";
            string sourceFile = "";
            try
            {
                // A missing node ends as an empty string through the caught exception. Values are
                // joined without a separator, so "props/" and "lamp" give "props/lamp.mdl".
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
            resources.Add ( sourcePath + sourceFile + ".mdl" );
            resources.Add(sourcePath + sourceFile + ".hkx");
            
            return resources;
        }
    }

    internal class Appliances_DropDown : Editor_DropDown
    {
        private Appliances_DropDown()
        {
            // Shows the same localised list that the Appliance setter checks against.
            base.Stride = 1;
            base.SetContents ( UiTypeEditors.GetLocalisedContents ( ExportUtils.FurnitureObjectOptions.Appliances, "Appliance" ) );
        }
    }

    internal class Categories_DropDown : Editor_DropDown
    {
        private Categories_DropDown()
        {
            base.Stride = 1;
            base.SetContents ( UiTypeEditors.GetLocalisedContents ( ExportUtils.FurnitureObjectOptions.Categories, "Category" ) );
        }
    }
}
