namespace Pridaren.Controls.Timelines
{
    /// <summary>
    /// The root of a timeline document</summary>
    public interface ITimeline
    {
    }

    /// <summary>
    /// An event on a timeline, as the document's selection holds it</summary>
    public interface IEvent
    {
    }

    /// <summary>
    /// How a timeline control draws a timeline</summary>
    public interface IDrawStyle
    {
    }

    /// <summary>
    /// A timeline as its control shows it</summary>
    public interface ITimelineDocument
    {
        ITimeline Timeline { get; }
    }
}
