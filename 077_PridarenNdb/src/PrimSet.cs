/*
 * Wraps a prim set node: a run of primitives described by "count", "itemSize" (vertices per
 * primitive), an interleaved "indexes" array and an ordered list of bindings. The bindings name
 * which vertex data each index slot refers to. GetVertices walks the index array one primitive at
 * a time and reads each vertex's position index. It returns each distinct position once as packed
 * xyz floats, which Region uses to compute its bounding box.
 */
using System;
using System.Collections.Generic;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Ndb
{
    /// <summary>
    /// DomInterface for the RenderPrimSet  Node.RenderObject
    /// </summary>
    public class PrimSet : DomObjectInterface
    {
        [DomComplexType("primSetType", "itscene1")]
        public static DomComplexType Type;

        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        public Region GetRegion()
        {
            // The parent node is the region that owns this prim set.
            return InternalObject.Parent.CreateInterface<Region>();
        }
        public int Count { get { return (int)InternalObject.GetAttribute("count"); } }
        public int ItemSize { get { return (int)InternalObject.GetAttribute("itemSize"); } }
        public int[] Indexes { get { return (int[])InternalObject.GetChild("indexes").Value; } }
        /// <summary>
        /// Source names come back in child order, and that order fixes the slot layout inside each
        /// vertex of the index array.
        /// </summary>
        public List<string> Bindings 
        { 
            get
            {
                List<String> map = new List<string>();

                IList<DomObject> vertexDatas = InternalObject.GetChildren("binding");
                foreach (DomObject dObj in vertexDatas)
                {
                    map.Add((string)dObj.GetAttribute("source"));
                }

                return map;
            }
        }


        /// <summary>
        /// Each primitive takes bindingCount*itemSize ints, and each vertex takes bindingCount
        /// ints, with the position index in the vertex's first slot. With itemSize 3 and two
        /// bindings, a primitive spans 6 ints and its vertices start at offsets 0, 2 and 4.
        /// Positions are deduplicated by their float offset, so a vertex shared by two triangles is
        /// returned once, in order of first use.
        /// </summary>
        public float[] GetVertices()
        {
            int itemSize = ItemSize;
            int count = Count;
            int[] indexes = Indexes;
            List<string> bindings = Bindings;
            int bindingCount = bindings.Count;
            Dictionary<int, object> map = new Dictionary<int,object>();
            List<float> data = new List<float>(count*itemSize*3);
            

            Region region = GetRegion();
            Mesh mesh = region.GetMesh();
           
            float[] pos = GetRegion().GetMesh().VDataMap["position"].Data;

            int primFactor = bindingCount * itemSize;
            int limit = indexes.Length - primFactor;
            // Trailing ints that do not fill a whole primitive are never read.
            for (int param = 0; param <= (limit); param += primFactor)
            {
                int j = param + primFactor - bindingCount;
                for (int i = param; i <= j; i += bindingCount )
                {
                    int ndx = 0;
                    ndx = indexes[i] * 3;
                    if (!map.ContainsKey(ndx))
                    {
                        map[ndx] = null;
                        data.Add(pos[ndx]);
                        data.Add(pos[ndx+1]);
                        data.Add(pos[ndx+2]);
                    }  
                }
            }

            return data.ToArray();
        }
        
        /// <summary>
        /// ToString is over ridden for debugging purpose;
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format(" Count = {0}   ItemSize={1}\n", Count, ItemSize);  
        }
    }


}
