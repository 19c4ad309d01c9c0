namespace Pridaren.Dom.Rendering
{
    /// <summary>One object hit by a pick</summary>
    public partial class HitRecord
    {
        /// <summary>Gets or sets the nearest depth of the hit (smaller is nearer)</summary>
        public uint ZMin { get; set; }
    }
}
