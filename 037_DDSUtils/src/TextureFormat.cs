/*
 * Lists texture pixel formats; kUnknownTextureFormat is -1, so the named formats number from 0 in
 * declaration order.
 */
namespace DDSUtils
{
    public enum TextureFormat
    {
        kUnknownTextureFormat = -1,
        DXT1,
        DXT1Alpha,
        DXT3,
        DXT5,
        ARGB4444,
        ARGB1555,
        RGB565,
        RGBA8888,
        RGB888,
        RGB555,
        P8C,
        V8U8,
        CxV8U8,
        A8,
        P4C,
        Q8W8V8U8,
        A8L8,
        R32F,
        A32B32G32R32F,
        A16B16G16R16F,
        L8,
        P8A,
        P4A,
        R16F,
        DXT5NormalMap,
        X888,
        V16U16,
        G16R16,
        G16R16F,
        /// <summary>
        /// Last value, 29.
        /// </summary>
        ThreeDc
    }
}
