/*
 * Header panel showing an object's localised name, its uuid and a 64×64 thumbnail. Attach
 * subscribes to the header component's Changed event and to each OdcData's SmallImageChanged
 * event, so the name and thumbnail redraw when that data changes. The Disposed handler removes the
 * same subscriptions, so the object's events stop calling into a discarded control. Clicking the
 * thumbnail opens the thumbnail editor and then redraws the image.
 */
using System;
using System.Windows.Forms;
using Home.Object;
using Home.Dcc.Object;
using Home.Editors;

namespace Home.Object.Controls.Facade
{
    public partial class SummaryFacade : UserControl, IObjectFacade
    {
        IObjectDef objectDef;

        public SummaryFacade()
        {
            InitializeComponent();
            this.Disposed += new EventHandler(SummaryFacade_Disposed);
        }

        /// <summary>
        /// Skips unsubscribing when Attach never set objectDef. Removing a newly built delegate
        /// works because delegates with the same target and method compare equal.
        /// </summary>
        private void SummaryFacade_Disposed(object sender, EventArgs e)
        {
            if (objectDef == null)
                return;

            objectDef.GetComponent("header").Changed -= new ObjectComponent.ComponentChangedHandler(SummaryFacade_Changed);

            foreach (OdcData data in objectDef.Odc.OdcData)
            {
                data.SmallImageChanged -= new OdcData.SmallImageChangedHandler(odcData_SmallImageChanged);
            }
        }

        #region IObjectFacade Members

        void IObjectFacade.Attach(Uuid uuid, SceneInfo sceneInfo)
        {
            this.objectDef = ObjectManager.Instance.GetObject(uuid);

            objectDef.GetComponent("header").Changed += new ObjectComponent.ComponentChangedHandler(SummaryFacade_Changed);

            // A failed name lookup, such as a missing header name or localisation, shows fallback
            // text instead of aborting the rest of Attach.
            try
            {
                RefreshName();
            }
            catch (Exception)
            {
                label1.Text = "No name found";
            }
            
            RefreshUuid();
            RefreshThumbnail();

            foreach (OdcData data in objectDef.Odc.OdcData)
            {
                data.SmallImageChanged += new OdcData.SmallImageChangedHandler(odcData_SmallImageChanged);
            }
        }

        private void odcData_SmallImageChanged(OdcData odcData)
        {
            RefreshThumbnail();
        }

        void SummaryFacade_Changed(object sender, ComponentEventArgs e)
        {
            try
            {
                RefreshName();
            }
            catch (Exception)
            {
                label1.Text = "No name found";
            }
        }
        #endregion



        private void RefreshName()
        {
            label1.Text = ThumbnailHelper.GetLocalisedName(objectDef);
        }

        private void RefreshUuid()
        {
            uuidLabel.Text = this.objectDef.Uuid.ToString();
        }

        private void RefreshThumbnail()
        {
            // GetThumbnailBitmap returns a new bitmap on each call and falls back to a placeholder
            // image when loading fails.
            this.thumbLabel.Image = ThumbnailHelper.GetThumbnailBitmap(objectDef, 64, 64);
        }

        private void thumbLabel_Click(object sender, EventArgs e)
        {
            ThumbnailHelper.LaunchThumbnailEditor(objectDef);
            // Redraws after the editor closes, whether or not the user confirmed.
            RefreshThumbnail();
        }

    }
}
