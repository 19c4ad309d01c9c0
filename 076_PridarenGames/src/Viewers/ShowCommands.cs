/*
 * Registers seven view commands (hide, show last hidden, show, isolate, show all, fit, fit in all
 * views) and carries them out on the scene shown by the active renderable view. Init takes the
 * scene from the render context service. ActivateTarget records the current view and editor
 * context, and DoCommand sends each command tag to a helper. Hide records each batch of hidden
 * objects on a stack so ShowLast can restore them in reverse order. The fit commands merge
 * bounding boxes into a sphere and zoom the camera onto it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Games;

using Sce.Atf;
using Sce.Atf.Applications;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Games.Viewers
{
    /// <summary>
    /// Editor context command implementation</summary>
    public class ShowCommands : EditorCommandPlugin
    {
        /// <summary>
        /// Tags used both to register the commands and to dispatch them in DoCommand and
        /// GetCommandName.
        /// </summary>
        protected enum Command
        {
            Hide,
            ShowLast,
            Show,
            Isolate,
            ShowAll,
            Fit,
            FitAll,
        }

        /// <summary>
        /// Single group so all seven commands sit together under the View menu.
        /// </summary>
        private enum CommandGroup
        {
            Show
        }

        /// <summary>
        /// Registers nothing if base initialization fails; otherwise caches the scene from
        /// RenderContextService and registers each command with its menu text, tooltip, shortcut
        /// and icon.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            bool ok = base.Init(plugins);
            if (ok)
            {
                RenderContextService rendererService = plugins.GetPlugin<RenderContextService>();
                m_scene = rendererService.Scene;

                CommandServices.RegisterCommand(CommandService, Command.Hide, StandardMenu.View, CommandGroup.Show, Localization.Hide, Localization.HideSelection, Keys.H, Resources.HideImage, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
                CommandServices.RegisterCommand(CommandService, Command.ShowLast, StandardMenu.View, CommandGroup.Show, Localization.ShowLast, Localization.ShowLast, Keys.H | Keys.Control, Resources.ShowImage, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
                CommandServices.RegisterCommand(CommandService, Command.Show, StandardMenu.View, CommandGroup.Show, Localization.Show, Localization.ShowSelection, Keys.H | Keys.Shift, Resources.ShowImage, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
                CommandServices.RegisterCommand(CommandService, Command.ShowAll, StandardMenu.View, CommandGroup.Show, Localization.ShowAll, Localization.ShowAll, Keys.R | Keys.Shift, Resources.ShowAllImage, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
                CommandServices.RegisterCommand(CommandService, Command.Isolate, StandardMenu.View, CommandGroup.Show, Localization.Isolate, Localization.Isolate, Keys.I, Resources.IsolateImage, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
                CommandServices.RegisterCommand(CommandService, Command.Fit, StandardMenu.View, CommandGroup.Show, Localization.FitInActiveView, Localization.CenterSelection, Keys.F, StandardIcon.FitToSize, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
                // Fit in all views gets no icon and only menu visibility, so unlike the others it
                // has no toolbar button.
                CommandServices.RegisterCommand(CommandService, Command.FitAll, StandardMenu.View, CommandGroup.Show, Localization.FitInAllViews, Localization.FitInAllViews, Keys.F | Keys.Shift, null, CommandVisibility.Menu, this);
            }

            return ok;
        }

        /// <summary>
        /// Non-view targets leave m_view unchanged, so commands keep acting on the last active
        /// view.
        /// </summary>
        public override void ActivateTarget(CommandContext target)
        {
            IRenderableView view = target as IRenderableView;
            if (view != null)
            {
                m_view = view;
            }

            DomEditor editor = target as DomEditor;
            // Switching to a different editor context clears the hide stack, so ShowLast never
            // restores objects hidden in another context.
            if (editor != null && editor.Context != m_context)
            {
                m_hideStack.Clear();
                m_context = editor.Context;
            }

            Trace.WriteLine(target.ToString());
            base.ActivateTarget(target);
        }

        /// <summary>
        /// A renderable view gets the full shared command list; any other target offers only fit in
        /// all views.
        /// </summary>
        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            IRenderableView editor = target as IRenderableView;
            if (editor != null)
            {
                return s_commands;
            }
            else
            {
                List<object> commands = new List<object>();
                commands.Add(Command.FitAll);
                return commands;
            }
        }

        /// <summary>
        /// Zooms the active control onto the current selection only when its bounding sphere's
        /// radius is below zoomLimit; for example, radius 4 with limit 10 zooms, radius 12 does
        /// not. An empty selection does nothing.
        /// </summary>
        public void FitSelection(int zoomLimit)
        {
            ICollection<Path<DomObject>> selection = m_context.Selection;
            if (selection.Count == 0)
            {
                return;
            }

            Sphere3F sphere = Fit(selection);
            ZoomOnSphere(sphere, m_view.ActiveControl, zoomLimit);
        }

        /// <summary>
        /// When doing is false nothing changes and the return value only reports whether the
        /// command applies; when true the command runs. Nothing applies without an active view.
        /// </summary>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            if (m_view == null)
            {
                return false;
            }

            DesignControl designControl = m_view.ActiveControl;

            // hack to make StandardCommand.FitAll work (as in FrameSelected Cmd)
            if (commandTag.Equals(StandardCommand.FitAll))
            {
                commandTag = Command.Fit;
            }

            // ShowAll needs no selection and recursively makes every scene node with a visible
            // interface visible.
            if ((Command)commandTag == Command.ShowAll)
            {
                if (doing)
                {
                    SetVisibility(m_scene, true);
                    designControl.Invalidate();
                }
                return true;
            }

            // ShowLast also ignores the selection and applies only while the hide stack is not
            // empty.
            if ((Command)commandTag == Command.ShowLast)
            {
                return ShowLastHidden(doing, designControl);
            }

            // Selection-based commands run only if every selected leaf exposes IVisible; one
            // object without it disables Hide, Show, Isolate, Fit and FitAll for the whole
            // selection.
            ICollection<Path<DomObject>> selection = editor.LogicalSelection;
            if (selection.Count > 0)
            {
                // prevent doing nothing if selection contains non-visible objects
                foreach (Path<DomObject> path in selection)
                {
                    IVisible visible = path.Last.CreateInterface<IVisible>();
                    if (visible == null)
                    {
                        return false;
                    }
                }

                if (doing)
                {
                    switch ((Command)commandTag)
                    {
                        case Command.Hide:
                            HideSelection(selection);
                            break;
                        case Command.Show:
                            ShowSelection(selection);
                            break;
                        case Command.Isolate:
                            IsolateSelection(selection, designControl);
                            break;
                        case Command.Fit:
                            Fit(selection, designControl);
                            break;
                        case Command.FitAll:
                            IEnumerable<DesignControl> designControls = m_view.GetControls();
                            foreach (DesignControl control in designControls)
                            {
                                Fit(selection, control);
                            }
                            break;
                    }
                    // After any selection command only the active control is repainted, even when
                    // FitAll has moved the cameras of other controls.
                    designControl.Invalidate();
                }
                return true;
            }

            // With an empty selection, Fit and FitAll frame the whole scene instead.
            if ((Command)commandTag == Command.Fit)
            {
                if (doing)
                {
                    FitScene(designControl);
                }
                return true;

            }

            if ((Command)commandTag == Command.FitAll)
            {
                if (doing)
                {
                    IEnumerable<DesignControl> designControls = m_view.GetControls();
                    foreach (DesignControl control in designControls)
                    {
                        FitScene(control);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a tag to its localized display name; a tag outside the enum yields an empty string.
        /// </summary>
        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            string commandName = string.Empty;
            switch ((Command)commandTag)
            {
                case Command.Hide:
                    commandName = Localization.Hide;
                    break;
                case Command.ShowLast:
                    commandName = Localization.ShowLast;
                    break;
                case Command.Show:
                    commandName = Localization.Show;
                    break;
                case Command.ShowAll:
                    commandName = Localization.ShowAll;
                    break;
                case Command.Isolate:
                    commandName = Localization.Isolate;
                    break;
                case Command.Fit:
                    commandName = Localization.Fit;
                    break;
                case Command.FitAll:
                    commandName = Localization.FitAll;
                    break;
            }
            return commandName;
        }

        /// <summary>
        /// Hides the leaf object of each selected path and gathers the hidden ones into one
        /// weak-reference list, so a single ShowLast undoes the whole batch.
        /// </summary>
        private void HideSelection(ICollection<Path<DomObject>> selection)
        {
            WeakReferenceList<IVisible> hiddenObjects = new WeakReferenceList<IVisible>();

            DomObject domObject;
            IVisible visible;
            foreach (Path<DomObject> path in selection)
            {
                domObject = path.Last;
                visible = domObject.CreateInterface<IVisible>();
                if (visible != null)
                {
                    visible.Visible = false;

                    // record it for a future ShowLastHidden command
                    hiddenObjects.AddReference(visible);
                }
            }

            // push last hidden on stack
            if (!hiddenObjects.Empty)
            {
                m_hideStack.Push(hiddenObjects);
            }
        }

        /// <summary>
        /// Pops the most recent hide batch and makes its objects visible again; returns false when
        /// nothing has been hidden, which also disables the command.
        /// </summary>
        private bool ShowLastHidden(bool doing, DesignControl control)
        {
            if (m_hideStack.Count > 0)
            {
                if (doing)
                {
                    WeakReferenceList<IVisible> hidden = m_hideStack.Pop();
                    foreach (IVisible visible in hidden.GetReferences())
                    {
                        visible.Visible = true;
                    }

                    control.Invalidate();
                }
                return true;
            }
            return false;
        }

        private void ShowSelection(ICollection<Path<DomObject>> selection)
        {
            DomObject domObject;
            IVisible visible;
            foreach (Path<DomObject> path in selection)
            {
                domObject = path.Last;
                visible = domObject.CreateInterface<IVisible>();
                if (visible != null)
                {
                    visible.Visible = true;
                }
            }
        }

        /// <summary>
        /// Applies the visibility to this node and then to every descendant, recursing even through
        /// nodes whose object has no IVisible.
        /// </summary>
        private void SetVisibility(SceneNode node, bool visibility)
        {
            if (node.DomObject is DomObject)
            {
                IVisible visible = node.DomObject.CreateInterface<IVisible>();
                if (visible != null)
                {
                    visible.Visible = visibility;
                }
            }

            foreach (SceneNode child in node.Children)
            {
                SetVisibility(child, visibility);
            }
        }

        /// <summary>
        /// Isolation runs in two passes: the first pass hides everything off each selected path,
        /// and the second pass re-shows every path and subtree. The second pass is needed with
        /// several selections because hiding for one path hides objects on the other paths.
        /// </summary>
        private void IsolateSelection(ICollection<Path<DomObject>> selection, DesignControl designControl)
        {
            // hide all but selection
            foreach (Path<DomObject> path in selection)
            {
                // HideAllButPath stops at the path's leaf, so the leaf's own subtree is left as it
                // was; SetVisibility below makes it visible.
                HideAllButPath(m_scene, path);
            }

            // ensure path of selected objects is Visible
            foreach (Path<DomObject> path in selection)
            {
                // traverse path to ensure visibility
                foreach (DomObject domObject in path)
                {
                    IVisible visible = domObject.CreateInterface<IVisible>();
                    if (visible != null)
                    {
                        visible.Visible = true;
                    }
                }

                // ensure all children of selected objects are visible
                SceneNode node = m_scene.FindNode(path.Last);
                if (node != null)
                {
                    SetVisibility(node, true);
                }
            }

            // After isolating, the active view is framed on the selection.
            Fit(selection, designControl);
        }

        /// <summary>
        /// Walks the scene tree and hides every object not on the path, from the root down to the
        /// path's last object; below that object nothing is touched.
        /// </summary>
        private void HideAllButPath(SceneNode node, Path<DomObject> path)
        {
            if (node.DomObject is DomObject && !path.Contains(node.DomObject))
            {
                IVisible visible = node.DomObject.CreateInterface<IVisible>();
                if (visible != null)
                {
                    visible.Visible = false;
                }
            }

            if (node.DomObject is DomObject && node.DomObject == path.Last)
            {
                // if we're at the path's last object, stop recursing
                return;
            }

            foreach (SceneNode child in node.Children)
            {
                HideAllButPath(child, path);
            }
        }

        /// <summary>
        /// Computes the selection's bounding sphere and zooms with no radius limit.
        /// </summary>
        private void Fit(ICollection<Path<DomObject>> selection, DesignControl designControl)
        {
            Sphere3F sphere = Fit(selection);
            ZoomOnSphere(sphere, designControl);
        }

        /// <summary>
        /// Merges one sphere per path, built from the deepest object on that path that exposes
        /// IBoundable; paths without any such object add nothing, and an empty selection returns
        /// Sphere3F.Empty.
        /// </summary>
        private Sphere3F Fit(ICollection<Path<DomObject>> selection)
        {
            Sphere3F sphere = Sphere3F.Empty;

            IBoundable boundable;
            int i;
            foreach (Path<DomObject> path in selection)
            {
                boundable = null;
                // find the last (closest to leaf) object with a bounding box
                i = path.Count;
                // Scans from the leaf toward the root; if nothing is found, i ends at -1 and
                // boundable stays null.
                while (--i >= 0)
                {
                    boundable = path[i].CreateInterface<IBoundable>();
                    if (boundable != null)
                    {
                        break;
                    }
                }
                if (boundable != null)
                {
                    Sphere3F childSphere = new Sphere3F();
                    childSphere.Extend(boundable.BoundingBox);
                    // The box is taken in the bounded object's parent space, so the transform
                    // accumulates the path up to index i - 1, that object's parent; for a bounded
                    // leaf of a path of 3 objects that is indices 0 and 1.
                    var transform = TransformUtils.CalcPathTransform(path, i - 1);
                    childSphere.Transform(transform);
                    sphere.Extend(childSphere);
                }
            }
            return sphere;
        }

        /// <summary>
        /// Frames the top-level scene: each root child contributes its own box if it is boundable,
        /// otherwise each boundable grandchild contributes its box. No path transform is applied to
        /// these boxes.
        /// </summary>
        private void FitScene(DesignControl designControl)
        {
            Sphere3F sphere = Sphere3F.Empty;

            // unselected items at root
            IBoundable boundable;
            foreach (SceneNode child in m_scene.Children)
            {
                boundable = child.DomObject.CreateInterface<IBoundable>();
                if (boundable != null)
                {
                    Sphere3F childSphere = new Sphere3F();
                    childSphere.Extend(boundable.BoundingBox);
                    sphere.Extend(childSphere);
                }
                else
                {
                    // selected items' children at root
                    foreach (SceneNode grandChild in child.Children)
                    {
                        boundable = grandChild.DomObject.CreateInterface<IBoundable>();
                        if (boundable != null)
                        {
                            Sphere3F grandChildSphere = new Sphere3F();
                            grandChildSphere.Extend(boundable.BoundingBox);
                            sphere.Extend(grandChildSphere);
                        }
                    }
                }
            }

            ZoomOnSphere(sphere, designControl);
        }

        /// <summary>
        /// Zooms only when the radius is below zoomLimit; larger spheres leave the camera
        /// unchanged.
        /// </summary>
        private void ZoomOnSphere(Sphere3F sphere, DesignControl designControl, int zoomLimit)
        {
            if (sphere.Radius < zoomLimit)
            {
                ZoomOnSphere(sphere, designControl);
            }
        }

        /// <summary>
        /// Triples the radius before zooming so the object keeps a margin in view; a sphere of
        /// radius 5 is framed as radius 15. The sphere is a parameter, so the caller's value is not
        /// changed.
        /// </summary>
        private void ZoomOnSphere(Sphere3F sphere, DesignControl designControl)
        {
            sphere.Radius = sphere.Radius * 3.0f;
            designControl.Camera.ZoomOnSphere(sphere);
        }

        /// <summary>
        /// Taken from the render context service in Init and used as the root for show-all, isolate
        /// and fit-scene traversals.
        /// </summary>
        private Scene m_scene;
        /// <summary>
        /// Last renderable view activated; stays null until one is activated, and DoCommand refuses
        /// everything while it is null.
        /// </summary>
        private IRenderableView m_view;
        /// <summary>
        /// Editor context that the hide stack belongs to; FitSelection reads its selection.
        /// </summary>
        private DomEditorContext m_context;

        /// <summary>
        /// One entry per Hide that actually hid something; weak references hold the objects, and
        /// ShowLast pops entries newest first.
        /// </summary>
        private readonly Stack<WeakReferenceList<IVisible>> m_hideStack = new Stack<WeakReferenceList<IVisible>>();

        /// <summary>
        /// Shared list returned as popup commands for renderable views; its order differs from the
        /// enum, with Show listed before ShowLast.
        /// </summary>
        private static Object[] s_commands = new object[]{
            Command.Hide,
            Command.Show,
            Command.ShowLast,
            Command.Isolate,
            Command.ShowAll,
            Command.Fit,
            Command.FitAll,
        };
    }
}
