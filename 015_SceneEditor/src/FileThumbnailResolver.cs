/*
 * Supplies thumbnail images for assets whose source path ends in one of four fixed extensions. The
 * two arrays are parallel: the extension at index i selects the image path at index i. CanResolve
 * decides whether an asset qualifies. Resolve repeats the extension match on the path from
 * ThumbnailService and loads the image from disk.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Pridaren.Dom.Rendering;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors;
using Pridaren.Dom.Internal;
using Pridaren.Games.Editors;
using IAsset = Pridaren.Games.Editors.IAsset;

#endregion


namespace SceneEditor
{
    public class FileThumbnailResolver : IThumbnailResolver
    {
        /// <summary>
        /// Order matters: each entry lines up by index with m_thumbnails, so adding an extension
        /// needs a matching image entry at the same position.
        /// </summary>
        string[] m_extensions = new string[] { "probe", "hkx", "bnk", "mp3" };
        string[] m_thumbnails = new string[] { 
            @"Thumbnails\probe_file.png",
            @"Thumbnails\collision_file.png",
            @"Thumbnails\sound_bank.png",
            @"Thumbnails\sound_bank.png"
            };

        public bool CanResolve( IAsset asset )
        {
            DomUri uri = asset.SourceUri;

            if ( uri == null )
                return false;
            string extension = (uri.InternalUri).OriginalString;

            // The match is on the end of the raw URI string and is case-sensitive here, so
            // "a.probe" matches and "a.PROBE" does not.
            foreach ( string ext in m_extensions )
            {
                if ( extension.EndsWith( ext ) )
                {
                    return true;
                }
            }

            return false;
        }

        public Image Resolve( IAsset asset )
        {
            string imagePath = null;
            string uriString = ThumbnailService.GetAssetPath( asset );
            // The loop does not stop at the first hit, so when more than one extension matches,
            // the last one in the array decides the image.
            for ( int i = 0; i < m_extensions.Length; i++ )
            {
                if ( uriString.EndsWith( m_extensions[ i ], StringComparison.InvariantCultureIgnoreCase ) )
                {
                    imagePath = Path.Combine( PathUtilities.GetSceneEditorResources(), m_thumbnails[ i ] );
                }
            }
            if ( imagePath != null )
            {
                // If the resources path is already absolute, Path.Combine returns it unchanged and
                // StartupPath has no effect.
                imagePath = Path.Combine( Application.StartupPath, imagePath );
                try
                {
                    return Image.FromFile( imagePath );
                }
                catch
                {
                    MessageBox.Show( "Couldn't load thumbnail image: " + imagePath );
                    return null;
                }
            }

            return null;
        }
    }

}
