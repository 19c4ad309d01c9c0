/*
 * Static helpers used by the summary facade. They look up an object's en-GB name, find the small
 * thumbnail path for a language, build a resized thumbnail bitmap, and run the thumbnail editor
 * dialog, which writes the chosen image paths back into the object's Odc data.
 */
using System;
using System.Windows.Forms;
using Home.Dcc.Object;
using Home.Object;
using Home.Object.Controls.Properties;
using System.Drawing;

namespace Home.Object.Controls.Facade
{
    public class ThumbnailHelper
    {
        /// <summary>
        /// Reads the name reference from the header component and resolves it to its en-GB phrase;
        /// the callers catch any failure.
        /// </summary>
        public static string GetLocalisedName(IObjectDef objectDef)
        {
            string locNameRef = objectDef.Components["header"].GetData("name") as string;

            string name = objectDef.GetLocalisedItem(locNameRef).GetLocalisedPhrase("en-GB");

            return name;
        }

        /// <summary>
        /// Returns the SmallImage of the first OdcData entry whose Language equals lang, or null if
        /// no entry matches.
        /// </summary>
        public static string GetSmallThumbnailPath(IObjectDef _objectDef, string lang)
        {
            foreach (OdcData data in _objectDef.Odc.OdcData)
            {
                if (lang == data.Language)
                {
                    return data.SmallImage;
                }
            }
            return null;
        }

        /// <summary>
        /// Any exception while loading, such as a missing language entry or an unreadable file,
        /// keeps the not-found resource as the source. The source is stretched to width×height, so
        /// a 256×128 file drawn at 64×64 loses its aspect ratio.
        /// </summary>
        public static Bitmap GetThumbnailBitmap(IObjectDef objectDef, int width, int height)
        {
            Bitmap origImage = Resources.thumb_not_found;
            Bitmap loadedImage = null;

            try
            {
                string imgPath = GetSmallThumbnailPath(objectDef, "en-GB");

                loadedImage = new Bitmap(imgPath);
                origImage = loadedImage;
            }
            catch (Exception) { }

            Bitmap resizedImage = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(resizedImage);

            g.DrawImage(origImage, 0, 0, width, height);

            // The bitmap loaded from file is released once it has been drawn, because the returned
            // image is a separate bitmap; the placeholder resource is not disposed here.
            if (loadedImage != null)
            {
                loadedImage.Dispose();
            }

            return resizedImage;
        }

        /// <summary>
        /// Nothing changes unless the dialog returns OK. With "apply to all languages", every
        /// language entry gets the image paths of the selected language. Otherwise only the
        /// selected language's entry is updated, or none if that language has no entry. Dirty is
        /// set whenever an entry is written.
        /// </summary>
        public static void LaunchThumbnailEditor(IObjectDef objectDef)
        {
            Odc odcComponent = objectDef.Odc;

            ThumbnailResults thumbnailResults = new ThumbnailResults(odcComponent);
            ThumbnailForm form = new ThumbnailForm(ThumbnailForm.GameObjectType.kObject, thumbnailResults);

            if (form.ShowDialog() == DialogResult.OK)
            {
                string language = form.SelectedLanguage;

                if (form.ApplyToAllLanguages)
                {
                    foreach (OdcData data in odcComponent.OdcData)
                    {
                        data.SmallImage = thumbnailResults.GetSmallImagePath(language);
                        data.LargeImage = thumbnailResults.GetLargeImagePath(language);
                        data.MakerImage = thumbnailResults.GetMakerImagePath(language);

                        odcComponent.Dirty = true;
                    }
                }
                else
                {
                    OdcData odcLanguageData = odcComponent.GetLanguageData(language);

                    if (odcLanguageData != null)
                    {
                        odcLanguageData.SmallImage = thumbnailResults.GetSmallImagePath(odcLanguageData.Language);
                        odcLanguageData.LargeImage = thumbnailResults.GetLargeImagePath(odcLanguageData.Language);
                        odcLanguageData.MakerImage = thumbnailResults.GetMakerImagePath(odcLanguageData.Language);

                        odcComponent.Dirty = true;
                    }
                }
            }
        }
    }
}
