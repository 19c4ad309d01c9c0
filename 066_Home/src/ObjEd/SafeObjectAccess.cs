using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace Home.Object
{
    /// <summary>
    /// Reads and writes an object's values without throwing when a part is missing: a getter
    /// gives its default, a setter on a missing part does nothing. The Force members make the
    /// part first. Names are read and written in English (en-GB) through the header's "name"
    /// reference.
    /// </summary>
    public static partial class SafeObjectAccess
    {
        private const string kLanguage = "en-GB";
        private const int kThumbnailSize = 64;

        public static string SafeGetComponentString(ObjectComponent component, string name, string defaultValue)
        {
            string value = (component == null) ? null : component.GetData(name) as string;
            return value ?? defaultValue;
        }

        public static void SafeSetComponentString(ObjectComponent component, string name, string value)
        {
            if (component != null)
                component.SetValue(name, value);
        }

        public static string SafeGetMetaDataString(ObjectMetadata metadata, string name, string defaultValue)
        {
            string value = (metadata == null) ? null : metadata.GetData(name);
            return value ?? defaultValue;
        }

        public static void SafeSetMetaDataString(ObjectMetadata metadata, string name, string value)
        {
            if (metadata != null)
                metadata.SetData(name, value);
        }

        public static string SafeGetBagString(ObjectBag bag, string name, string defaultValue)
        {
            object value;
            if (bag == null || !bag.TryGetValue(name, out value) || !(value is string))
                return defaultValue;
            return (string)value;
        }

        public static void SafeSetBagString(ObjectBag bag, string name, string value)
        {
            if (bag != null)
                bag[name] = value;
        }

        public static string SafeGetResourceFile(IObjectDef objectDef, string name, string defaultValue)
        {
            ObjectLocalResource resource = (objectDef == null) ? null : objectDef.GetResource(name) as ObjectLocalResource;
            return (resource == null) ? defaultValue : resource.File;
        }

        public static void SafeSetResourceFile(IObjectDef objectDef, string name, string file)
        {
            ObjectLocalResource resource = (objectDef == null) ? null : objectDef.GetResource(name) as ObjectLocalResource;
            if (resource != null)
                resource.File = file;
        }

        /// <summary>Sets the file of the local resource called name, making it with this type when absent.</summary>
        public static void ForceSetResource(IObjectDef objectDef, string name, string type, string file)
        {
            ObjectLocalResource resource = objectDef.GetResource(name) as ObjectLocalResource;
            if (resource == null)
            {
                resource = new ObjectLocalResource(name, type, file, false);
                objectDef.AddLocalResource(resource);
            }
            resource.File = file;
        }

        /// <summary>Removes the resources of this type whose names match the pattern.</summary>
        public static void RemoveResources(IObjectDef objectDef, string type, string namePattern)
        {
            foreach (ObjectResource resource in new List<ObjectResource>(objectDef.GetResources(type)))
            {
                if (Regex.IsMatch(resource.Name, namePattern))
                    objectDef.RemoveResource(resource);
            }
        }

        public static ObjectComponent ForceGetComponent(IObjectDef objectDef, string type)
        {
            ObjectComponent component = objectDef.GetComponent(type);
            if (component == null)
            {
                component = objectDef.CreateComponent(type);
                objectDef.AddComponent(component);
            }
            return component;
        }

        public static string SafeGetLocalisedString(string reference, IObjectDef objectDef, string defaultValue)
        {
            ObjectLocalisedItem item = (objectDef == null || reference == null) ? null : objectDef.GetLocalisedItem(reference);
            string phrase = (item == null) ? null : item.GetLocalisedPhrase(kLanguage);
            return string.IsNullOrEmpty(phrase) ? defaultValue : phrase;
        }

        public static string SafeGetLocalisedNameString(IObjectDef objectDef, string defaultValue)
        {
            return SafeGetLocalisedString(GetNameReference(objectDef), objectDef, defaultValue);
        }

        /// <summary>
        /// Sets the English name; an object whose header has no name reference gets one (its uuid
        /// with a "_name" suffix) and its localised item.
        /// </summary>
        public static void SafeSetLocalisedNameString(IObjectDef objectDef, string value)
        {
            if (objectDef == null)
                return;
            string reference = GetNameReference(objectDef);
            if (string.IsNullOrEmpty(reference))
            {
                reference = objectDef.Uuid.ToString() + "_name";
                ForceGetComponent(objectDef, "header").SetValue("name", reference);
            }
            ObjectLocalisedItem item = objectDef.GetLocalisedItem(reference);
            if (item == null)
            {
                item = objectDef.CreateLocalisedItem(reference);
                objectDef.AddLocalisedItem(item);
            }
            item.SetLocalisedPhrase(kLanguage, value);
        }

        /// <summary>True when the name has a phrase in every supported language but English.</summary>
        public static bool IsObjectLocalised(IObjectDef objectDef)
        {
            string reference = GetNameReference(objectDef);
            ObjectLocalisedItem item = (reference == null) ? null : objectDef.GetLocalisedItem(reference);
            if (item == null)
                return false;
            foreach (string lang in ObjectLocalisedItem.SupportedLanguages)
            {
                if (lang != kLanguage && string.IsNullOrEmpty(item.GetLocalisedPhrase(lang)))
                    return false;
            }
            return true;
        }

        /// <summary>The English small image of the object's catalogue data, or the not-found image.</summary>
        public static Image GetSmallThumbnail(IObjectDef objectDef)
        {
            OdcData data = (objectDef == null || objectDef.Odc == null) ? null : objectDef.Odc.GetLanguageData(kLanguage);
            string file = (data == null) ? null : data.SmallImage;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return GetThumbnailNotFoundBitmap();
            try
            {
                using (Image image = Image.FromFile(file))
                    return new Bitmap(image);
            }
            catch (Exception)
            {
                return GetThumbnailNotFoundBitmap();
            }
        }

        public static Bitmap GetThumbnailNotFoundBitmap()
        {
            Bitmap bitmap = new Bitmap(kThumbnailSize, kThumbnailSize);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.LightGray);
                g.DrawLine(Pens.Gray, 0, 0, kThumbnailSize - 1, kThumbnailSize - 1);
                g.DrawLine(Pens.Gray, kThumbnailSize - 1, 0, 0, kThumbnailSize - 1);
            }
            return bitmap;
        }

        private static string GetNameReference(IObjectDef objectDef)
        {
            ObjectComponent header = (objectDef == null) ? null : objectDef.GetComponent("header");
            return (header == null) ? null : header.GetData("name") as string;
        }
    }
}
