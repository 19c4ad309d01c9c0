using System.Collections.Generic;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Dom.Rendering
{
    /// <summary>What the scene graph holds on a node and traverses (RenderObject is the base of the classes).</summary>
    public interface IRenderObject : IDomObjectInterface
    {
        bool CreateByGraphBuilder { get; }
        bool Init(SceneNode node);
        void Release();
        TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList);
        TraverseState PostTraverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList);
        System.Type[] GetDependencies();
        IIntersectable GetIntersectable();
        void Dispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera);
    }

    /// <summary>Geometry that a ray can be tested against, in its local space.</summary>
    public interface IIntersectable
    {
        bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint);
        bool IntersectRay(Ray3F ray, bool backfaceCull, out Vec3F intersectionPoint, out Vec3F nearestVert, out Vec3F normal);
    }

    /// <summary>Geometry that picks itself by ray (world space) or frustum (view space), adding its pick names to userData.</summary>
    public interface IGeometricPick
    {
        bool IntersectRay(Ray3F ray, Camera camera, RenderState renderState, Matrix4F localToWorld, IRenderAction renderAction,
            out Vec3F intersectionPoint, out Vec3F nearestVert, out Vec3F surfaceNormal, List<uint> userData);
        bool IntersectFrustum(Frustum frustum, Vec3F eye, RenderState renderState, List<uint> userData);
    }

    /// <summary>A render object that draws itself with pick names (OpenGL selection) and is told of its hits.</summary>
    public interface IRenderPick
    {
        void PickDispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera);
    }

    /// <summary>A render object that a view's mouse drags: hit, dragged and let go, with the view's x and y from -1 to 1.</summary>
    public interface IManipulator : IRenderPick, IRenderObject
    {
        void OnHit(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera);
        void OnDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera);
        void OnEndDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera);
    }

    /// <summary>An interface that the scene graph builder makes for each node it builds.</summary>
    public interface IBuildSceneNode
    {
        bool CreateByGraphBuilder { get; }
        void OnBuildNode(SceneNode node);
    }

    /// <summary>A render object that sets the local transform of the nodes below it.</summary>
    public interface ISetsLocalTransform
    {
    }

    /// <summary>A render object that is traversed before its node's local transform is applied.</summary>
    public interface IBeforeLocalTransform
    {
    }

    /// <summary>A render object that also draws in thumbnails (the thumbnail graph builder makes only these).</summary>
    public interface IRenderThumbnail
    {
    }

    /// <summary>An object that decides which children are rendered under it.</summary>
    public interface IRenderableParent : IDomObjectInterface
    {
        bool IsRenderableChild(DomObject child);
    }
}
