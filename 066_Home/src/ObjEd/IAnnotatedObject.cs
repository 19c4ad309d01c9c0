namespace Home.Object
{
    /// <summary>
    /// Interface used by annotated objects of all types</summary>
    internal interface IAnnotatedObject
    {
        /// <summary>
        /// Annotations attached to the object. It exposes a getter only.
        /// </summary>
        ObjectAnnotations Annotations { get; }
    }
}
