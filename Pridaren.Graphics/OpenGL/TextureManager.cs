using System.Collections.Generic;
using System.IO;

namespace Pridaren.Graphics.OpenGL
{
    /// <summary>The size of a loaded texture.</summary>
    public class TextureInfo
    {
        public int Width;
        public int Height;
        /// <summary>4 when some pixel is not fully opaque (the texture carries alpha), else 3.</summary>
        public int Components;
    }

    /// <summary>
    /// Loads texture files once each and names them (1, 2, ...; -1 for a file that can't be
    /// loaded). Textures are handed to the OpenGL stand-in by name only.
    /// </summary>
    public class TextureManager
    {
        /// <summary>Gets the texture manager shared by renderers that have no render context's own</summary>
        public static TextureManager Instance { get; } = new TextureManager();

        public ImageLoaderRegistry ImageLoaderRegistry { get { return m_registry; } }

        public int GetTextureName(string path)
        {
            int name;
            if (path == null)
                return -1;
            if (m_names.TryGetValue(path, out name))
                return name;
            IImageLoader loader = m_registry.TryGetLoader(Path.GetExtension(path));
            if (loader == null || !File.Exists(path))
                return -1;
            Image image;
            using (FileStream stream = File.OpenRead(path))
                image = loader.LoadImage(stream);
            if (image == null)
                return -1;
            name = ++m_lastName;
            m_names[path] = name;
            int components = 3;
            for (int i = 3; i < image.Pixels.Length && components == 3; i += 4)
                if (image.Pixels[i] != 255)
                    components = 4;
            m_infos[name] = new TextureInfo { Width = image.Width, Height = image.Height, Components = components };
            return name;
        }

        public TextureInfo GetTextureInfo(int name)
        {
            TextureInfo info;
            m_infos.TryGetValue(name, out info);
            return info;
        }

        /// <summary>As GetTextureName; the collection that asks is not needed (textures are kept by file).</summary>
        public int GetTextureName(string path, object collection)
        {
            return GetTextureName(path);
        }

        public TextureInfo GetTextureInfo(int name, object collection)
        {
            return GetTextureInfo(name);
        }

        /// <summary>
        /// Frees the textures loaded for the collection's objects. Textures are kept by file, not
        /// by collection, so all are freed; they load again when next asked for.
        /// </summary>
        public void DestroyTextures(object collection)
        {
            m_names.Clear();
            m_infos.Clear();
        }

        private readonly ImageLoaderRegistry m_registry = new ImageLoaderRegistry();
        private readonly Dictionary<string, int> m_names = new Dictionary<string, int>();
        private readonly Dictionary<int, TextureInfo> m_infos = new Dictionary<int, TextureInfo>();
        private int m_lastName;
    }
}
