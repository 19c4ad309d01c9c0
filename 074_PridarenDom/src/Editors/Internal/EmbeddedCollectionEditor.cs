using System;
using System.Drawing.Design;
using System.Windows.Forms;
using Pridaren.Controls.PropertyEditing;

namespace Pridaren.Dom.Editors.Internal
{
    /// <summary>
    /// EmbeddedCollectionEditor, which auto-extends line's height to show the items
    /// </summary>
    public class EmbeddedCollectionEditor : InlineCollectionEditor
    {
        /// <summary>
        /// Overriden method from InlineCollectionEditor, to return the collection editing control
        /// </summary>
        /// <param name="inContext">Editing control context</param>
        /// <returns>EmbeddedCollectionEditor.EmbeddedCollectionEditingControl</returns>
        public override Control GetEditingControl(EditingControlContext inContext)
        {
            // Passes true for the tool strip flag regardless of the caller, so the add, remove and
            // edit buttons are forced on for this editor.
            return new EmbeddedCollectionEditingControl(m_types, inContext, GetItemName, true, OrientHorizontal);

        }

        /// <summary>
        /// Provides a UI for editing a collection property as a grid.  ShowToolStrip is forced to true for this implementation.
        /// </summary>
        protected class EmbeddedCollectionEditingControl : DefaultInlineCollectionEditingControl
        {
            /// <summary>
            /// Embedded grid View object, that auto-extends its height to show all entries
            /// </summary>
            private EmbeddedGridCollectionView m_gridView;

            /// <summary>
            /// Initializes a new instance of the EmbeddedCollectionEditingControl class.
            /// </summary>
            /// <param name="inTypes">Initializes inTypes as array of Type objects. Each collection item is an instance of one of these types.</param>
            /// <param name="inContext">Editing control context</param>            
            /// <param name="inGetItemNameCallback">Callback for getting item name </param>
            /// <param name="inShowToolStrip">Show tool strip with buttons for add, remove, and editing item</param>
            /// <param name="orientHorizontal">Whether the grid should be oriented horizontal (fields appear in columns, with a row for each item). Default is vertical.</param>
            public EmbeddedCollectionEditingControl(DomComplexType[] inTypes, EditingControlContext inContext, GetItemNameCallback inGetItemNameCallback, bool inShowToolStrip, bool orientHorizontal)
                : base(inTypes, inContext, inGetItemNameCallback, inShowToolStrip, orientHorizontal)
            {
                // dont forget to adjust the height !
                AdjustHeight();
            }

            /// <summary>
            /// Gets the collection view that visualizes the collection as a grid
            /// </summary>
            public override Control CollectionViewControl
            {
                get
                {
                    // The view is created once and reused, so the SizeChanged handler is attached
                    // only a single time and later calls return the same view.
                    if (m_gridView == null)
                    {
                        m_gridView = new EmbeddedGridCollectionView(m_context, OrientHorizontal);
                        // register a callback for size change
                        m_gridView.SizeChanged += m_gridView_SizeChanged;
                    }
                    return m_gridView;
                }
            }

            /// <summary>
            /// Called when the size of the embedded grid changes
            /// </summary>
            /// <param name="inSender">Unused</param>
            /// <param name="inArgs">Unused</param>
            private void m_gridView_SizeChanged(object inSender, EventArgs inArgs)
            {
                // Each grid resize recomputes the line height, so adding or removing items grows
                // or shrinks the line to keep every row visible.
                AdjustHeight();
            }

            /// <summary>
            /// Adjust the height of the property editing line. it is a function of m_grid.Height and the m_toolStrip's
            /// </summary>
            private void AdjustHeight()
            {
                // Reads m_gridView without a null check, so the grid view must already exist when
                // this runs. Example: a 120 px grid with a 25 px tool strip gives a line height of
                // 145.
                Height = ShowToolStrip ? m_gridView.GridHeight + m_toolStrip.Height : m_gridView.GridHeight;
            }
        }
    }

}
