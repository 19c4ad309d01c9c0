namespace TextureLoaders
{
    /// <summary>
    /// Settings shared by the texture loaders.
    /// </summary>
    static class TextureLoaderParameters
    {
        /// <summary>The texture a loader reports when it could not make one: OpenGL's default texture.</summary>
        public const uint OpenGLDefaultTexture = 0;
    }
}
