using System.Collections.Generic;

namespace Pridaren.Controls.Curves
{
    /// <summary>
    /// A named curve made of channels, each a line through control points</summary>
    public interface ICurve
    {
        string Name { get; }

        IList<IChannel> GetChannels();
    }

    /// <summary>
    /// One line of a curve, through control points ordered along x</summary>
    public interface IChannel
    {
        string Name { get; }

        string XLabel { get; }

        string YLabel { get; }

        IList<IControlPoint> ControlPoints { get; }

        /// <summary>Set when the control has moved points of this channel</summary>
        bool Dirty { get; set; }

        IControlPoint CreateControlPoint(float x, float y);

        void InsertControlPoint(int index, IControlPoint point);

        void RemoveControlPoint(IControlPoint point);
    }

    /// <summary>
    /// A point of a channel, in graph coordinates</summary>
    public interface IControlPoint
    {
        float X { get; set; }

        float Y { get; set; }

        /// <summary>Extra data shown beside the point's coordinates when the pointer rests on it</summary>
        object Tag { get; }
    }
}
