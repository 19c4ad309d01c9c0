using System;
using System.Xml;
namespace FindDebugBinaries
{
    public class XMLReportGenerator:ReportGenerator
    {
        protected XmlDocument m_xmlDoc;

        public XMLReportGenerator(String[] Files, String outputFileName, String rootDirectory)
            : base(Files, outputFileName, rootDirectory)
        {
            m_xmlDoc = new XmlDocument();
        }

        public override void Run()
        {
            XmlDeclaration xmlDeclaration = m_xmlDoc.CreateXmlDeclaration("1.0", null, null);
            // With a null reference node InsertBefore appends, which puts the declaration first in
            // the empty document so the root can follow it.
            m_xmlDoc.InsertBefore(xmlDeclaration, null);

            XmlElement xmlRootElement = m_xmlDoc.CreateElement("DebugFileReport");
            m_xmlDoc.InsertAfter(xmlRootElement, xmlDeclaration);

            XmlElement xmlCurrentElement = m_xmlDoc.DocumentElement;
            foreach(String debugFile in m_FileList)
            {
                XmlElement xmlChildElement = m_xmlDoc.CreateElement("file");
                XmlText xmlText = m_xmlDoc.CreateTextNode(debugFile);
                xmlChildElement.AppendChild(xmlText);
                xmlCurrentElement.AppendChild(xmlChildElement);
            }
            // Save writes to the output path and replaces any existing file there.
            m_xmlDoc.Save(m_outputFileName);
            
        }
    }
}
