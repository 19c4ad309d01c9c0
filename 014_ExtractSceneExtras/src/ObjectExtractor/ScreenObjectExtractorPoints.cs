using Pridaren.VectorMath;
using ExtractSceneExtras.Extensions;

namespace ExtractSceneExtras.ObjectExtractor
{
    partial class ScreenObjectExtractor
    {
        /// <summary>
        /// Turns a screen node's mesh arrays into its four corner positions, in the order GetOrder
        /// gives. Each index group is three long (position, normal, map1), the map index last.
        /// </summary>
        static Vec3F[] ProcessPoints(string type, string szIndices, string szPositions, string szMap)
        {
            int[] indices = Conversions.StringToIntArray(szIndices);
            float[] positions = Conversions.StringToFloatArray(szPositions);
            int[] order = GetOrder(type, indices, 3, Conversions.StringToFloatArray(szMap));
            Vec3F[] corners = new Vec3F[4];
            for (int i = 0; i < 4; i++)
            {
                corners[i] = new Vec3F(positions[order[i] * 3], positions[order[i] * 3 + 1], positions[order[i] * 3 + 2]);
            }
            return corners;
        }
    }
}
