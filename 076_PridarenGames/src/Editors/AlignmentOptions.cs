/*
 * Holds the user's alignment choices: which axes to copy for position, orientation and scale, how
 * the source and target reference points are computed, and whether surface normals drive
 * orientation.
 */
namespace Pridaren.Games.Editors
{
    public class AlignmentOptions
    {
        public ConstraintAxes PositionAxes;
        public PositionCalculation SourcePosition;
        public PositionCalculation TargetPosition;
        public ConstraintAxes OrientationAxes;
        public bool UseSourceNormal;
        public bool UseTargetNormal;
        public ConstraintAxes ScaleAxes;

        public AlignmentOptions()
        {
        }

        /// <summary>
        /// Copies every field, so Align can clear the normal flags for one source without touching
        /// the caller's options.
        /// </summary>
        public AlignmentOptions(AlignmentOptions source)
        {
            PositionAxes = source.PositionAxes;
            SourcePosition = source.SourcePosition;
            TargetPosition = source.TargetPosition;
            OrientationAxes = source.OrientationAxes;
            UseSourceNormal = source.UseSourceNormal;
            UseTargetNormal = source.UseTargetNormal;
            ScaleAxes = source.ScaleAxes;
        }
    }
}
