/*
 * Supplies localized UI strings for the prototype lister: each property reads its key from the
 * shared resource table and falls back to the English literal when the lookup returns null.
 */
namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Strings for PrototypeLister</summary>
    public partial class Localization
    {
        /// <summary>
        /// 'Prototypes'</summary>
        public static string Prototypes
        {
            get
            {
                return Resources.Instance.GetString("Prototypes") ?? "Prototypes";
            }
        }

        /// <summary>
        /// 'Edit Label'</summary>
        public static string EditLabel
        {
            get
            {
                return Resources.Instance.GetString("EditLabel") ?? "Edit Label";
            }
        }
    }
}
