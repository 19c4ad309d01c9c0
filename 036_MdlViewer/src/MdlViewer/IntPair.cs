/*
 * Plain value pair of two unsigned integers, i0 and i1, with no behaviour.
 */
namespace MdlViewer
{
    public struct IntPair
    {
        public uint i0;
        public uint i1;
    }
}
