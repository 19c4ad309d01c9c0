using System;
using System.Collections.Generic;
using MHO = Home.Object;
using MHSearch = Home.Object.Search;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using GUILibDotNet;
using Localisation;
using System.Reflection;

namespace ExportUtils
{
    /// <summary>
    /// ObjectOptions holds the serializable options of an exported object.
    /// The shared header data and thumbnails live here; the parts that are unique to a
    /// particular type of object are provided by the derived classes, which also read them
    /// from and write them to the object descriptor.
    /// </summary>
    [ DefaultPropertyAttribute ( "Uuid" )]
    public abstract class ObjectOptionsBase
    {
        /// <summary>
        /// Id shown until a real one is loaded or found; UpdateUuidByResources resets to it when no
        /// existing object uses the first resource.
        /// </summary>
        public static string NEW_OBJECT_ID = "New";
        private string uuid = NEW_OBJECT_ID;
        [Description ( "")]
        [Category ( "00" )]
        [ReadOnly ( true )]
        public string Uuid { get { return uuid; } set { Validate.SetIfLegalForCommandLine (ref uuid, value); } }

        private string name = "";
        [Description("")]
        [Category("01")]
        public string Name { get { return name; } set { Validate.SetIfLegalForCommandLine(ref name, value); } }

        private string description = "";
        [Category ( "02" )]
        [Description ( "" )]
        public string Description { get { return description; } set { Validate.SetIfLegalForCommandLine ( ref description, value ); } }

        private string author = "";
        [Category ( "03" )]
        [Description ( "" )]
        public string Author { get { return author; } set { Validate.SetIfLegalForCommandLine ( ref author, value ); } }

        /// <summary>
        /// Defaults to "1.0"; the setter only accepts decimal text, so other input leaves the old
        /// value.
        /// </summary>
        private string version = "1.0";
        [Description ( "" )]
        [Category ( "04" )]
        public string Version { get { return version; } set { Validate.SetIfDecimal ( ref version, value ); } }

        private SerializableDictionary<string, string[]> thumbnailResultsDictionary = new SerializableDictionary<string, string[]>();
        [Editor ( typeof ( UiThumbnailChooser ), typeof ( UITypeEditor ) )]
        public SerializableDictionary<string, string[]> Thumbnails { get { return thumbnailResultsDictionary; } set { thumbnailResultsDictionary = value; } }

        /// <summary>
        /// Factory to make a derived type based on the profileid passed in
        /// </summary>
        /// <param name="profileId"></param>
        /// <returns></returns>
        public static ObjectOptionsBase GetObjectOptions(string profileId)
        {
            switch (profileId)
            {
                case "Prop":
                    return new FurnitureObjectOptions();
                case "Char":
                    return new CharCompObjectOptions();
                default:
                    return new DefaultObjectOptions();
            }
        }

        /// <summary>
        /// Loads the standard header component data into the options.
        /// </summary>
        /// <param name="obj">The object (read from desc xml) to read from.</param>
        public void LoadHeader(MHO.IObjectDef obj)
        {
            // Every header field goes through its validating setter, so a value the setter rejects
            // leaves the previous value in place.
            Uuid = obj.Uuid.ToString();
            Author = ( string ) obj.GetComponent ( "header" ).GetData ( "author" );
            Description = ( string ) obj.GetComponent ( "header" ).GetData ( "description" );
            Name = ( string ) obj.GetComponent ( "header" ).GetData ( "name" );
            Version = ( string ) obj.GetComponent ( "header" ).GetData ( "object_version" );
        }

        /// <summary>
        /// Saves the standard header component data to the object.
        /// </summary>
        /// <param name="obj">Def object to be updated.</param>
        public void SaveHeader(MHO.IObjectDef obj)
        {
            MHO.ObjectComponent header = obj.GetComponent("header");
            header.SetValue("name", Name);
            header.SetValue("object_version", Version);
            header.SetValue("author", Author); ;
            header.SetValue("description", Description);
        }

