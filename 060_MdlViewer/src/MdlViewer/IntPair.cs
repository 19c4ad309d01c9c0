/*
 * A plain value pair of two unsigned integers with no behaviour.
 */
namespace MdlViewer
{
    public struct IntPair
    {
        public uint i0;
        public uint i1;
    }
}
