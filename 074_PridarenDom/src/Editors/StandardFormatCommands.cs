using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using Pridaren.Controls;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Dom.Editors.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Commands for aligning, sizing and snapping selected objects to a grid</summary>
    public class StandardFormatCommands : EditorCommandPlugin
    {

        /// <summary>
        /// When a grid settings provider exists, the spacing is read from and written to its
        /// settings. The local fields are used only when no provider exists.
        /// </summary>
        [DefaultValue(8)]
        public int GridX
        {
            get
            {
                if (m_gridSettings != null)
                    return m_gridSettings.HorizontalGridSpacing;
                return m_gridX;
            }
            set
            {
                if (m_gridSettings != null)
                    m_gridSettings.HorizontalGridSpacing = value;
                else
                    m_gridX = value;
            }
        }

        [DefaultValue(8)]
        public int GridY
        {
            get
            {
                if (m_gridSettings != null)
                    return m_gridSettings.VerticalGridSpacing;
                return m_gridY;
            }
            set
            {
                if (m_gridSettings != null)
                    m_gridSettings.VerticalGridSpacing = value;
                else
                    m_gridY = value;
            }
        }

        protected override bool Init(PluginDictionary plugins)
        {
            if (!base.Init(plugins))
                return false;

            // A provider's grid settings take precedence. The grid size is registered as
            // application and user settings only when no provider supplies them.
            var gp = plugins.TryGetPlugin<IGridSettingsProvider>();
            if (gp != null)
                m_gridSettings = gp.GridSettings;

            if (m_gridSettings == null)
            {
                var settings = plugins.GetPlugin<ISettingsService>();

                var numericEdit = new NumericEditor(typeof(int));

                var coll = new PropertyDescriptorCollection(new[] 
                {
                    new BoundPropertyDescriptor(this, () => GridX, Localization.GridX,  null, Localization.VerticalGridStepSize, numericEdit),
                    new BoundPropertyDescriptor(this, () => GridY, Localization.GridY, null, Localization.HorizontalGridStepSize, numericEdit)
                });

                // This fixed Guid identifies the persisted settings. Changing it stops previously
                // saved grid sizes from being found.
                Guid settingsGuid = new Guid("{AB43177D-DCBF-4997-8323-D3835C49F54E}");
                settings.RegisterSettings(settingsGuid, coll);
                settings.RegisterUserSettings(Localization.FormatCommands, coll);
            }

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformAlignLeft,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformAlignTop,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformAlignRight,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformAlignCenter,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformAlignBottom,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformAlignMiddle,
                CommandVisibility.Menu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformSnapToGrid,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformMatchWidth,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformMatchHeight,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformMatchSize,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                StandardCommand.TransformSizeToGrid,
                CommandVisibility.ApplicationMenu,
                this);


            return true;
        }

        /// <summary>
        /// Names the command group. Match commands return null.
        /// </summary>
        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            switch ((StandardCommand)commandTag)
            {
                case StandardCommand.TransformAlignLeft:
                case StandardCommand.TransformAlignRight:
                case StandardCommand.TransformAlignCenter:
                case StandardCommand.TransformAlignTop:
                case StandardCommand.TransformAlignBottom:
                case StandardCommand.TransformAlignMiddle:
                case StandardCommand.TransformSnapToGrid:
                    return Localization.Alignment;
                case StandardCommand.TransformSizeToGrid:
                    return Localization.Sizing;
            }

            return null;
        }

        /// <summary>
        /// Every command needs at least two qualifying objects. Placeable counts are used for left,
        /// top and snap; rectangular counts are used for the rest. Selected items lacking the
        /// interface are ignored.
        /// </summary>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            bool result = false;
            ICollection<Path<DomObject>> selection = editor.LogicalSelection;
            if (selection.Count > 0)
            {
                int numPlaceable = 0, numRectangular = 0;
                foreach (Path<DomObject> path in selection)
                {
                    var item0 = path.Last.CreateInterface<IPlaceable>();
                    if (item0 != null)
                        numPlaceable++;

                    var item1 = path.Last.CreateInterface<IRectangular>();
                    if (item1 != null)
                        numRectangular++;
                }

                switch ((StandardCommand)commandTag)
                {
                    case StandardCommand.TransformAlignLeft:
                        {
                            result = (numPlaceable > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var placeables = GetPlaceables(selection);
                                    // Aligns to the smallest Left of the placeables. For example,
                                    // Left values 10, 30 and 25 all become 10.
                                    int left = Int32.MaxValue;
                                    foreach (IPlaceable o in placeables)
                                    {
                                        left = Math.Min(left, o.Left);
                                    }
                                    foreach (IPlaceable o in placeables)
                                    {
                                        // Only values that differ are written, so objects already
                                        // in place get no change notification.
                                        if (o.Left != left)
                                            o.Left = left;
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformAlignRight:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    // The right edge of the union is used. For example, a box at
                                    // Left 10 with Width 20 and bounds.Right 50 moves to Left 40.
                                    Rectangle bounds = GetBounds(rectangulars);
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        int left = o.Left;
                                        int width = o.Width;
                                        int right = left + width;
                                        if (right != bounds.Right)
                                            o.Left = (left + (bounds.Right - right));
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformAlignCenter:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    Rectangle bounds = GetBounds(rectangulars);
                                    // Integer division truncates. For example, with bounds 0 to
                                    // 101 the midpoint is 50, and a box of Width 21 centres at
                                    // Left + 10, so it lands at Left 40.
                                    var mid = (bounds.Left + bounds.Right) / 2;
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        var left = o.Left;
                                        var actualCenter = left + o.Width / 2;
                                        // Unlike the edge alignments, this writes Left even when
                                        // the value is unchanged.
                                        o.Left = (left + (mid - actualCenter));
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformAlignTop:
                        {
                            result = (numPlaceable > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var placeables = GetPlaceables(selection);
                                    int top = Int32.MaxValue;
                                    foreach (IPlaceable o in placeables)
                                    {
                                        top = Math.Min(top, o.Top);
                                    }
                                    foreach (IPlaceable o in placeables)
                                    {
                                        if (o.Top != top)
                                            o.Top = top;
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformAlignBottom:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    Rectangle bounds = GetBounds(rectangulars);
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        int top = o.Top;
                                        int height = o.Height;
                                        int bottom = top + height;
                                        if (bottom != bounds.Bottom)
                                            o.Top = (top + (bounds.Bottom - bottom));
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformAlignMiddle:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    Rectangle bounds = GetBounds(rectangulars);
                                    // Integer division truncates, as in the horizontal centre
                                    // case.
                                    var middle = (bounds.Top + bounds.Bottom) / 2;
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        var top = o.Top;
                                        var excessVert = top + o.Height / 2;
                                        o.Top = (top + (middle - excessVert));
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformSnapToGrid:
                        {
                            // Snapping adjusts each object on its own, yet it still needs more
                            // than one placeable selected.
                            result = (numPlaceable > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var placeables = GetPlaceables(selection);

                                    foreach (IPlaceable o in placeables)
                                    {
                                        var x = o.Left;
                                        // Left and Top are snapped separately to GridX and GridY.
                                        var xSnap = MathUtil.Snap(x, GridX);
                                        if (xSnap != x)
                                            o.Left = xSnap;

                                        var y = o.Top;
                                        var ySnap = MathUtil.Snap(y, GridY);
                                        if (ySnap != y)
                                            o.Top = ySnap;
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformMatchWidth:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    // Every object gets the largest width in the selection. For
                                    // example, widths 40 and 60 both become 60.
                                    int width = Int32.MinValue;
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        width = Math.Max(width, o.Width);
                                    }

                                    foreach (IRectangular o in rectangulars)
                                    {
                                        if (o.Width != width)
                                            o.Width = width;
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformMatchHeight:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    int height = Int32.MinValue;
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        height = Math.Max(height, o.Height);
                                    }

                                    foreach (IRectangular o in rectangulars)
                                    {
                                        if (o.Height != height)
                                            o.Height = height;
                                    }
                                }

                            }
                            break;
                        }
                    case StandardCommand.TransformMatchSize:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    int width = Int32.MinValue;
                                    int height = Int32.MinValue;
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        width = Math.Max(width, o.Width);
                                        height = Math.Max(height, o.Height);
                                    }

                                    foreach (IRectangular o in rectangulars)
                                    {
                                        if (o.Width != width)
                                            o.Width = width;
                                        if (o.Height != height)
                                            o.Height = height;
                                    }
                                }

                            }
                            break;
                        }
                    // The right and bottom edges are snapped by changing the size while Left and
                    // Top stay fixed. For example, with Left 5, Width 20 and GridX 8, the right
                    // edge is 25, and if it snaps to 24 the Width becomes 19.
                    case StandardCommand.TransformSizeToGrid:
                        {
                            result = (numRectangular > 1);
                            if (result)
                            {
                                if (doing)
                                {
                                    var rectangulars = GetRectangulars(selection);
                                    foreach (IRectangular o in rectangulars)
                                    {
                                        var width = o.Width;
                                        var height = o.Height;
                                        var r = o.Left + width;
                                        var rSnap = MathUtil.Snap(r, GridX);
                                        if (r != rSnap)
                                            o.Width = width + (rSnap - r);

                                        var b = o.Top + height;
                                        var bSnap = MathUtil.Snap(b, GridY);
                                        if (b != bSnap)
                                            o.Height = height + (bSnap - b);
                                    }
                                }
                            }

                            break;
                        }
                }
            }
            return result;
        }

        private List<IPlaceable> GetPlaceables(ICollection<Path<DomObject>> selection)
        {
            var placeables = new List<IPlaceable>();
            foreach (Path<DomObject> path in selection)
            {
                IPlaceable placeable = path.Last.CreateInterface<IPlaceable>();
                if (placeable != null)
                    placeables.Add(placeable);
            }
            return placeables;
        }
        private List<IRectangular> GetRectangulars(ICollection<Path<DomObject>> selection)
        {
            var rectangulars = new List<IRectangular>();
            foreach (Path<DomObject> path in selection)
            {
                IRectangular rectangular = path.Last.CreateInterface<IRectangular>();
                if (rectangular != null)
                    rectangulars.Add(rectangular);
            }
            return rectangulars;
        }

        /// <summary>
        /// Returns the union of the rectangles. An empty list would leave the sentinel values and
        /// overflow the subtraction, so callers pass only lists with items.
        /// </summary>
        private Rectangle GetBounds(List<IRectangular> rectangulars)
        {
            int left = Int32.MaxValue;
            int right = Int32.MinValue;
            int top = Int32.MaxValue;
            int bottom = Int32.MinValue;

            foreach (IRectangular o in rectangulars)
            {
                var l = o.Left;
                var r = l + o.Width;
                left = Math.Min(left, l);
                right = Math.Max(right, r);

                var t = o.Top;
                var b = t + o.Height;
                top = Math.Min(top, t);
                bottom = Math.Max(bottom, b);
            }

            return new Rectangle(left, top, right - left, bottom - top);
        }

        private IGridSettings m_gridSettings;
        private int m_gridX = 8;
        private int m_gridY = 8;
    }
}
