using System.Drawing;
using Home.Object.Controls.Properties;

namespace Home.Object.Controls.ObjectListEditor
{
    /// <summary>What is to be done with an object when the edits are committed (Revert: undo the mark).</summary>
    public enum EditType
    {
        None,
        New,
        Edit,
        Delete,
        Revert
    }

    /// <summary>A note on an object: a fix made for the user to check, or a problem for the user to fix.</summary>
    public enum ExtraInfoType
    {
        None,
        ManualFix,
        Problem
    }

    /// <summary>One object in an EditManager's list, with its mark and note; the grid binds to its properties.</summary>
    public class Edit
    {
        public const int THUMBNAIL_SIZE = 64;

        public Edit(Uuid uuid)
        {
            Uuid = uuid;
            Action = EditType.None;
            ExtraInfoType = ExtraInfoType.None;
            ExtraInfo = "";
        }

        public Uuid Uuid { get; private set; }

        public EditType Action { get; set; }

        public string ExtraInfo { get; set; }

        public ExtraInfoType ExtraInfoType { get; set; }

        public string Name
        {
            get { return SafeObjectAccess.SafeGetLocalisedNameString(ObjectManager.Instance.GetObject(Uuid), ""); }
        }

        public Image Thumbnail
        {
            get { return SafeObjectAccess.GetSmallThumbnail(ObjectManager.Instance.GetObject(Uuid)); }
        }

        public Image ExtraInfoTypeImage
        {
            get
            {
                switch (ExtraInfoType)
                {
                    case ExtraInfoType.ManualFix: return Resources.Warning16;
                    case ExtraInfoType.Problem: return Resources.Error16x16;
                    default: return Resources.None;
                }
            }
        }
    }
}
