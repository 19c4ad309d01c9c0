using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Home.Plugin
{
    /// <summary>
    /// The results of one run of the plug-ins, one per configured plug-in, in order.
    /// </summary>
    [Serializable]
    public class PluginResultsSet
    {
        private readonly List<PluginResult> m_results = new List<PluginResult>();

        public List<PluginResult> Results
        {
            get { return m_results; }
        }

        /// <summary>Writes the results as XML: a result element per plug-in, an element per message named after its severity.</summary>
        internal void Write(string logFile, string inputPath)
        {
            XElement root = new XElement("validations", new XAttribute("input", inputPath ?? ""));
            foreach (PluginResult result in m_results)
            {
                XElement element = new XElement("result");
                foreach (PluginMessage m in result.Fatals) element.Add(new XElement("fatal", m.Message));
                foreach (PluginMessage m in result.Errors) element.Add(new XElement("error", m.Message));
                foreach (PluginMessage m in result.Warnings) element.Add(new XElement("warning", m.Message));
                foreach (PluginMessage m in result.Messages) element.Add(new XElement("message", m.Message));
                root.Add(element);
            }
            root.Save(logFile);
        }
    }
}
