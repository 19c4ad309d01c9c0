namespace Pridaren.Dom.Rendering
{
    /// <summary>
    /// What a render object's Traverse tells the traversal: go on into the node's children
    /// (Continue and its other names) or leave them out (Prune and its other names).
    /// </summary>
    public enum TraverseState
    {
        Continue = 0,
        Normal = Continue,
        Children = Continue,
        TraverseChildren = Continue,
        Descend = Continue,
        Dontcare = Continue,
        Prune = 1,
        PruneChildren = Prune,
        DoNotDescend = Prune,
        DontRenderOrTraverseChildren = Prune,
        HandledChildren = Prune,
        TraverseComplete = Prune,
        Stop = Prune,
        Break = Prune
    }
}
