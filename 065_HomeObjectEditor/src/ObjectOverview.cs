/*
 * Shows a summary of one object: its localised name, uuid, description and a small thumbnail
 * image. SetObject looks up the object def for a uuid and takes its language data for the current
 * culture, falling back to "en-GB". If either the uuid or that data is null, the controls go back
 * to the placeholder state the constructor sets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Home.Core;
using Home.Object;

namespace Home.ObjectEditor
{
    public partial class ObjectOverview : UserControl
    {
        public ObjectOverview()
        {
            InitializeComponent();
            this.Text = ApplicationLocalisation.Instance.GetPhrase("ObjectOverviewTitle");
            ObjectNameLabel.Text = ApplicationLocalisation.Instance.GetPhrase("NoObjectName");
            DescriptionTextBox.Text = "";
            UuidTextBox.Text = "";
            ThumbnailPictureBox.Image = ObjectManager.ThumbnailNotFound;
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        public void SetObject(Uuid uuid)
        {
            OdcData data = null;

            if (uuid != null)
            {
                IObjectDef obj = ObjectManager.Instance.GetObject(uuid);
                data = obj.Odc.GetLanguageData(Config.Instance.CurrentCulture.Name);

                // For example, if the culture is "fr-FR" and the object has no French data, the
                // "en-GB" name and description are shown.
                if (data == null)
                    data = obj.Odc.GetLanguageData("en-GB");
            }

            if (data != null)
            {
                ObjectNameLabel.Text = data.Name;
                UuidTextBox.Text = uuid.ToString();
                DescriptionTextBox.Text = data.Description;

                // The thumbnail is loaded only when the path names an existing file; otherwise the
                // not-found image stays in place.
                if (data.SmallImage != null && System.IO.File.Exists(data.SmallImage))
                {
                    ThumbnailPictureBox.Image = Image.FromFile(data.SmallImage);
                }
                else
                {
                    ThumbnailPictureBox.Image = ObjectManager.ThumbnailNotFound;
                }
            }
            else
            {
                // This matches the constructor's empty state, so clearing the view and a fresh
                // control look the same.
                ObjectNameLabel.Text = ApplicationLocalisation.Instance.GetPhrase("NoObjectName");
                DescriptionTextBox.Text = "";
                UuidTextBox.Text = "";
                ThumbnailPictureBox.Image = ObjectManager.ThumbnailNotFound;
            }
        }
    }
}