        /// <summary>
        /// Called from the export utility after filenames and versions have been determined, but before they are saved  to a file
        /// </summary>
        /// <param name="ee"></param>
        public void InferHeaderDefaults(ExportEnvironment ee)
        {
            // Only empty fields are filled, so values loaded from an existing descriptor or typed
            // by the user are kept. The Description branch keeps it empty.
            if (Author == "")
                Author = System.Windows.Forms.SystemInformation.UserName;
            if (Name == "")
                Name = ee.SourceFile;
            if (Version == "")
                Version = "1.0";
            if (Description == "")
                Description = "";
        }

        /// <summary>
        /// Saves the localised items for the name and the description
        /// </summary>
        /// <param name="obj"></param>
        public void SaveLocalisation(MHO.IObjectDef obj)
        {
            // Read the stored name before SaveHeader overwrites it; the old value is the key used
            // to find the existing localised item.
            string oldname = obj.GetComponent ( "header" ).GetData ( "name" ) as string;
            // The placeholder marks phrases still awaiting translation, e.g. Name "Chair" gives
            // "*Not Localised* Chair".
            SaveLocalisedItem(obj, oldname, Name, "*Not Localised* " + Name);
            // An empty description gets no localised item.
            if (Description != "")
            {
                string olddesc = obj.GetComponent ( "header" ).GetData ( "description" ) as string;
                SaveLocalisedItem(obj, olddesc, Description, "*Not Localised* " + Description);
            }
        }

        private void SaveLocalisedItem(MHO.IObjectDef obj, string oldRef, string newRef, string defaultLocalisedString)
        {
            // If no item has the old reference, a new one is made under the new reference.
            // Otherwise only its reference is renamed and the phrases already there are kept.
            MHO.ObjectLocalisedItem item = obj.GetLocalisedItem(oldRef);
            if (item == null)
            {
                item = obj.CreateLocalisedItem(newRef);
                obj.AddLocalisedItem(item);
                // The keys are copied first because setting phrases while enumerating Phrases.Keys
                // would change the collection being enumerated.
                List<string> EmptyKeys = new List<string>();
                foreach (string lang in item.Phrases.Keys)
                    EmptyKeys.Add(lang);
                foreach (string key in EmptyKeys)
                {
                    if (key != "REF") //don't fill in reference
                        item.SetLocalisedPhrase(key, defaultLocalisedString);
                }
            } else
                item.SetReference ( item.Reference, newRef );
        }

        private void CreateLocalisationItem(MHO.IObjectDef obj, string item)
        {
        }

        /// <summary>
        /// Saves the thumbnail image files generated during the export process
        /// as metadata in the object descriptor file.
        /// </summary>
        /// <param name="obj">Def object to be updated.</param>
        public void SaveThumbnails(MHO.IObjectDef obj)
        {
            // Each entry must hold at least three paths in the order small, large, maker; a
            // shorter array throws IndexOutOfRangeException.
            foreach (string language in thumbnailResultsDictionary.Keys)
            {
                obj.Odc.GetLanguageData(language).SmallImage = thumbnailResultsDictionary[language][0];
                obj.Odc.GetLanguageData(language).LargeImage = thumbnailResultsDictionary[language][1];
                obj.Odc.GetLanguageData(language).MakerImage = thumbnailResultsDictionary[language][2];
            }
        }

