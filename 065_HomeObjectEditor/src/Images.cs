/*
 * Names the source-control images and registers the matching embedded bitmaps with an image
 * service. Each property returns a fixed key, and Init registers the resource of the same name
 * under that key, so other code can ask the service for these images by name once Init has run.
 */
using Pridaren.Editors.Services;
using System.Windows.Forms;

namespace Home.ObjectEditor
{
    public class Images
    {
        static public string SourceControlAdd { get { return "SourceControlAdd"; } }
        static public string SourceControlCheckOut { get { return "SourceControlCheckOut"; } }
        static public string SourceControlCheckIn { get { return "SourceControlCheckIn"; } }
        static public string SourceControlLock { get { return "SourceControlLock"; } }
        static public string SourceControlRefresh { get { return "SourceControlRefresh"; } }
        static public string SourceControlRevert { get { return "SourceControlRevert"; } }
        static public string SourceControlWarning { get { return "SourceControlWarning"; } }

        /// <summary>
        /// Registers each of the seven keys once, each with its own bitmap from the project
        /// resources.
        /// </summary>
        static public void Init(IImageService iis)
        {
            iis.RegisterImage(SourceControlAdd, Properties.Resources.SourceControlAdd);
            iis.RegisterImage(SourceControlCheckOut, Properties.Resources.SourceControlCheckOut);
            iis.RegisterImage(SourceControlCheckIn, Properties.Resources.SourceControlCheckIn);
            iis.RegisterImage(SourceControlRefresh, Properties.Resources.SourceControlRefresh);
            iis.RegisterImage(SourceControlRevert, Properties.Resources.SourceControlRevert);
            iis.RegisterImage(SourceControlLock, Properties.Resources.SourceControlLock);
            iis.RegisterImage(SourceControlWarning, Properties.Resources.SourceControlWarning);
        }
    }

}
