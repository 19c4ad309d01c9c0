using System;
using Pridaren.Dom;

namespace SceneEditor
{
    /// <summary>
    /// Lightweight wrapper around Circle Region DOM object.
    /// </summary>
    public class CircleRegion : DomObjectInterface
    {
        /// <summary>
        /// The type is bound by schema name and namespace. RenderCircleRegion attaches only where
        /// this wrapper is available.
        /// </summary>
        [DomComplexType("circleRegionType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;
    }
}
