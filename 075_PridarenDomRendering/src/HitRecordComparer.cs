/*
 * Orders hit records by ascending ZMin, so sorting with it puts the smallest ZMin first.
 */
namespace Pridaren.Dom.Rendering {
    public class HitRecordComparer : System.Collections.Generic.IComparer<HitRecord> {
        #region IComparer<HitRecord> 成员

        public int Compare( HitRecord a, HitRecord b ) {
            if ( a.ZMin < b.ZMin ) {
                return -1;
            }
            else if ( a.ZMin > b.ZMin ) {
                return 1;
            }
            else {
                // Equal ZMin values compare as zero, so a sort that is not stable may leave tied
                // records in any order.
                return 0;
            }
        }

        #endregion
    }
}
