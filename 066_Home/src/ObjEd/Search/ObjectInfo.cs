/*
 * Summarises one object for search results (uuid, display name, thumbnail and metadata lookup) and
 * can be built from three different sources. Thumbnails load from disk once the build-root marker
 * is resolved against the build folder, falling back to a bundled not-found image. Name prefers
 * the en-GB language data of an Odc when present, otherwise the stored name. Metadata lookups use
 * the converted list when one was built, and otherwise the ObjectMetadata object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;


namespace Home.Object.Search
{
    public class ObjectInfo
    {
        private Uuid m_uuid;
        private string m_name = "";
        private Image m_thumbnail;
        private Odc m_odc;
        private ObjectMetadata m_metadata;
        private List<ObjectMetadataItem> m_metadataList;

        public ObjectInfo(Odc odc, ObjectMetadata metadata)
        {
            this.m_odc = odc;
            this.m_metadata = metadata;
            this.m_uuid = new Uuid(m_odc.Uuid);
            // Only the en-GB language data supplies the thumbnail; m_name stays empty because Name
            // reads the Odc directly.
            OdcData odcd = m_odc.GetLanguageData("en-GB");
            if (odcd != null && odcd.SmallImage != null)
            {
                String path = ThumbnailResults.RemoveBuildRootMarker(odcd.SmallImage, ObjectManager.BuildFolder);
                // A missing file falls back to the placeholder instead of reaching Image.FromFile.
                m_thumbnail = File.Exists(path) ? Image.FromFile(path) : Properties.Resources.thumb_not_found;
            }
            else
            {

                m_thumbnail = Properties.Resources.thumb_not_found;
            }
        }

        public ObjectInfo(IObjectDef o, Image thumbnail)
        {
            this.m_uuid = o.Uuid;
            ObjectComponent header = o.GetComponent("header");
            if (header == null)
            {
                // Objects without a header component get a fixed placeholder name.
                m_name = "Unknown name";
            }
            else
            {
                m_name = header.GetData("name").ToString();
            }

            m_thumbnail = thumbnail;
        }

        public ObjectInfo(Home.ObjectDB.HomeOdcData odc, List<Home.ObjectDB.HomeMetadata> meta)
        {
            m_uuid = new Uuid(odc.UID);
            m_name = odc.Name;

            // The marker-removed path is computed twice, once for the existence test and once for
            // loading.
            if (odc.SmallImagePath != null && odc.SmallImagePath != "" && File.Exists(ThumbnailResults.RemoveBuildRootMarker(odc.SmallImagePath, ObjectManager.BuildFolder)))
            {
                m_thumbnail = Image.FromFile(ThumbnailResults.RemoveBuildRootMarker(odc.SmallImagePath, ObjectManager.BuildFolder));
            }
            else
            {
                m_thumbnail = Properties.Resources.thumb_not_found;
            }

            if (meta != null)
            {
                m_metadataList = new List<ObjectMetadataItem>();
                foreach (Home.ObjectDB.HomeMetadata item in meta)
                {
                    // Each HomeMetadata's Type becomes the lookup key and its Name becomes the
                    // value.
                    ObjectMetadataItem tmp=new ObjectMetadataItem();
                    tmp.Name=item.Type;
                    tmp.Value=item.Name;
                    m_metadataList.Add(tmp);
                }
            }
        }

        public Uuid Uuid
        {
            get { return m_uuid; }
        }

        public string Name
        {
            get 
            {
                // Falls back to m_name when there is no Odc or no en-GB data; for an object built
                // from an Odc that is an empty string.
                if (m_odc != null && m_odc.GetLanguageData("en-GB") != null)
                {
                    return m_odc.GetLanguageData("en-GB").Name;
                }
                else
                {
                    return m_name;
                }
            }
        }

        public Image Thumbnail
        {
            get { return m_thumbnail; }
        }

        /// <summary>
        /// Returns the first item whose Name matches. When the list exists but has no match, the
        /// result is null and m_metadata is not consulted.
        /// </summary>
        public string GetMetadataItem(string name)
        {
            if (m_metadataList != null)
            {
                foreach (ObjectMetadataItem item in m_metadataList)
                {
                    if (item.Name == name)
                    {
                        return item.Value;
                    }
                }
            }
            else if (m_metadata != null)
            {
                return m_metadata.GetData(name);
            }

            return null;
        }
    }
}
