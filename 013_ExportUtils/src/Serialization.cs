/*
 * Generic static helpers that turn an object into flattened XML text and back, through files or
 * strings. ObjectOptionsBase calls them by reflection with its runtime type, so a derived options
 * class round-trips as itself. Reading and serializing failures come back as default(T) or an
 * empty string rather than as exceptions. The file writer relies on that empty string to avoid
 * overwriting a file.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Threading;

namespace ExportUtils
{
    /// <summary>
    /// XML serialization of objects to and from files and strings, written as UTF8 text
    /// so that platform dependant defaults (UTF16 or otherwise) are not used.
    /// </summary>
    public class Serialization<T>
    {
        #region File II/O
        /// <summary>
        /// Returns default(T), which is null for classes, when deserialization raises
        /// InvalidOperationException. A missing file throws from the FileStream constructor,
        /// outside that catch. FileShare.ReadWrite lets the file be read while another process
        /// holds it open for writing.
        /// </summary>
        public static T LoadObjectFromFile(string filename)
        {
            XmlSerializer ser = null;
            Stream fileStream = null;
            T obj = default(T);
            try
            {
                fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                ser = new XmlSerializer(typeof(T));
                obj = (T)ser.Deserialize(fileStream);
            }
            catch (InvalidOperationException e)
            {
                string s = e.Message;
                
                Console.WriteLine(e.Message + "\n\n" + e.InnerException.Message);
            }
            finally {
                if (fileStream != null)
                    fileStream.Close();
            }
            return obj;
        }

        public static void WriteObjectToFile(string filename, T _obj)
        {
            string xmlString = Serialization<T>.ObjToString(_obj);
            // This is checked before the StreamWriter is created, because creating it truncates
            // the file.
            if (xmlString.Length == 0)
                throw new InvalidOperationException("Object could not be serialized; file left unchanged.");
            StreamWriter writer;
            // Retries once after 100 ms when the file is busy. A second IOException reaches the
            // caller.
            try
            {
                writer = new StreamWriter(filename);
            }
            catch (IOException)
            {
                Thread.Sleep(100);
                writer = new StreamWriter(filename);
            }
            writer.Write(xmlString);
            writer.Flush();
            writer.Close();
        }
        #endregion

        #region String I/O
        /// <summary>
        /// Returns default(T) when the XML does not deserialize as T.
        /// </summary>
        public static T StringToObj(string xml)
        {
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(T));
                TextReader r = new StringReader(xml);
                T obj = (T)s.Deserialize(r);
                r.Close();
                return obj;
            }
            catch (InvalidOperationException e)
            {
                String s = e.Message;
                return default(T);
            }
        }

        public static string ObjToString(T obj)
        {
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(T));
                StringBuilder strBuilder = new StringBuilder();
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.Encoding = Encoding.UTF8;
                XmlWriter writer = XmlWriter.Create(strBuilder, settings);
                s.Serialize(writer, obj, new XmlSerializerNamespaces(new XmlQualifiedName[] { new XmlQualifiedName("", "") }));
                string xml = strBuilder.ToString();
                // Removing line breaks and tabs flattens the output to one line. It also strips
                // these characters from text values, such as a multi-line Description.
                xml = xml.Replace("\r\n", "");
                xml = xml.Replace("\t", "");
                xml = xml.Replace("\n", "");
                return xml;
            } catch ( Exception e) { string s = e.InnerException.Message; }
            // This is reached after any exception. WriteObjectToFile treats the empty string as a
            // failure.
            return "";
        }
        #endregion
    }
}
