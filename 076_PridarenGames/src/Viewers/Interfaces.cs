/*
 * Contracts for viewer-side objects. Boundable objects compute and store a bounding box.
 * Renderable nodes add a transform with translation, rotation, scale and pivot parts, and each
 * part has a Bind method that takes a list of DOM objects. A renderable view exposes its active
 * and other design controls and its axis system, and stat queries fill an ObjectStats.
 */
using System.Collections.Generic;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.Games.Editors;


namespace Pridaren.Games.Viewers
{
    public interface IBoundable : IVisible
    {
        /// <summary>
        /// CalculateBoundingBox computes a box, while BoundingBox is a separate settable property,
        /// so a stored box can differ from a freshly calculated one.
        /// </summary>
        Box CalculateBoundingBox();
        Box BoundingBox { get; set; }
        void BindBoundingBox(IList<DomObject> constraint);
        void UnbindBoundingBox(IList<DomObject> constraint);
        void BindInputDataSet(IList<DomObject> constraint);
    }

    public interface IRenderableNode : IBoundable
    {
        /// <summary>
        /// Transform is exposed beside its separate components, and each can be set and bound on
        /// its own.
        /// </summary>
        Matrix4F Transform { get; set; }
        Vec3F Translation { get; set; }
        Vec3F Rotation { get; set; }
        Vec3F Scale { get; set; }
        Vec3F ScalePivot { get; set; }
        Vec3F ScalePivotTranslation { get; set; }
        Vec3F RotatePivot { get; set; }
        Vec3F RotatePivotTranslation { get; set; }
        TransformationTypes TransformationType { get; set; }
        void BindTransform(IList<DomObject> constraint);
        void BindTranslation(IList<DomObject> constraint);
        void BindRotation(IList<DomObject> constraint);
        void BindScale(IList<DomObject> constraint);
        void BindRotatePivot(IList<DomObject> constraint);
        void BindScalePivot(IList<DomObject> constraint);
        void BindRotatePivotTranslation(IList<DomObject> constraint);
        void BindScalePivotTranslation(IList<DomObject> constraint);
    }

    public interface IRenderableView
    {
        DesignControl ActiveControl { get; }
        IEnumerable<DesignControl> GetControls();
        AxisSystemType AxisSystem { get; }
    }

    public interface IQueryObjectStats : IDomObjectInterface
    {
        void GetStats(ObjectStats stats);
    }

    public enum AxisSystemType
    {
        YIsUp,
        /// <summary>
        /// Yup takes YIsUp's value, so the two compare equal and the enum has only two distinct
        /// values.
        /// </summary>
        Yup = YIsUp,
        ZIsUp
    }
}
