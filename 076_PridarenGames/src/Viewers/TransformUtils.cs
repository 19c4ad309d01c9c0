using System;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Pridaren.Games.Editors;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Transform helpers of the renderable nodes (row vectors: a point times a node's Transform
    /// gives it in the parent's space; a node's BoundingBox is in its parent's space).
    /// </summary>
    public static class TransformUtils
    {
        /// <summary>The names of the snap-from modes, in the order of SnapFromMode, for a list box.</summary>
        public static readonly string[] SnapFromModes = { "Pivot", "Origin", "Bottom Center", "Bounding Box Center" };

        public static SnapFromMode GetSnapFromMode(string name)
        {
            int index = Array.IndexOf(SnapFromModes, name);
            if (index < 0)
                index = Array.IndexOf(Enum.GetNames(typeof(SnapFromMode)), name);
            return index < 0 ? SnapFromMode.Pivot : (SnapFromMode)index;
        }

        /// <summary>
        /// The transform of scale about the scale pivot, rotation (X, then Y, then Z) about the
        /// rotate pivot, each pivot moved by its translation, then the translation.
        /// </summary>
        public static Matrix4F CalcTransform(Vec3F translation, Vec3F rotation, Vec3F scale, Vec3F scalePivot,
            Vec3F scalePivotTranslation, Vec3F rotatePivot, Vec3F rotatePivotTranslation)
        {
            Matrix4F m = new Matrix4F(-scalePivot);
            Matrix4F s = new Matrix4F();
            s.Scale(scale);
            m = m * s * new Matrix4F(scalePivot + scalePivotTranslation - rotatePivot);
            m = m * new EulerAngles3F(rotation, EulerAngleOrder.XYZ).GetMatrix();
            return m * new Matrix4F(rotatePivot + rotatePivotTranslation + translation);
        }

        public static Matrix4F CalcTransform(IRenderableNode node)
        {
            return CalcTransform(node.Translation, node.Rotation, node.Scale, node.ScalePivot,
                node.ScalePivotTranslation, node.RotatePivot, node.RotatePivotTranslation);
        }

        /// <summary>The local-to-world transform of path[index]: the renderable nodes' transforms from the root down to it.</summary>
        public static Matrix4F CalcPathTransform(Path<DomObject> path, int index)
        {
            Matrix4F m = new Matrix4F();
            for (int i = 0; i <= index && i < path.Count; i++)
            {
                IRenderableNode node = path[i].CreateInterface<IRenderableNode>();
                if (node != null)
                    m = node.Transform * m;
            }
            return m;
        }

        /// <summary>The transform of the scene graph path's nodes 0..index, as for a path of their objects.</summary>
        public static Matrix4F CalcPathTransform(SceneNode[] graphPath, int index)
        {
            var objects = new List<DomObject>();
            for (int i = 0; i <= index && i < graphPath.Length; i++)
                objects.Add(graphPath[i].DomObject);
            return CalcPathTransform(new Path<DomObject>(objects), index);
        }

        /// <summary>The world bounds of the path's last object.</summary>
        public static Box CalcWorldBoundingBox(Path<DomObject> path)
        {
            IBoundable boundable = path.Last.CreateInterface<IBoundable>();
            Box box = boundable != null ? new Box(boundable.BoundingBox) : new Box();
            return box.IsEmpty ? box : box.Transform(CalcPathTransform(path, path.Count - 2));
        }

        /// <summary>The world-space width and height that the view shows at the depth of the local origin of localToWorld.</summary>
        public static void CalcWorldDimensions(Camera camera, Matrix4F localToWorld, out float width, out float height)
        {
            Frustum f = camera.Frustum;
            width = f.Right - f.Left;
            height = f.Top - f.Bottom;
            if (f.IsOrtho)
                return;
            float depth = Math.Abs(camera.ViewMatrix.Transform(localToWorld.Translation).Z);
            width *= depth / f.Near;
            height *= depth / f.Near;
        }

        /// <summary>The view-space ray through the view point (x, y), each from -1 to 1.</summary>
        public static Ray3F CreateRay(float x, float y, Camera camera)
        {
            return camera.CreateRay(x, y);
        }

        /// <summary>A point taken by localToScreen (local to clip space) to pixels of a width by height viewport (y down).</summary>
        public static Vec2F TransformToViewport(Vec3F point, Matrix4F localToScreen, int width, int height)
        {
            Vec4F clip;
            localToScreen.Transform(new Vec4F(point.X, point.Y, point.Z, 1), out clip);
            float w = clip.W != 0 ? clip.W : 1;
            return new Vec2F((clip.X / w + 1) * width / 2, (1 - clip.Y / w) * height / 2);
        }

        public static Vec3F GetUpVector(AxisSystemType axisSystem)
        {
            return axisSystem == AxisSystemType.ZIsUp ? Vec3F.ZAxis : Vec3F.YAxis;
        }

        /// <summary>
        /// The rotation (X, Y, Z angles) that first applies rotation and then turns the up axis
        /// onto the unit vector.
        /// </summary>
        public static Vec3F RotateToVector(Vec3F rotation, Vec3F vector, AxisSystemType axisSystem)
        {
            Vec3F up = GetUpVector(axisSystem);
            Vec3F to = Vec3F.Normalize(vector);
            float cos = Vec3F.Dot(up, to);
            Matrix4F turn;
            if (cos > 0.9999f)
                turn = new Matrix4F();
            else if (cos < -0.9999f)
                turn = Matrix4F.RotAxisRH(axisSystem == AxisSystemType.ZIsUp ? Vec3F.XAxis : Vec3F.ZAxis, (float)Math.PI);
            else
                turn = Matrix4F.RotAxisRH(Vec3F.Cross(up, to), (float)Math.Acos(cos));
            Matrix4F m = new EulerAngles3F(rotation, EulerAngleOrder.XYZ).GetMatrix() * turn;
            Vec3F result;
            m.GetEulerAngles(out result.X, out result.Y, out result.Z);
            return result;
        }

        /// <summary>The offset from the node's origin (in its parent's space) to the point that snapping measures from.</summary>
        public static Vec3F CalcSnapFromOffset(IRenderableNode node, SnapFromMode mode, AxisSystemType axisSystem)
        {
            return CalcSnapFromOffset(node, mode, axisSystem, node.RotatePivot);
        }

        /// <summary>As above, with the pivot (in the node's space) that Pivot mode measures from.</summary>
        public static Vec3F CalcSnapFromOffset(IRenderableNode node, SnapFromMode mode, AxisSystemType axisSystem, Vec3F pivot)
        {
            switch (mode)
            {
                case SnapFromMode.Pivot:
                    return node.Transform.TransformVector(pivot);
                case SnapFromMode.BottomCenter:
                case SnapFromMode.BoundingBoxCenter:
                    Box box = node.BoundingBox;
                    if (box == null || box.IsEmpty)
                        return new Vec3F();
                    Vec3F point = box.Centroid;
                    if (mode == SnapFromMode.BottomCenter)
                    {
                        if (axisSystem == AxisSystemType.ZIsUp)
                            point.Z = box.Min.Z;
                        else
                            point.Y = box.Min.Y;
                    }
                    return point - node.Transform.Translation;
            }
            return new Vec3F();
        }

        /// <summary>Puts child under parent keeping where it is in the world: its transform is taken into the parent's space.</summary>
        public static void AddChild(IRenderableNode parent, IRenderableNode child)
        {
            SetTransform(child, child.Transform * Matrix4F.Inverse(parent.Transform));
        }

        /// <summary>Takes child from under parent keeping where it is in the world.</summary>
        public static void RemoveChild(IRenderableNode parent, IRenderableNode child)
        {
            SetTransform(child, child.Transform * parent.Transform);
        }

        private static void SetTransform(IRenderableNode node, Matrix4F transform)
        {
            Vec3F rotation;
            transform.GetEulerAngles(out rotation.X, out rotation.Y, out rotation.Z);
            node.Scale = transform.GetScale();
            node.Rotation = rotation;
            Vec3F pivots = CalcTransform(new Vec3F(), rotation, node.Scale, node.ScalePivot,
                node.ScalePivotTranslation, node.RotatePivot, node.RotatePivotTranslation).Translation;
            node.Translation = transform.Translation - pivots;
        }
    }
}
