using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Collections;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Translate manipulator for 3D renderable objects</summary>
    public class TranslateManipulator : RenderObject, IEditorManipulator
    {
        protected override bool CanAttach(DomObject obj)
        {
            IRenderableNode transform = As<IRenderableNode>();
            return transform != null && (transform.TransformationType & TransformationTypes.TranslateAny) != 0;
        }

        #region Public Static Properties

        public static Keys SnapToGridKey
        {
            get { return s_snapGridKey; }
            set { s_snapGridKey = value; }
        }

        public static Keys SnapToGeometryKey
        {
            get { return s_snapGeometryKey; }
            set { s_snapGeometryKey = value; }
        }

        /// <summary>
        /// Gets or sets the key to add an auto-copy on translate</summary>
        public static Keys AutoCopyKey
        {
            get { return s_autoCopyKey; }
            set { s_autoCopyKey = value; }
        }
        #endregion

        #region IRenderType Members

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            if (!ManipulatorNode.Visible)
                return TraverseState.DontRenderOrTraverseChildren;

            s_translatorControl.Traverse(graphPath, action, traverseList);

            return TraverseState.Continue;
        }

        public override void Release()
        {
            Clear();
            base.Release();
        }

        /// <summary>
        /// Draws the 3 arrows with handles</summary>
        /// <param name="graphPath">Graph path leading to this object</param>
        /// <param name="state">RenderState</param>
        /// <param name="action">Rendering action</param>
        /// <param name="camera">Rendering camera</param>
        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            var parentSceneMatrix = CalcTranslationMatrix(action.TopMatrix);

            s_translatorControl.Render(action, camera, state, parentSceneMatrix);
        }

        public virtual void PickDispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            var parentSceneMatrix = CalcTranslationMatrix(action.TopMatrix);

            s_translatorControl.RenderPick(action, camera, state, parentSceneMatrix);
        }

        public override bool CreateByGraphBuilder { get { return false; } }

        #endregion

        #region IManipulator Members

        public virtual void OnHit(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            s_onHitX = x;
            s_onHitY = y;

            // find manipulator node's parentSceneMatrix
            int i = -1;
            for (int j = 0; j < hits[0].GraphPath.Length && i == -1; j++)
            {
                if (hits[0].GraphPath[j].DomObject.CanCreateInterface<IRenderableNode>())
                    i = j;
            }

            s_globalTransform = CalcTranslationMatrix(hits[0].Transform);
            s_controlHit = s_translatorControl.OnHit(hits[0], x, y, action, camera, s_globalTransform);

            // should use geometry snapping?
            var alignGeometry = (Control.ModifierKeys & s_snapGeometryKey) == s_snapGeometryKey;
            // With geometry snapping on a wall handle, the saved positions are left as they were
            // at Bind, so snapping starts from the original placement rather than from the hit.
            if (!alignGeometry || !IsSnapToElement(s_controlHit))
                SavePositions();

            // should snap to grid?
            var gridSnap = (Control.ModifierKeys & s_snapGridKey) == s_snapGridKey;
            s_aligning = alignGeometry || gridSnap;

            // should do auto-copy?
            bool autoCopy = (Control.ModifierKeys & s_autoCopyKey) == s_autoCopyKey;
            if (autoCopy)
            {
                s_aligning = false;

                var selGeoms = DomObject.GetRootDomObjects(s_context.Selection.GetSnapshot());

                // clone right way, so the selection doesn't mutate when we clone it inside the command,
                // which can happen if the event handlers react to DomObject.Parent changes.
                var copiedGeoms = DomObject.Clone(selGeoms);

                // recording the copy command now
                s_copyCommand = s_context.Recorder.DoLogicalCommand(
                    delegate
                    {
                        // doing the actual copying
                        var newSelection = new List<Path<DomObject>>();
                        for (int k = 0; k < copiedGeoms.Count; k++)
                        {
                            var selGeom = selGeoms[k];
                            var copiedGeom = copiedGeoms[k];
                            var parentTf = selGeom.Parent.CreateInterface<IRenderableNode>();
                            if (parentTf != null)
                                TransformUtils.RemoveChild(parentTf, copiedGeom.CreateInterface<IRenderableNode>());

                            selGeom.Parent.AddChild(selGeom.MetaElement, copiedGeom);
                            newSelection.Add(new Path<DomObject>(copiedGeom.GetPath()));
                        }

                        s_context.Selection.SetRange(newSelection);

                    }, Localization.CopyAndMove);
            }
        }

        /// <summary>
        /// Handle dragging that result from pick or movement of the mouse</summary>
        /// <param name="hits">Each hit record describes a single hit and passes in a path of the hit's Graph Path</param>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="action">Rendering action</param>
        /// <param name="camera">Rendering camera</param>
        public virtual void OnDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            if (
                s_cancelDrag ||
                s_context == null ||
                s_globalTransform == null
                )
            {
                return;
            }

            var alignGeometry = (Control.ModifierKeys & s_snapGeometryKey) == s_snapGeometryKey;
            var gridSnap = s_grid != null && (Control.ModifierKeys & s_snapGridKey) == s_snapGridKey;

            // Snapping runs while the snap keys are held, and either a wall handle was hit or an
            // earlier drag already entered snapping (s_aligning), so leaving the wall mid-drag
            // keeps snapping.
            if ((alignGeometry || gridSnap) && (s_aligning || IsSnapToElement(s_controlHit))) // WE ARE SNAPPING TO WALLS
            {
                // execute a logical command - so that a geom move is undone in one step
                ThreadStart doCommand = null;
                // Set here so that later drags in the same gesture stay in snap mode until the
                // keys are released.
                s_aligning = true;

                Vec3F snapOffset = CalcSnapFromOffset(ManipulatorNode);

                // Geometry snapping takes priority when both keys are held, so only one kind of
                // snap is applied.
                if (alignGeometry) // we only want to snap the mouse point to geometry, not both
                    gridSnap = false;

                Scene scene = hits[0].GraphPath[hits[0].GraphPath.Length - 1] as Scene;
                Ray3F ray = camera.CreateRay(x, y);

                Matrix4F viewMatrix = new Matrix4F(camera.ViewMatrix);
                Matrix4F invViewMatrix = new Matrix4F();
                invViewMatrix.Invert(viewMatrix);
                // The pick ray is built in view space; the inverse view matrix moves it into world
                // space to match the node matrices below.
                ray.Transform(invViewMatrix);

                Path<DomObject> path = new Path<DomObject>(s_nodes[ManipulatorIndex].InternalObject.GetPath());
                Matrix4F toWorldMatrix = TransformUtils.CalcPathTransform(path, path.Count - 1);
                Matrix4F parentMatrix = TransformUtils.CalcPathTransform(path, path.Count - 2);

                // where the mouse ray should project to if copyMoving
                Vec3F pickOrigin = s_totalTranslation[ManipulatorIndex];
                // The saved world translation is taken through the parent matrix and shifted by
                // the snap offset. The result is the world point the ray should pass through.
                parentMatrix.Transform(pickOrigin, out pickOrigin);
                pickOrigin += snapOffset;

                Plane3F nearPlane;
                Vec3F manipulatorMove;
                Vec3F axisRay;
                if (GetAxis(s_controlHit, toWorldMatrix, out axisRay))
                {
                    Vec3F axisScreen = new Vec3F(x - s_onHitX, y - s_onHitY, 0);
                    invViewMatrix.TransformVector(axisScreen, out axisScreen);
                    // The axis is flipped to point the way the mouse has moved since OnHit, so the
                    // projected ray heads in the drag direction.
                    if (Vec3F.Dot(axisScreen, axisRay) < 0)
                        axisRay = -axisRay;

                    // On an axis handle, the ray runs along the axis from the pick origin, and the
                    // clamp plane is perpendicular to it there.
                    nearPlane = new Plane3F(axisRay, pickOrigin);
                    ray.Direction = axisRay;
                    ray.Origin = pickOrigin;
                    manipulatorMove = new Vec3F();
                    // After an axis snap, later OnDrag calls return early until OnEndDrag clears
                    // this flag, so the snap is applied once per drag.
                    s_cancelDrag = true;
                }
                else
                {
                    // On a free drag, this is the offset from the pick origin to its projection on
                    // the mouse ray. It is added to every node, so the nodes keep their spacing.
                    manipulatorMove = ray.ProjectPoint(pickOrigin) - pickOrigin;
                    // near plane of the view frustum, moved into world space
                    nearPlane = camera.Frustum.GetPlane(4);
                    invViewMatrix.Transform(nearPlane, out nearPlane);
                    // The ray origin is moved to the eye's projection onto the ray, so the later
                    // pick camera starts in front of the scene.
                    ray.Origin = ray.ProjectPoint(camera.WorldEye);
                }

                if (doCommand == null)
                {
                    // The whole loop runs inside one logical command, so all nodes of a snap move
                    // are undone in one step.
                    doCommand = delegate
                        {
                            for (int i = 0; i < s_nodes.Count; i++)
                            {
                                var node = s_nodes[i];
                                // Each node has its own snap offset, so the outer snapOffset is
                                // overwritten per node.
                                snapOffset = CalcSnapFromOffset(node);

                                var nodePath = new Path<DomObject>(node.InternalObject.GetPath());
                                var nodeParentMatrix = TransformUtils.CalcPathTransform(nodePath, nodePath.Count - 2);

                                // transform the saved position into parent coords
                                Vec3F nodeOrigin;
                                nodeParentMatrix.Transform(s_totalTranslation[i], out nodeOrigin);

                                var transformInverted = new Matrix4F();
                                transformInverted.Invert(nodeParentMatrix);

                                // The shared ray is shifted to pass through this node's point. Its
                                // origin is then clamped to the plane, when the ray meets it, so
                                // picking starts at that plane.
                                ray.MoveToIncludePoint(nodeOrigin + snapOffset + manipulatorMove);
                                Vec3F pt;
                                if (ray.IntersectPlane(nearPlane, out pt))
                                    ray.Origin = pt;

                                // based on the hit element - then move the manipulator to be the intersection
                                var intersection = new Vec3F();

                                var pickAction = s_renderableView.ActiveControl.PickAction;
                                var cam = new Camera();
                                cam.Init(camera);
                                cam.AxisSystem = Matrix4F.Identity;
                                // A temporary camera looks along the ray from its origin. Geometry
                                // under the ray then appears at the viewport centre.
                                cam.Set(ray.Origin, ray.Origin + camera.DistanceFromLookAt * ray.Direction, camera.WorldUp);
                                if (alignGeometry)
                                {
                                    // The centre pixel is half the viewport size, e.g. 1280 x 720
                                    // gives (640, 360).
                                    int mCenterX = pickAction.ViewportWidth >> 1;
                                    int mCenterY = pickAction.ViewportHeight >> 1;
                                    HitRecord cameraHit = null;
                                    if (pickAction.Intersect(cam, mCenterX, mCenterY, scene, ref intersection))
                                    {
                                        HitRecord[] allCameraHits = pickAction.GetHits(true);
                                        cameraHit = FilterHits(allCameraHits);

                                        if (cameraHit != null)
                                            intersection = cameraHit.WorldIntersection;
                                    }
                                    if (cameraHit != null)
                                    {
                                        // Vertex snapping replaces the surface point with the
                                        // nearest vertex of the hit, when the hit reports one.
                                        if (s_snapSettings != null && s_snapSettings.SnapVertex && cameraHit.HasNearestVert)
                                            intersection = cameraHit.NearestVert;

                                        // based on the hit element - then move the manipulator to be the intersection
                                        intersection -= snapOffset;
                                        SetTranslationForNewOrigin(node, intersection, transformInverted);

                                        // The rotation is rebuilt from the rotation saved at Bind
                                        // each time, not the current one. This keeps turns from
                                        // adding up over drag steps.
                                        if (s_snapSettings != null && s_snapSettings.RotateOnSnap && cameraHit.HasNormal && (node.TransformationType & TransformationTypes.RotateLocal) != 0)
                                        {
                                            Vec3F normalInLocal;
                                            transformInverted.TransformNormal(cameraHit.Normal, out normalInLocal);
                                            node.Rotation = TransformUtils.RotateToVector(s_rotations[i], normalInLocal, s_renderableView.AxisSystem);
                                        }
                                    }
                                }
                                else if (s_grid != null)
                                {
                                    // The grid is sampled at (0, 0) of the ray camera, i.e. where
                                    // the ray meets the grid.
                                    intersection = s_grid.Project(0, 0, cam) - snapOffset;
                                    SetTranslationForNewOrigin(node, intersection, transformInverted);
                                }
                            }
                        };
                }

                try
                {
                    // The moved nodes are hidden during the pick, so the ray hits the surfaces
                    // behind them rather than the nodes themselves.
                    if (alignGeometry)
                    {
                        foreach (var node in s_nodes)
                            node.Visible = false;
                    }

                    s_context.Recorder.DoLogicalCommand(doCommand, Localization.Move);
                }
                finally
                {
                    // Visibility is restored in finally so that an exception during the command
                    // cannot leave the nodes hidden.
                    if (alignGeometry)
                    {
                        foreach (var node in s_nodes)
                            node.Visible = true;
                    }
                }
            }
            else
            {
                // Leaving snap mode re-hits the control and saves the current positions. The free
                // drag then continues from where snapping left the nodes, not from the start.
                if (s_aligning)
                {
                    s_aligning = false;
                    s_translatorControl.OnHit(hits[0], x, y, action, camera, s_globalTransform);
                    SavePositions();
                }

                s_translatorControl.FreeFormProjection = false;

                var translation = s_translatorControl.OnDrag(hits[0], x, y, action, camera, s_globalTransform);
                TranslateNodes(translation);
            }
        }

        /// <summary>
        /// Finish up where dragging left off, reset selection</summary>
        /// <param name="hits">Each hit record describes a single hit and passes in a path of the hit's Graph Path</param>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="action">Rendering action</param>
        /// <param name="camera">Rendering camera</param>
        public virtual void OnEndDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            s_copyAndMoving = false;
            s_cancelDrag = false;
        }

        public virtual void Bind(DomEditor editor)
        {
            Clear();
            if (editor == null)
                return;

            s_context = editor.Context;
            s_renderableView = editor as IRenderableView;
            s_snapSettings = editor as ISnapSettings;

            if (s_context == null || s_renderableView == null)
                return;

            s_context.Recorder.CommandCancelled += Recorder_CommandCancelled;

            var documentContext = editor.Context as IGameDocument;
            if (documentContext != null)
            {
                IGame game = documentContext.Game;
                s_grid = game.GridObject;
            }

            // This hash value is used when combinining commands
            // (eg. so that multiple drags are combined into one undo/redo command)
            // if the hash doesn't match, a new command is recorded
            s_hash = 0;

            var selObjs = DomObject.GetRootDomObjects(editor.Context.Selection);
            foreach (var selObj in selObjs)
            {
                var node = selObj.CreateInterface<IRenderableNode>();
                if (node != null)
                {
                    // lets make the hash a combination of nodes when we create a command later
                    s_hash ^= node.GetHashCode();

                    s_nodes.Add(node);
                }
            }
            // Positions and rotations are captured per node in s_nodes order. The parallel lists
            // are indexed by the same i.
            SavePositions();
            SaveRotations();
        }

        protected virtual HitRecord FilterHits(HitRecord[] hits)
        {
            return hits[0];
        }
        #endregion

        /// <summary>
        /// A cancelled command during RecordAndDo, e.g. an undo, stops the drag and tells the view
        /// the drag was cancelled.
        /// </summary>
        void Recorder_CommandCancelled(object sender, EventArgs e)
        {
            if (s_doingLogicalCommand)
            {
                // stop the dragging if our command was cancelled i.e. by an "undo"
                s_cancelDrag = true;

                // ActiveControl may be null when no view has focus.
                if (s_renderableView.ActiveControl != null)
                    s_renderableView.ActiveControl.DragCancelled = true;
            }
        }

        /// <summary>
        /// This matrix is the parent to the "this" node of this animator
        /// </summary>
        private Matrix4F CalcTranslationMatrix(Matrix4F parent)
        {
            // Move the manipulator with respect to some user definable behavior
            var snapFromOffset = CalcSnapFromOffset(ManipulatorNode);
            // The manipulator is drawn at the node's snap-from point rather than its origin.
            var mtxManipulator = new Matrix4F(snapFromOffset);

            // we're only interested in the manipulator's parents transform excluding
            // any rotations, since that's what would rotate the translation
            var localOrientation = new Matrix4F();

            if (s_snapSettings != null && s_snapSettings.ManipulateLocalAxis)
            {
                // In local-axis mode, the parent's rotation is kept and normalized to take out
                // scale. Otherwise only its translation is used, so the arrows stay aligned with
                // the world.
                localOrientation.Set(parent);
                localOrientation.Normalize(localOrientation);
            }
            else
            {
                localOrientation.Translation = parent.Translation;
            }

            // concatenate manipulator transform on top of user definable behavior
            localOrientation.Mul(localOrientation, mtxManipulator);

            return localOrientation;
        }

        /// <summary>
        /// Calculates the offset to snap from for the given node</summary>
        /// <param name="node">Node to calculate for, usually the manipulator node</param>
        /// <returns>Snap offset</returns>
        private static Vec3F CalcSnapFromOffset(IRenderableNode node)
        {
            // BottomCenter is used when the editor gives no snap settings.
            return TransformUtils.CalcSnapFromOffset(node, s_snapSettings != null ? s_snapSettings.SnapFrom : SnapFromMode.BottomCenter, s_renderableView.AxisSystem);
        }

        private bool IsSnapToElement(HitElement element)
        {
            return
                element == HitElement.WallXY ||
                element == HitElement.WallYZ ||
                element == HitElement.WallXZ;
        }

        private bool GetAxis(HitElement element, Matrix4F manipulatorToWorld, out Vec3F axisRay)
        {
            Matrix4F localAxis;
            // With local axes, the axis comes from the node's world matrix; otherwise the default
            // matrix gives the world axes.
            if (s_snapSettings != null && s_snapSettings.ManipulateLocalAxis)
                localAxis = manipulatorToWorld;
            else
                localAxis = new Matrix4F();

            if (element == HitElement.XAxis)
            {
                axisRay = localAxis.XAxis;
                return true;
            }
            else if (element == HitElement.YAxis)
            {
                axisRay = localAxis.YAxis;
                return true;
            }
            else if (element == HitElement.ZAxis)
            {
                axisRay = localAxis.ZAxis;
                return true;
            }

            // Any handle other than a single axis (walls, none) gives no axis, and the caller
            // falls back to free projection.
            axisRay = default(Vec3F);
            return false;
        }

        private static void SavePositions()
        {
            // The three lists are rebuilt together so that they stay the same length as s_nodes
            // and in the same order.
            s_translations.Clear();
            s_rotatePivotTranslations.Clear();
            s_totalTranslation.Clear();

            foreach (var node in s_nodes)
            {
                s_translations.Add(node.Translation);
                s_rotatePivotTranslations.Add(node.RotatePivotTranslation);
                s_totalTranslation.Add(node.Transform.Translation);
            }
        }

        private static void SaveRotations()
        {
            s_rotations.Clear();
            foreach (var node in s_nodes)
            {
                // Nodes that cannot rotate locally get a zero placeholder, so indexes still line
                // up with s_nodes.
                if ((node.TransformationType & TransformationTypes.RotateLocal) != 0)
                    s_rotations.Add(node.Rotation);
                else
                    s_rotations.Add(new Vec3F());
            }
        }

        // translation = new pivot position - old pivot position
        private static void TranslateNodes(Vec3F worldTranslation)
        {
            // The first translate after the auto-copy command ran renames later commands to "copy
            // and move" and clears the copy reference.
            var lastComand = s_context.Recorder.CommandQueue.LastDone;
            if (lastComand != null && lastComand == s_copyCommand)
            {
                // we just ran our copy command, and now we're dragging the selection (tratioanlly or as a snap)
                s_copyCommand = null;
                s_copyAndMoving = true;
            }

            var newPositions = new List<Vec3F>(s_nodes.Count);
            for (int i = 0; i < s_nodes.Count; i++)
            {
                var node = s_nodes[i];

                var path = new Path<DomObject>(node.InternalObject.GetPath());
                var parentMatrix = TransformUtils.CalcPathTransform(path, path.Count - 2);

                // transform back into mouse ray projection space (move into parent coords)
                var toLocalMatrix = new Matrix4F();
                // The world delta is turned into each node's parent space. As a vector, only
                // rotation and scale apply, e.g. a parent scaled by 2 halves the delta.
                toLocalMatrix.Invert(parentMatrix);

                Vec3F localTranslation = new Vec3F();
                toLocalMatrix.TransformVector(worldTranslation, out localTranslation);

                // New positions are always the saved start plus the total delta, not the current
                // position plus an increment.
                newPositions.Add(s_translations[i] + localTranslation);
            }

            // The lists are copied because the static lists are cleared and refilled by
            // SavePositions.
            var cmd = new TranslateCommand(new List<IRenderableNode>(s_nodes), new List<Vec3F>(s_translations), newPositions, s_hash, s_copyAndMoving ? Localization.CopyAndMove : Localization.Move);
            try
            {
                // This flag marks the window in which a cancel belongs to this manipulator's
                // command.
                s_doingLogicalCommand = true;
                s_context.Recorder.RecordAndDo(cmd);
            }
            finally
            {
                s_doingLogicalCommand = false;
            }
        }


        private class TranslateCommand : Pridaren.Editors.Commands.Command
        {
            public TranslateCommand(List<IRenderableNode> nodes, List<Vec3F> originalPositions, List<Vec3F> newPositions, int hash, string name)
                : base(name)
            {
                m_nodes = nodes;
                m_originalPositions = originalPositions;
                m_newPositions = newPositions;
                m_hash = hash;
            }

            public override void Do()
            {
                for (int i = 0; i < m_nodes.Count; i++)
                {
                    var node = m_nodes[i];
                    node.Translation = m_newPositions[i];
                }
            }

            public override void Undo()
            {
                for (int i = 0; i < m_nodes.Count; i++)
                {
                    var node = m_nodes[i];
                    node.Translation = m_originalPositions[i];
                }
            }

            protected override object CombineKey
            {
                get { return m_hash; }
            }

            /// <summary>
            /// Combining keeps this command's original positions and takes the newest targets. Undo
            /// then returns to the start of the gesture.
            /// </summary>
            protected override void Combine(Pridaren.Editors.Commands.Command command)
            {
                // we will only be combined with TranslateCommands
                m_newPositions = ((TranslateCommand)command).m_newPositions;
            }

            private List<IRenderableNode> m_nodes;
            private List<Vec3F> m_originalPositions;
            private List<Vec3F> m_newPositions;
            private int m_hash;
        }

        /// <summary>
        /// The last selected node drives the manipulator. Both properties throw when s_nodes is
        /// empty.
        /// </summary>
        private static int ManipulatorIndex { get { return s_nodes.Count - 1; } }
        private static IRenderableNode ManipulatorNode { get { return s_nodes[s_nodes.Count - 1]; } }

        // set the params node's translation component, given its parent matrix
        // and world space origin
        private static void SetTranslationForNewOrigin(IRenderableNode node, Vec3F originInWorld, Matrix4F worldToParent)
        {
            Vec3F originInParent;
            worldToParent.Transform(originInWorld, out originInParent);

            var transform = node.Transform;

            // Delta in parent space from the node's current full translation to the target origin.
            Vec3F translation = originInParent - transform.Translation;

            // We must account for the rotate pivot.  If we leave rotate pivot in its current
            // position to effect the world translation, then rotating later will rotate the object
            // around a different point than where the geometry manipulator is when using grid snapping.

            Vec3F rotatePivotTranslation = Vec3F.ZeroVector;

            // Rotatable nodes fold their rotate pivot offset into Translation, and the pivot is
            // zeroed. The world position stays the same, and later rotation turns about the
            // snapped point.
            if ((node.TransformationType & TransformationTypes.FreeformRotational) != 0)
            {
                // to effect the world translation, let's adjust our adjustment to the translation based on the rot pivot
                rotatePivotTranslation = node.RotatePivotTranslation;

                // ignore the rotate pivot component of the normalized origin result
                // by putting the node's rotate pivot at zero
                // we have to set the rot pivot to zero to ignore its relative influence when calculating node.Translation
                if (!rotatePivotTranslation.Equals(Vec3F.ZeroVector))
                    node.RotatePivotTranslation = Vec3F.ZeroVector;
            }

            node.Translation = node.Translation + translation + rotatePivotTranslation;
        }

        private void Clear()
        {
            if (s_context != null)
            {
                // The handler is removed before the context is dropped, so a rebinding never
                // subscribes twice.
                s_context.Recorder.CommandCancelled -= Recorder_CommandCancelled;
                s_context = null;
            }

            s_globalTransform = null;

            s_grid = null;
            s_renderableView = null;
            s_snapSettings = null;
            s_cancelDrag = false;
            s_nodes.Clear();
        }

        private static Matrix4F s_globalTransform;
        private static IGrid s_grid;
        private static HitElement s_controlHit = HitElement.None;
        private static DomEditorContext s_context;
        private static IRenderableView s_renderableView;
        private static ISnapSettings s_snapSettings;
        /// <summary>
        /// All manipulator state is static, so every instance shares one drag and one bound editor
        /// at a time.
        /// </summary>
        private static TranslatorControl s_translatorControl = new TranslatorControl(1);
        private static List<IRenderableNode> s_nodes = new List<IRenderableNode>();
        private static Pridaren.Editors.Commands.Command s_copyCommand;

        private static List<Vec3F> s_translations = new List<Vec3F>();
        private static List<Vec3F> s_rotations = new List<Vec3F>();
        private static List<Vec3F> s_rotatePivotTranslations = new List<Vec3F>();
        private static List<Vec3F> s_totalTranslation = new List<Vec3F>();
        private static bool s_copyAndMoving;
        private static bool s_cancelDrag;
        private static bool s_doingLogicalCommand;
        private static int s_hash;
        private static bool s_aligning;

        private static float s_onHitX;
        private static float s_onHitY;
        /// <summary>
        /// Control+Shift is the copy key and also contains both snap keys, so holding it turns on
        /// the snap tests too. OnHit then clears s_aligning for copies.
        /// </summary>
        private static Keys s_snapGridKey = Keys.Control;
        private static Keys s_snapGeometryKey = Keys.Shift;
        private static Keys s_autoCopyKey = Keys.Shift | Keys.Control;
    }
}