        /// <summary>
        /// Attempts to resolve the UUID of the object by searching for objects that use
        /// the first of the given resources.  This allows us to update an existing object.
        /// </summary>
        /// <param name="resourcesUsed"></param>
        /// <param name="projectRoot"></param>
        /// <param name="objectManager"></param>
        public void UpdateUuidByResources(List<string> resourcesUsed, string projectRoot, MHO.ObjectManager objectManager)
        {
            // The finder searches by the first resource only, so resourcesUsed must not be empty.
            string loc = projectRoot + "/Build/Objects/object.db";
            MHSearch.Finder finder = MHSearch.Finder.Create(false);
            if (finder != null)
            {
                string firstResource = resourcesUsed[0];
                finder.SearchFilters.Add(new MHSearch.ResourceFilter(firstResource));
                finder.FindObjectInfos();
                // Reset first so a failed search never keeps a previously found id.
                Uuid = NEW_OBJECT_ID;
                if (finder.ObjectInfoList.Count == 1)
                {
                    Uuid = finder.ObjectInfoList[0].Uuid.ToString();
                }
                else if (finder.ObjectInfoList.Count > 1)
                {
                    string choices = "";
                    foreach (MHSearch.ObjectInfo objectInfo in finder.ObjectInfoList)
                    {
                        choices = choices + objectInfo.Uuid + " \t" + objectInfo.Name + "\n";
                    }

                    // With several matches the first one found is taken.
                    Uuid = finder.ObjectInfoList[0].Uuid.ToString();
                }
            }
        }

        /// <summary>
        /// This method saves all of the options to a file using XML serialization.
        /// </summary>
        /// <param name="filename">The name of the file to save the serialized data to.</param>
        public void WriteObjectToFile(string filename)
        {
            // Serialization<T> is built for the runtime type so the derived class's own properties
            // are serialized too; the static methods ignore the target passed to Invoke.
            MethodInfo method = typeof(Serialization<>).MakeGenericType(this.GetType()).GetMethod("WriteObjectToFile");
            method.Invoke(this, new object[] {filename, this});
        }
        /// <summary>
        /// This method reads an ObjectOptions from a file
        /// </summary>
        public ObjectOptionsBase LoadObjectFromFile(string filename)
        {
            MethodInfo method = typeof(Serialization<>).MakeGenericType(this.GetType()).GetMethod("LoadObjectFromFile");
            return (ObjectOptionsBase)method.Invoke(this, new object[]{filename}); 
        }

        public string WriteObjectToString()
        {
            MethodInfo method = typeof(Serialization<>).MakeGenericType(this.GetType()).GetMethod("ObjToString");
            return (string)method.Invoke(this, new object[] { this });
        }

        public ObjectOptionsBase LoadObjectFromString(string xml)
        {
            MethodInfo method = typeof(Serialization<>).MakeGenericType(this.GetType()).GetMethod("StringToObj");
            return (ObjectOptionsBase)method.Invoke(this, new object[]{xml});
        }



        public void LoadThumbnails(MHO.IObjectDef objectDef)
        {
            foreach (MHO.OdcData languageBlock in objectDef.Odc.OdcData) //load thumbnails
            {
                // Missing images become "" so every language entry always holds three strings, as
                // SaveThumbnails expects.
                string[] thumbs = new string[3] { languageBlock.SmallImage, languageBlock.LargeImage, languageBlock.MakerImage };
                for (int i = 0; i < 3; i++) { if (thumbs[i] == null) { thumbs[i] = ""; } }

                // Loading again replaces the entry for a language instead of throwing on a
                // duplicate key.
                if (!this.Thumbnails.ContainsKey(languageBlock.Language))
                    this.Thumbnails.Add(languageBlock.Language, thumbs);
                else
                    this.Thumbnails[languageBlock.Language] = thumbs;
            }
        }

        public abstract void LocaliseComponent();
        public abstract void DelocaliseComponent();
        public abstract void LoadComponent(MHO.IObjectDef obj);
        public abstract void SaveComponent(MHO.IObjectDef obj, XmlElement docElement, ExportEnvironment env);
        public abstract void InferComponentDefaults(ExportEnvironment ee);
        public abstract List<string> GetResources(ExportEnvironment ee);
        public abstract List<string> GetResources(XmlElement docElement);
        public abstract void UpdateMetadata(MHO.IObjectDef obj);
    }
}
