using System.Windows.Forms;

namespace Pridaren.Controls.Timelines
{
    /// <summary>
    /// The control that shows a timeline document. Only its construction is in the project: it holds
    /// the document and the draw style, and draws no events.</summary>
    public class TimelineControl : Control
    {
        public TimelineControl(ITimelineDocument document, IDrawStyle drawStyle)
        {
            Document = document;
            DrawStyle = drawStyle;
        }

        public ITimelineDocument Document { get; private set; }

        public IDrawStyle DrawStyle { get; private set; }
    }
}
