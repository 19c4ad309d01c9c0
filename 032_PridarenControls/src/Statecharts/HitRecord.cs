namespace Pridaren.Controls.Statecharts
{
    /// <summary>
    /// What part of a statechart a pick found</summary>
    public enum HitType
    {
        None,
        /// <summary>A statechart's empty area; HitObject is the statechart</summary>
        Statechart,
        State,
        /// <summary>A state's border, where transitions start and end; BorderPosition says where</summary>
        StateBorder,
        /// <summary>The sizing corner of a state</summary>
        StateBottomLeft,
        /// <summary>The line after a region of a composite state; HitObject is the region's statechart</summary>
        Divider,
        Transition,
        TransitionSource,
        TransitionDestination,
    }

    /// <summary>
    /// The result of picking a statechart at a point</summary>
    public struct HitRecord
    {
        public HitRecord(HitType type, object hitObject, float borderPosition)
        {
            Type = type;
            HitObject = hitObject;
            BorderPosition = borderPosition;
        }

        public HitType Type;

        public object HitObject;

        public float BorderPosition;
    }
}
