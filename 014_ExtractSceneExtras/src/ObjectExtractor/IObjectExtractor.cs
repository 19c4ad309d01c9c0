using System.Xml;

namespace ExtractSceneExtras.ObjectExtractor
{
    /// <summary>
    /// Each extractor reads from the velvabex document and writes into the scene document; false means
    /// extraction failed.
    /// </summary>
    interface IObjectExtractor
    {
        bool Extract(XmlDocument atgifile, XmlDocument scenefile);
        string Name { get; }
    }
}
