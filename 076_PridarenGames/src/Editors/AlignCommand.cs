/*
 * Implements an editor command that aligns the selected source objects to one picked target object
 * through a modeless dialog. Showing the dialog seeds the sources from the current selection and
 * subscribes to selection changes. While the dialog is picking, the next selection becomes the
 * target instead, and EndTargetSelection then reselects the sources. Optional surface markers
 * record the point and normal the user clicked on the source and on the target, for use as a
 * reference point or orientation. Align runs as one recorded logical command: for each source it
 * copies orientation and scale in the target parent's space, then translates the source in world
 * space.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Collections;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Games.Viewers;
using Pridaren.Editors.PropertyEditing;

namespace Pridaren.Games.Editors
{
    // plugin to align sources to a single target by calculating offset translations
    public class AlignCommand : EditorCommandPlugin
    {
        // commands
        enum Command { Align }
        /// <summary>
        /// Tracks how the next selection change is handled: Picking takes it as the target, Picked
        /// ignores the one change raised by reselecting the sources, and NotPicking takes it as the
        /// new sources.
        /// </summary>
        enum TargetPickingState { NotPicking, Picking, Picked }

        private IControlHostService m_controlHostService;
        private DesignView m_designView;
        private AlignCommandDialog m_dialog;
        private TargetPickingState m_targetPicking;
        /// <summary>
        /// Surface markers for the last clicked point on the target and on the source; either may
        /// be null, and each is detached when replaced.
        /// </summary>
        private RenderSurfacePoint m_targetSurface;
        private RenderSurfacePoint m_sourceSurface;

        protected override bool Init(PluginDictionary plugins)
        {
            if (base.Init(plugins))
            {
                m_controlHostService = plugins.GetPlugin<IControlHostService>();
                ICommandService cmdService = plugins.GetPlugin<ICommandService>();
                CommandServices.RegisterCommand(cmdService, Command.Align, StandardMenu.Edit, StandardCommandGroup.EditOther,
                    Localization.Align, Localization.AlignInfo, this);
                ISettingsService settingsService = plugins.GetPlugin<ISettingsService>();
                // Exposes the Settings string property to the settings service under this fixed
                // GUID, so the dialog's settings are stored through it.
                settingsService.RegisterSettings(new Guid("{0A9FB232-FB6F-4ded-A5E5-6FF2A76C4104}"), 
                    new PropertyDescriptorCollection(new PropertyDescriptor[] {
                    new BoundPropertyDescriptor(this, "Settings", Localization.AlignSettings, null, null),
                }));
                m_designView = plugins.GetPlugin<DesignView>();
                m_dialog = new AlignCommandDialog(this);
                m_dialog.Owner = m_controlHostService.MainForm;
                m_dialog.VisibleChanged += dialog_VisibleChanged;
                m_dialog.OptionsChanged += dialog_OptionsChanged;
                // Highlight state pushed onto the target's node: a yellow wireframe over shaded
                // geometry with line thickness 2. InheritState is the bitwise complement of the
                // render mode bits, and OverrideChildState is set to those bits.
                m_targetRenderState.RenderMode = RenderMode.WireframeOverShadedWithHiddenLines;
                m_targetRenderState.InheritState = ~m_targetRenderState.RenderMode;
                m_targetRenderState.WireframeColor = new Vec4F(1, 1, 0, 1);
                m_targetRenderState.OverrideChildState = m_targetRenderState.RenderMode;
                m_targetRenderState.LineThickness = 2;
                m_targetRenderState.TextureName = 0;
                return true;
            }
            return false;
        }
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // The command is available only when the tag is Align and the design view has an open
            // context; with doing false only this availability is returned and the dialog is left
            // alone.
            bool result = Command.Align.Equals(commandTag) && m_designView.Context != null;
            if (result)
            {
                if (doing)
                {
                    // Controls are refreshed before Show so they reflect the current sources and
                    // target.
                    m_dialog.UpdateControls();
                    m_dialog.Show();
                    m_dialog.BringToFront();
                }
            }
            return result;
        }
        public string Settings
        {
            get { return m_dialog.Settings; }
            set { m_dialog.Settings = value; }
        }
        internal void Align(AlignmentOptions options)
        {
            // Target is null when none was picked and also once the picked target has left its
            // repository.
            if (Target == null)
            {
                System.Windows.Forms.MessageBox.Show(Localization.ExactlyOneTarget, Localization.AlignSelectionError);
                return;
            }
            // The lambda reads CurrentObjects when it runs, rebuilding paths from the tracked
            // source objects, and the recorder groups every transform edit under one logical
            // command named Align.
            m_designView.Context.Recorder.DoLogicalCommand(() => Align(CurrentObjects, Target, options), Localization.Align);
        }
        public void Align(ICollection<Path<DomObject>> sources, Path<DomObject> targetPath, AlignmentOptions options)
        {
            // Only the last element of the target path is used to find the node; if neither it nor
            // any ancestor yields an IRenderableNode, nothing is aligned.
            var target = GetNode(targetPath.Last);
            if (target == null)
                return;
            // targetParent may be null when no ancestor of the target yields a node;
            // ChangeObjectSpace then only detaches the source.
            var targetParent = GetNode(target.InternalObject.Parent);
            var sourcesToAlign = new LinkedList<Path<DomObject>>();
            IRenderableNode targetCheck;
            // Sources no longer in a repository are skipped, as is any source whose nearest node
            // is the target node itself, so a target that is also selected is not aligned to
            // itself.
            foreach (var source in sources)
            {
                if (source.Last.Repository != null)
                {
                    targetCheck = GetNode(source.Last);
                    if (targetCheck != target)
                        sourcesToAlign.AddLast(source);
                }
            }
            if (sourcesToAlign.Count == 0)
                return;
            var cm = targetPath.Last.Repository.ConstraintManager;
            IRenderableNode sourceNode;
            IRenderableNode sourceParent;
            AlignmentOptions sourceOptions;
            foreach (var source in sourcesToAlign)
            {
                sourceNode = GetNode(source.Last);
                if (sourceNode == null)
                    continue;
                // Options are copied for each source, so turning off normal use here never changes
                // the caller's options object.
                sourceOptions = new AlignmentOptions(options);
                if (m_targetSurface == null || !m_targetSurface.SurfaceNormalValid)
                    sourceOptions.UseTargetNormal = false;
                if (m_sourceSurface == null || !m_sourceSurface.SurfaceNormalValid)
                    sourceOptions.UseSourceNormal = false;

                // Order matters: the source is moved under the target's parent so its local
                // rotation and scale are in the same space as the target's, those are copied, the
                // source goes back to its own parent, and only then is its world position
                // adjusted, because AlignPositionWorld computes the offset through the source's
                // own path. Tick is called after every step, before the next step reads
                // transforms.
                sourceParent = GetNode(sourceNode.InternalObject.Parent);
                ChangeObjectSpace(sourceNode, sourceParent, targetParent);
                cm.Tick();
                AlignOrientationLocal(sourceNode, target, sourceOptions);
                cm.Tick();
                AlignScaleLocal(sourceNode, target, sourceOptions.ScaleAxes);
                cm.Tick();
                ChangeObjectSpace(sourceNode, targetParent, sourceParent);
                cm.Tick();
                AlignPositionWorld(source, sourceOptions.SourcePosition, targetPath, sourceOptions.TargetPosition, sourceOptions.PositionAxes);
                cm.Tick();
            }
        }

        // get the node of an object or its first ancestor that hosts one
        private static IRenderableNode GetNode(DomObject obj)
        {
            // Returns null when obj is null or no object up the parent chain yields an
            // IRenderableNode.
            IRenderableNode node = null;
            while (obj != null)
            {
                node = obj.CreateInterface<IRenderableNode>();
                if (node != null)
                    break;
                obj = obj.Parent;
            }
            return node;
        }
        // change the object space of a node
        private static void ChangeObjectSpace(IRenderableNode node, IRenderableNode source, IRenderableNode target)
        {
            // A null parent skips that half: with no old parent the node is only added, and with
            // no new parent it is only removed.
            if (source != null)
                TransformUtils.RemoveChild(source, node);
            if (target != null)
                TransformUtils.AddChild(target, node);
        }
        // align axes for local orientation
        private void AlignOrientationLocal(IRenderableNode source, IRenderableNode target, AlignmentOptions options)
        {
            // Returns unchanged when no orientation axes are requested, when the target's
            // transformation type excludes rotation, or when the source is not a game object or
            // excludes rotation.
            ConstraintAxes constraint = options.OrientationAxes;
            if (constraint == ConstraintAxes.None)
                return;
            // if target object is also a node, make sure we're not partially aligning with a locked local orientation
            if (target != null && (target.TransformationType & TransformationTypes.Rotation) == 0)
                return;
            // always exclude source nodes without local orientation as well
            if (!source.Is<IGameObject>() || (source.TransformationType & TransformationTypes.Rotation) == 0)
                return;

            Vec3F euler;
            euler = new Vec3F();
            // With a source normal, the source is turned so its reversed normal points along the
            // up direction: the target's normal when that is in use, otherwise the design view's
            // up axis.
            if (options.UseSourceNormal)
            {
                Vec3F up;
                if (options.UseTargetNormal)
                    up = m_targetSurface.WorldSurfaceNormal;
                else
                    up = TransformUtils.GetUpVector(m_designView.AxisSystem);
                
                Vec3F source_n = m_sourceSurface.WorldSurfaceNormal * -1;
                // cosUp is the cosine of the angle between the reversed source normal and up. Near
                // 1 no turn is needed; near -1 the cross product would be close to zero, so a
                // scale by -1 on all axes is used instead; otherwise the turn is acos(cosUp) about
                // their cross product. For example, a source normal (1,0,0) gives source_n
                // (-1,0,0); against up (0,0,1) the cosine is 0, the angle pi/2 and the axis
                // (0,1,0).
                float cosUp = Vec3F.Dot(source_n, up);
                Matrix4F normalRotMatrix;
                if (cosUp > 0.9999f)
                {
                    normalRotMatrix = Matrix4F.Identity;
                }
                else if (cosUp < -0.9999f)
                {
                    normalRotMatrix = new Matrix4F();
                    normalRotMatrix.Scale(new Vec3F( -1, -1, -1));
                }
                else
                {
                    double ang = Math.Acos(cosUp);
                    var axis = Vec3F.Cross(source_n, up);
                    normalRotMatrix = Matrix4F.RotAxisRH(axis, (float)ang);
                }
                // The source's current rotation is combined with the normal rotation, and the
                // result is read back as Euler angles for the per-axis copy below.
                Matrix4F tmpMatrix = new Matrix4F();
                tmpMatrix.Rotation(source.Rotation);
                var newMatrix = Matrix4F.Multiply(tmpMatrix, normalRotMatrix);
                newMatrix.GetEulerAngles(out euler.X, out euler.Y, out euler.Z);
            }
            else if (options.UseTargetNormal)
            {
                // orientation align with target normal is an absolute alignment (it overrides the previous source object rotation)
                if (!m_targetSurface.SurfaceNormalValid)
                    throw new InvalidOperationException("target's surface normal is not valid");
                // RotateToVector turns the source's rotation toward the target's world normal in
                // the view's axis system. Align clears UseTargetNormal when that normal is
                // invalid, so through Align the check above does not throw.
                euler = TransformUtils.RotateToVector(source.Rotation, m_targetSurface.WorldSurfaceNormal, m_designView.AxisSystem);
            }
            else
                euler = target.Rotation;
            // Only requested axes take the computed angle; the others keep the source's value.
            // With X and Z constrained, a source rotation (10,20,30) and computed (0,45,90) give
            // (0,20,90). The property is written only when a component changed.
            Vec3F newRot = new Vec3F(source.Rotation);
            if ((constraint & ConstraintAxes.X) != 0)
                newRot.X = euler.X;
            if ((constraint & ConstraintAxes.Y) != 0)
                newRot.Y = euler.Y;
            if ((constraint & ConstraintAxes.Z) != 0)
                newRot.Z = euler.Z;
            if (newRot != source.Rotation)
                source.Rotation = newRot;
        }
        // align axes for scale
        private static void AlignScaleLocal(IRenderableNode source, IRenderableNode target, ConstraintAxes axes)
        {
            // Precondition: target is non-null, since Align returns early when the target node is
            // null.
            if (axes == ConstraintAxes.None)
                return;
            // if target object is also a node, make sure we're not partially aligning with a locked local scale
            if ((target.TransformationType & TransformationTypes.Scale) == 0)
                return;
            // always exclude source objects without local scale as well
            if (!source.Is<IGameObject>() || (source.TransformationType & TransformationTypes.Scale) == 0)
                return;

            // Copies the target's local scale on the requested axes only: with X constrained,
            // source (1,1,1) and target (2,3,4) give (2,1,1). The setter runs only on a change.
            Vec3F newScale;
            Vec3F targetScale = target.Scale;
            Vec3F sourceScale = source.Scale;
            newScale = new Vec3F(sourceScale);
            if ((axes & ConstraintAxes.X) != 0)
                newScale.X = targetScale.X;
            if ((axes & ConstraintAxes.Y) != 0)
                newScale.Y = targetScale.Y;
            if ((axes & ConstraintAxes.Z) != 0)
                newScale.Z = targetScale.Z;
            if (newScale != sourceScale)
                source.Scale = newScale;
        }
        // align axes for world position
        private void AlignPositionWorld(Path<DomObject> sourcePath, PositionCalculation sourceCalc, Path<DomObject> targetPath, PositionCalculation targetCalc, ConstraintAxes axes)
        {
            // Nothing moves when no position axes are requested or when the target's reference
            // point cannot be computed.
            if (axes == ConstraintAxes.None)
                return;
            // The target marker supplies a point only if it exists and its point is valid;
            // otherwise surfacePoint stays null and the SurfacePoint method fails.
            Vec3F? targetSurfacePoint = null;
            bool targetPointValid = false;
            if (m_targetSurface != null)
            {
                targetPointValid = m_targetSurface.SurfacePointValid;
                if (targetPointValid)
                    targetSurfacePoint = m_targetSurface.WorldSurfacePoint;
            }
            Vec3F targetWorldPosition;
            if(!GetWorldPosition(targetPath, targetCalc, m_designView.AxisSystem, targetPointValid, targetSurfacePoint, out targetWorldPosition))
                return;
            var source = GetNode(sourcePath.Last);
            // The source must be a game object whose transformation type allows translation;
            // otherwise it is left where it is.
            if (source != null && source.Is<IGameObject>()  && (source.TransformationType & TransformationTypes.Translation) != 0)
            {
                Vec3F? sourceSurfacePoint = null;
                Boolean sourcePointValid = false;
                if (m_sourceSurface != null)
                {
                    sourcePointValid = m_sourceSurface.SurfacePointValid;
                    if (sourcePointValid)
                        sourceSurfacePoint = m_sourceSurface.WorldSurfacePoint;
                }
                Vec3F sourceWorldPosition;
                if(!GetWorldPosition(sourcePath, sourceCalc, m_designView.AxisSystem, sourcePointValid, sourceSurfacePoint, out sourceWorldPosition))
                    return;
                // Offset components on unrequested axes stay zero, so those axes don't move. With
                // Y constrained, target point (5,2,0) and source point (1,7,3) give offset
                // (0,-5,0).
                Vec3F targetOffset;
                targetOffset = new Vec3F();
                if ((axes & ConstraintAxes.X) != 0)
                    targetOffset.X = targetWorldPosition.X - sourceWorldPosition.X;
                if ((axes & ConstraintAxes.Y) != 0)
                    targetOffset.Y = targetWorldPosition.Y - sourceWorldPosition.Y;
                if ((axes & ConstraintAxes.Z) != 0)
                    targetOffset.Z = targetWorldPosition.Z - sourceWorldPosition.Z;
                if (targetOffset != Vec3F.ZeroVector)
                {
                    // targetOffset (world) = parent path * parentChildOffset
                    // parentChildOffset = inverse(parent path) * targetOffset (world)
                    var parentPath = TransformUtils.CalcPathTransform(sourcePath, sourcePath.Count - 2);
                    Matrix4F invParentPath = new Matrix4F();
                    invParentPath.Invert(parentPath);
                    invParentPath.TransformVector(targetOffset, out targetOffset);
                    source.Translation = source.Translation + targetOffset;
                }
            }
        }
        // get position of Pivot, Center, Minimum, Maximum points in world space
        private static Boolean GetWorldPosition(Path<DomObject> path, PositionCalculation method, AxisSystemType axisSystem, bool validSurfacePoint, Vec3F? surfacePoint, out Vec3F position)
        {
            // Returns false after writing an info message when no pivot node or no surface point
            // is available; position is then the zero vector.
            position = new Vec3F();
            IRenderableNode targetNode = null;
            // The loop walks from the last path element toward the root and stops at the first
            // element that yields an IRenderableNode.
            if (method == PositionCalculation.PivotPoint)
            {
                // search up the path to the first valid node (which has snap info)
                for (int i = path.Count; --i >= 0; )
                {
                    targetNode = path[i].CreateInterface<IRenderableNode>();
                    if (targetNode != null)
                        break;
                }
                if (targetNode == null)
                {
                    Outputs.WriteLine(OutputMessageType.Info, string.Format(Localization.NoPivotPointAvailable, path.Last.Id));
                    return false;
                }
                // The pivot's world point is the node's translation transformed by the accumulated
                // transform of the path up to its second-to-last element, plus the snap offset for
                // pivot mode.
                var snapFromOffset = TransformUtils.CalcSnapFromOffset(targetNode, SnapFromMode.Pivot, axisSystem);
                var parentPath = TransformUtils.CalcPathTransform(path, path.Count - 2);
                Vec3F worldPosition = new Vec3F();
                parentPath.Transform(targetNode.Translation, out worldPosition);
                position = worldPosition + snapFromOffset;
            }
            else if (method == PositionCalculation.SurfacePoint)
            {
                if (validSurfacePoint)
                    position = surfacePoint.Value;
                else
                {
                    Outputs.WriteLine(OutputMessageType.Info, string.Format(Localization.NoSurfacePointAvailable, path.Last.Id));
                    return false;
                }
            }
            else
            {
                // The remaining methods use the path's world bounding box; a method value matched
                // by none of them leaves position at zero and still returns true.
                var bb = TransformUtils.CalcWorldBoundingBox(path);
                if (method == PositionCalculation.Center)
                    position = bb.Centroid;
                else if (method == PositionCalculation.Minimum)
                    position = bb.Min;
                else if (method == PositionCalculation.Maximum)
                    position = bb.Max;
                else if (method == PositionCalculation.BottomCenter)
                {
                    // BottomCenter takes the centroid and lowers it to the box minimum along the
                    // up axis: Y for a Y-up system, Z otherwise. A box from (0,0,0) to (2,4,6)
                    // gives (1,0,3) with Y up.
                    position = bb.Centroid;
                    if (axisSystem == AxisSystemType.Yup)
                        position.Y = bb.Min.Y;
                    else
                        position.Z = bb.Min.Z;
                }
            }
            return true;
        }

        /// <summary>
        /// Sources are held as IGameObject instances rather than paths, so their paths are rebuilt
        /// from their current location each time CurrentObjects is read; the set holds each object
        /// once.
        /// </summary>
        private readonly Pridaren.Collections.Set<IGameObject> m_sources = new Pridaren.Collections.Set<IGameObject>();
        private ICollection<Path<DomObject>> CurrentObjects
        {
            get
            {
                // Each read builds a new list and leaves out objects that have left their
                // repository.
                var result = new List<Path<DomObject>>(m_sources.Count);
                foreach (var source in m_sources)
                {
                    if (source.InternalObject.Repository != null)
                    {
                        var path = new Path<DomObject>(source.InternalObject.GetPath());
                        result.Add(path);
                    }
                }
                return result;
            }
            set
            {
                // Setting replaces all sources and drops the source marker, detaching it first.
                // Paths whose last object is not a game object, or repeat one already held, are
                // ignored, and the dialog then receives the filtered list.
                m_sources.Clear();
                if (m_sourceSurface != null)
                {
                    m_sourceSurface.Attach(null);
                    m_sourceSurface = null;
                }
                if (value != null)
                {
                    foreach (var path in value)
                    {
                        var snode = path.Last.CreateInterface<IGameObject>();
                        if (snode != null && !m_sources.Contains(snode))
                            m_sources.Add(snode);
                    }
                }
                m_dialog.CurrentObjects = CurrentObjects;
            }
        }
        private Path<DomObject> m_target;
        private readonly RenderState m_targetRenderState = new RenderState();
        private Path<DomObject> Target
        {
            get
            {
                // A target whose last object has left its repository is forgotten here, so callers
                // see null.
                if (m_target != null)
                {
                    if (m_target.Last.Repository == null)
                        m_target = null;
                }
                return m_target;
            }
            set
            {
                // The old target loses its highlight state and its marker is detached before the
                // new target is stored.
                if (m_target != null && m_designView != null)
                {
                    var node = m_designView.FindNode(m_target);
                    if (node != null)
                        node.StateStack.Remove(m_targetRenderState);
                }
                if (m_targetSurface != null)
                {
                    m_targetSurface.Attach(null);
                    m_targetSurface = null;
                }
                m_target = value;
                m_dialog.Target = value;
                if (m_target != null && m_designView != null)
                {
                    var target = m_designView.FindNode(m_target);
                    if (target != null)
                    {
                        // The highlight is pushed at most once per node. If the target's marker is
                        // the same object as the source marker, it is taken over without
                        // re-attaching and the source marker reference is cleared; otherwise it is
                        // attached to the target node. Target markers are red.
                        if (!target.StateStack.Contains(m_targetRenderState))
                            target.StateStack.Push(m_targetRenderState);
                        var ts = target.DomObject.CreateInterface<RenderSurfacePoint>();
                        if (ts != null)
                        {
                            if (ts == m_sourceSurface)
                                m_sourceSurface = null;
                            else
                                ts.Attach(target);
                            ts.Color = new Vec4F(1.0f, 0.0f, 0.0f, 1.0f);
                            m_targetSurface = ts;
                        }
                    }
                }
            }
        }
        internal void BeginTargetSelection()
        {
            // While in Picking, the next selection change is taken as the target rather than as
            // sources.
            m_targetPicking = TargetPickingState.Picking;
        }
        internal void EndTargetSelection()
        {
            // Reselecting the sources raises a selection change; the Picked state makes the
            // handler consume that one change instead of treating it as a new source selection.
            m_targetPicking = TargetPickingState.Picked;
            var sources = new List<Path<DomObject>>(m_sources.Count);
            foreach (var source in m_sources)
                sources.Add(new Path<DomObject>(source.InternalObject.GetPath()));
            m_designView.Context.Selection.SetRange(sources);
        }
        private void Reset()
        {
            // Clears the target with its highlight and marker, the sources with their marker, and
            // the dialog; called when the dialog is hidden.
            m_targetPicking = TargetPickingState.NotPicking;
            Target = null;
            CurrentObjects = null;
            m_sources.Clear();
            m_dialog.Reset();
        }

        private void dialog_VisibleChanged(object sender, EventArgs e)
        {
            // Opening seeds the sources from the current selection before subscribing, so that
            // first read is not handled as a change. Closing unsubscribes, resets everything and
            // refreshes the view after highlights and markers were removed.
            if (m_dialog.Visible)
            {
                var context = m_designView.Context;
                CurrentObjects = context.Selection.GetSnapshot();
                context.Selection.Changed += context_SelectionChanged;
            }
            else
            {
                var context = m_designView.Context;
                context.Selection.Changed -= context_SelectionChanged;
                Reset();
                if (m_designView != null)
                    m_designView.Refresh();
            }
        }

        private void context_SelectionChanged(object sender, EventArgs e)
        {
            if (!m_dialog.Visible)
                return;
            if (m_targetPicking == TargetPickingState.Picking)
            {
                // target selection
                var snapshot = m_designView.Context.Selection.GetSnapshot();
                // Selecting nothing clears the target, exactly one object becomes the target, and
                // with several selected the target is left unchanged.
                if (snapshot.Length == 0)
                    Target = null;
                else if (snapshot.Length == 1)
                    Target = snapshot[0];
                // sets m_targetSurface, hides and doesn't show
                bool pointValid, normalValid;
                Vec3F point, normal;
                // A point and normal come from the last hit only when exactly one object is
                // selected, and a marker exists only if the target yields a RenderSurfacePoint.
                // Here the marker is shown only when the target position method is SurfacePoint.
                GetSurfaceInfo(snapshot.Length, out pointValid, out point, out normalValid, out normal);
                if (m_targetSurface != null)
                {
                    if (pointValid)
                    {
                        m_targetSurface.WorldSurfacePoint = point;
                        if (normalValid)
                            m_targetSurface.WorldSurfaceNormal = normal;
                        bool show = (m_dialog.GetOptions().TargetPosition == PositionCalculation.SurfacePoint);
                        m_targetSurface.Enabled = show;
                    }
                }
                m_dialog.FinishedPickingTarget();
            }
            // when selecting to show the target
            // cannot do this from the OK button or else it would undo the target reset selection operation
            else if (m_targetPicking == TargetPickingState.Picked)
                m_targetPicking = TargetPickingState.NotPicking;
            // source selection
            else if (m_targetPicking == TargetPickingState.NotPicking)
            {
                // A source selection replaces the sources and always discards the old source
                // marker. A new one comes from the first selected path whose object yields a
                // RenderSurfacePoint other than the target's and has a node in the view.
                CurrentObjects = m_designView.Context.Selection.GetSnapshot();
                // discard source surface, don't show it
                if (m_sourceSurface != null)
                {
                    m_sourceSurface.Attach(null);
                    m_sourceSurface = null;
                }
                bool pointValid, normalValid;
                Vec3F point, normal;
                GetSurfaceInfo(CurrentObjects.Count, out pointValid, out point, out normalValid, out normal);
                if (pointValid)
                {
                    foreach (var src in CurrentObjects)
                    {
                        var ts = src.Last.CreateInterface<RenderSurfacePoint>();
                        // don't include itself as a source
                        if (ts != null && ts != m_targetSurface)
                        {
                            var n = m_designView.FindNode(src);
                            if (n == null)
                                continue;
                            m_sourceSurface = ts;
                            m_sourceSurface.Attach(n);
                            // Source markers are green and are shown here only when the source
                            // position method is SurfacePoint.
                            m_sourceSurface.Color = new Vec4F(0, 1, 0, 1);
                            m_sourceSurface.WorldSurfacePoint = point;
                            if (normalValid)
                                m_sourceSurface.WorldSurfaceNormal = normal;
                            bool show = (m_dialog.GetOptions().SourcePosition == PositionCalculation.SurfacePoint);
                            m_sourceSurface.Enabled = show;
                            break;
                        }
                    }
                }
            }
            // Controls are updated after every handled change, including the one consumed in the
            // Picked state.
            m_dialog.UpdateControls();
        }
        private void dialog_OptionsChanged(object sender, EventArgs e)
        {
            // SurfaceControl only to sources and target if needed, which might not be the users' current selection
            AlignmentOptions options = m_dialog.GetOptions();
            // A marker is visible when its position method is SurfacePoint, or when its normal is
            // used and some orientation axis is requested; the view is refreshed only if some
            // marker's visibility actually changed.
            bool changed = false;
            if (m_sourceSurface != null)
            {
                bool visible = (options.SourcePosition == PositionCalculation.SurfacePoint ||
                    options.UseSourceNormal && options.OrientationAxes != ConstraintAxes.None);
                if (m_sourceSurface.Enabled != visible)
                {
                    m_sourceSurface.Enabled = visible; 
                    changed = true;
                }
            }
            if (m_targetSurface != null)
            {
                bool visible = (options.TargetPosition == PositionCalculation.SurfacePoint ||
                    options.UseTargetNormal && options.OrientationAxes != ConstraintAxes.None);
                if (m_targetSurface.Enabled != visible)
                {
                    m_targetSurface.Enabled = visible;
                    changed = true;
                }
            }
            if (changed)
                m_designView.Refresh();
        }
        private void GetSurfaceInfo(int selectionCount, out bool pointValid, out Vec3F point, out bool normalValid, out Vec3F normal)
        {
            // All outputs start false and zero, and stay so unless exactly one object is selected
            // and the view has at least one hit.
            pointValid = false;
            normalValid = false;
            point = new Vec3F();
            normal = new Vec3F();
            if (selectionCount == 1)
            {
                var hits = m_designView.LastHits;
                if (hits != null && hits.Count > 0)
                {
                    var hit = hits[0];
                    // Only the first hit is used. With vertex snapping on, its nearest vertex is
                    // preferred over the world intersection. The normal is taken whenever the hit
                    // has one, whichever point was chosen.
                    if (m_designView.SnapVertex && hit.HasNearestVert)
                    {
                        point = hit.NearestVert;
                        pointValid = true;
                    }
                    else if (hit.HasWorldIntersection)
                    {
                        point = hit.WorldIntersection;
                        pointValid = true;
                    }
                    if (hit.HasNormal)
                    {
                        normal = hit.Normal;
                        normalValid = true;
                    }
                }
            }
        }
    }
}
