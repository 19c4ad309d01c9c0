/*
 * Checks and collapses interleaved primitive indices, in which each vertex has BindingCount
 * consecutive indices, one per binding. IsVertexAlignedMesh reports whether every group repeats a
 * single index. BuildVertexAlignedIndexSet then keeps one index per group.
 */
using Pridaren.Dom;
using Pridaren.Games.Viewers;
using Pridaren.Pipelines.Geometry;

namespace Pridaren.Games.Viewers
{
    internal static class VertexArrayUtil
    {
        internal static bool IsVertexAlignedMesh(IPrimitiveSet primitives)
        {
            bool bResult = true;

            int[] vertexindices = primitives.PrimitiveIndices;
            // A set with no index array counts as not aligned.
            if (vertexindices == null)
                return false;
            int indicescount = vertexindices.Length;
            int bindcount = primitives.BindingCount;

            // Integer division counts only whole groups: with 3 bindings and 7 indices, two groups
            // are checked and the last index is ignored. An empty array gives no groups, so the
            // method returns true.
            for (int i = 0; i < indicescount / bindcount && bResult != false; i++)
            {
                int startidx = i * bindcount;
                int validx = vertexindices[startidx];
                for (int j = startidx + 1; j < startidx + bindcount; j++)
                {
                    if (validx != vertexindices[j])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        internal static bool BuildVertexAlignedIndexSet(IPrimitiveSet primitives)
        {
            int[] vertexindices = primitives.PrimitiveIndices;
            int indicescount = vertexindices.Length;
            int bindcount = primitives.BindingCount;
            // Keeps the first index of each group, so [5,5,5,2,2,2] with 3 bindings becomes [5,2];
            // the indices of the other bindings are dropped, so nothing is lost only when
            // IsVertexAlignedMesh holds.
            int[] newindices = new int[indicescount / bindcount];

            for (int i = 0; i < indicescount / bindcount; i++)
                newindices[i] = vertexindices[i * bindcount];
            
            primitives.PrimitiveIndices = newindices;
            return true;
        }
    }
}
