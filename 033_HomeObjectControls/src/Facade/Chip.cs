/*
 * Shows a thumbnail picture inside a fixed-size chip frame, with a caption. The control is a Label
 * whose Image is rebuilt by the static GetChipified whenever ThumbnailImage is assigned.
 * GetChipified draws a half-size copy of the picture, puts the chip resource over it and writes
 * the caption near the bottom.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using Home.Object.Controls.FacadeTable;
using Home.Object.Controls.Properties;

namespace Home.Object.Controls.Facade
{
    /// <summary>
    /// Summary description for Chip.
    /// </summary>
    public partial class Chip : Label
    {
        private Image m_thumbnailImage = new Bitmap( 64, 64 );
        private string m_thumbnailName = "";

        public Image ThumbnailImage
        {
            get
            {
                return m_thumbnailImage;
            }
            set
            {
                m_thumbnailImage = value;
                Image = GetChipified( value, m_thumbnailName );
            }
        }

        public string ThumbnailName
        {
            get
            {
                return m_thumbnailName;
            }
            set
            {
                // Only stores the name and does not redraw, so set ThumbnailName before
                // ThumbnailImage or the old caption stays on the chip.
                m_thumbnailName = value;
            }
        }

        public Chip()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Minimum and maximum are both the chip resource's size, so layout can never stretch
            // or shrink the control.
            this.MinimumSize = Resources.Chip.Size;
            this.MaximumSize = Resources.Chip.Size;

            // Goes through the ThumbnailImage setter, so the placeholder is chipified with the
            // empty caption.
            ThumbnailImage = Object.SafeObjectAccess.GetThumbnailNotFoundBitmap();
            this.Text = "";
        }

        public static Image GetChipified( Image pic, string text )
        {
            Bitmap thumb = new Bitmap( pic );
            Bitmap chip = new Bitmap( Resources.Chip );

            Bitmap composite = new Bitmap( chip.Width, chip.Height );
            Graphics g = Graphics.FromImage( composite );
            g.TextRenderingHint = TextRenderingHint.AntiAlias;

            g.ResetTransform();
            // Centres the half-scaled thumbnail horizontally using integer division: a 70-wide
            // chip and a 64-wide thumbnail give (70 - 32) / 2 = 19.
            float x = ( ( chip.Width - thumb.Width / 2 ) / 2 );
            g.TranslateTransform( x, 0 );
            g.ScaleTransform( 0.5f, 0.5f );
            g.DrawImage( thumb, 0, 0 );

            g.ResetTransform();
            // The chip is drawn after the thumbnail, so it sits on top of it.
            g.DrawImage( chip, 0, 0 );

            g.ResetTransform();
            Font font = new System.Drawing.Font( "Calibri", 6, FontStyle.Bold );
            Brush textBrush = new System.Drawing.SolidBrush( System.Drawing.Color.FromArgb( 255, 255, 255, 255 ) );
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // The caption is centred on the fixed point (35, 63) in chip pixels, in white 6-point
            // bold.
            g.DrawString( text, font, textBrush, new PointF( 35, 63 ), sf );

            sf.Dispose();
            textBrush.Dispose();
            font.Dispose();
            g.Dispose();
            chip.Dispose();
            thumb.Dispose();

            // The caller owns the returned bitmap; the input picture is copied, not disposed.
            return composite;
        }
    }
}
