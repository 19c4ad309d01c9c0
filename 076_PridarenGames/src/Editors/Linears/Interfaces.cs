/*
 * Contracts for linear shapes built from control points. A linear creates and lists its points,
 * carries modifiers, can be open or closed, and can be sampled by parameter, sampled per segment
 * or measured for total length. A curve adds a Bezier spline, and control points are renderable
 * nodes with two tangents and a switch for automatic tangents. Modifiers can be invalidated, and
 * instancers also return their instance info.
 */
using System.Collections.Generic;
using Pridaren.Games.Viewers;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Graphics;

using Pridaren.VectorMath;

namespace Pridaren.Games.Editors.Linears
{
    public interface ILinear : IDomObjectInterface
    {
        IControlPoint CreatePoint();
        IList<IControlPoint> ControlPoints { get; }
        IList<IModifier> Modifiers { get; }
        bool IsClosed { get; set; }
        void Invalidate();
        /// <summary>
        /// Returns a full matrix for a parameter value, whereas InterpolateSegment returns only a
        /// point inside one indexed segment.
        /// </summary>
        Matrix4F Interpolate(float t);
        Vec3F InterpolateSegment(int segmentIndex, float t);
        float GetLength();
    }

    public interface ICurve : ILinear
    {
        BezierSpline Spline { get; }
    }

    public interface IControlPoint : IRenderableNode
    {
        DomObject PositionObject { get; }
        Vec3F Tangent1 { get; set; }
        Vec3F Tangent2 { get; set; }
        bool AutoCalcTangent { get; set; }
    }

    public interface IModifier : IDomObjectInterface
    {
        void Invalidate();
    }

    public interface IInstancer : IModifier
    {
        InstanceInfo[] GetAllInstances();
    }
}
