using System;
using System.Collections.Generic;
using System.Resources;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Text.RegularExpressions;

namespace SceneUpdaterLib
{
    public class SceneUpdater
    {
        /// <summary>
        /// Keys have the form "a_b_c_to_x_y_z". GetTransformRoute parses them, so new entries must
        /// keep that shape.
        /// </summary>
        private Dictionary<string, string> m_transformations = null;
        private string m_input;
        private string m_output;
        /// <summary>
        /// construct converter with the input file, and the file to output
        /// input and output can be the same, as the output file isn't written
        /// until transform is called
        /// </summary>
        /// <param name="infile"></param>
        /// <param name="outfile"></param>
        public SceneUpdater(string infile, string outfile) : this()
        {
            m_input = infile;
            m_output = outfile;
            // The literal word "input", in any case and ignoring surrounding spaces, means the
            // input file is overwritten in place.
            if (m_output.Trim().ToLower() == "input")
            {
                m_output = m_input;
            }
        }

        /// <summary>
        /// This is the default target of Convert(). It must equal the destination of the last
        /// registered transform, or the route cannot reach it.
        /// </summary>
        private string m_currentVersion = "0.8.1";

        private SceneUpdater()
        {
            //initialize the transforms the user has avail
            m_transformations = new Dictionary<string, string>();
            m_transformations.Add("0_1_0_to_0_5_0", Transformations
                .su_0_1_0_to_0_5_0);
            m_transformations.Add("0_5_0_to_0_5_1", Transformations
            .su_0_5_0_to_0_5_1);
            m_transformations.Add("0_5_1_to_0_8_0", Transformations
            .su_0_5_1_to_0_8_0);
            m_transformations.Add("0_8_0_to_0_8_1", Transformations
            .su_0_8_0_to_0_8_1);
        }

        /// <summary>
        /// used to change both the input file and output file after
        /// initial construction
        /// </summary>
        /// <param name="infile"></param>
        /// <param name="outfile"></param>
        public void Reset(string infile, string outfile)
        {
            m_input = infile;
            m_output = outfile;
            if (m_output.Trim().ToLower() == "input")
            {
                m_output = m_input;
            }
        }

        /// <summary>
        /// Perform conversion on the input file to the current version
        /// </summary>
        public void Convert()
        {
            Convert(null);
        }

        /// <summary>
        /// Convert input file to output
        /// </summary>
        public void Convert(string version)
        {
            string fileversion = GetFileVersion(m_input);

            // Processing continues after this message. A null version matches no transform key, so
            // only a partial or empty route results.
            if (fileversion == null)
            {
                Console.Write("No default namespace for input file, " +
                    "version information not available.");
            }


            string converttoversion = m_currentVersion;

            if (version != null)
            {
                converttoversion = version;
            }

            // Comparison is by exact string, so "0.8.1" and "0.8.01" count as different versions.
            if (fileversion == converttoversion)
                return; //no need to convert, files are same version

            //calculate the transformation route to take the file to the next 
            //stage
            string[] transformroute = GetTransformRoute(fileversion, 
                converttoversion);

            XsltArgumentList args = new XsltArgumentList();
            args.AddExtensionObject("StringExtensions", 
                new XsltStringExtensions());
            //use the xpath document to do the transform, it's faster and
            //simpler (?) than the xmldocument.  hopefully the transforms
            //won't be too complicated, but they might be
            // Each step reads what the step before it wrote.
            string source = m_input;
            foreach (string idx in transformroute)
            {
                string tmpFileName = Converters.PreTransformConvert(idx, source, m_input);
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs are parsed but, with no resolver, external entities and DTD files are not
                // fetched.
                readerSettings.DtdProcessing = DtdProcessing.Parse;
                readerSettings.XmlResolver = null;
                XPathDocument data;
                using (XmlReader dataReader = XmlReader.Create(tmpFileName, readerSettings))
                {
                    data = new XPathDocument(dataReader);
                }
                XslCompiledTransform scenetransform = new XslCompiledTransform();

                // The stylesheets are embedded as strings and compiled again on every step.
                XmlReader tmptransform =
                    new XmlTextReader(new StringReader(m_transformations[idx]));

                scenetransform.Load(tmptransform);

                // The output file is opened only now, after the input is fully read into the
                // XPathDocument. That is what lets input and output be the same path.
                XmlWriter writer =
                    XmlWriter.Create(m_output, scenetransform.OutputSettings);
                scenetransform.Transform(data, args, writer);

                writer.Close();
                source = m_output;
            }
        }

        public string GetFileVersion(string path)
        {
            //this isn't great, because it requires that we parse both
            //version.txt and the default xml namespace on the file.  
            //hopefully version.txt isn't missing or corrupt
            XmlDocument scenefile = new XmlDocument();
            XmlTextReader xmlReader = new XmlTextReader(path);
            xmlReader.XmlResolver = null;

            try
            {
                scenefile.Load(xmlReader);
            }
            catch (Exception ex)
            {
                //can't load the xml file, it's part of the xml format,
                //don't know what to do with this yet, but it needs to be 
                //handled or else by easy tests can fail do to a missing file
                //or other load errors
                Console.Write("Error loading " + path);
                return null;
            }

            // Reads the literal xmlns attribute. A root without one yields an empty string, which
            // matches no version.
            string defaultns = scenefile.DocumentElement.GetAttribute("xmlns");

            xmlReader.Close();

            // Files of version 0.1.0 used the bare namespace "gap" instead of a versioned URI.
            if (defaultns == "gap")
            {
                return "0.1.0";
            }
            else
            {
                return GetVersionFromNamespace(defaultns);
            }
        }

        public string GetVersionFromNamespace(string ns)
        {
            if (ns == "gap") return "0.1.0";

            // The version is encoded with underscores in the namespace, for example "0_5_1", and
            // is returned as "0.5.1".
            string search = 
                @"http://home.soltaza.net/schema/sceneeditor/(?<version>\d+_\d+_\d+)";

            Match m = Regex.Match(ns, search, RegexOptions.IgnoreCase);

            if (m.Groups["version"].Success)
            {
                return m.Groups["version"].Value.Replace("_", ".");
            }
            else
            {
                //didn't find the correct uri pattern
                return null;
            }
        }

        /// <summary>
        /// current file version, can be overridden for conversion
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                return m_currentVersion;
            }
        }

        /// <summary>
        /// Chains transforms from inputVersion by repeatedly finding a key whose source equals the
        /// current target. It returns the keys in the order they must be applied. If no full chain
        /// exists, it returns the longest chain found.
        /// </summary>
        private string[] GetTransformRoute(string inputVersion,
            string outputVersion)
        {
            //create a list of transformations where the input match the
            //output of the previous rule
            string target = inputVersion;

            string[] transforms = new string[0];

            int transformcount = 0;

            //convert dictionarykeyenum to string array
            string[] allTransformations = new string[m_transformations.Keys.Count];

            m_transformations.Keys.CopyTo(allTransformations, 0);

            int iter = 0;

            int miss = 0;

            // Cycles through the keys in dictionary order, so the steps do not need to be
            // registered in version order.
            while (target != outputVersion)
            {
                string idx = allTransformations[iter];

                string[] splitvers = idx.Split(new string[] { "_to_" }, 2, 
                    StringSplitOptions.None);

                splitvers[0] = splitvers[0].Replace("_", ".");
                splitvers[1] = splitvers[1].Replace("_", ".");

                //if the source is equal to the start, add the transform to the
                //transform array and set the target to where we need to go
                if (splitvers[0] == target)
                {
                    //add this to the target array and reset the miss counter
                    transformcount++;

                    string[] tmpcopy = transforms;

                    transforms = new string[transformcount];

                    tmpcopy.CopyTo(transforms, 0);

                    transforms[transformcount - 1] = idx;

                    target = splitvers[1]; //target is the destination

                    miss = 0;
                }
                else
                {
                    //increase the miss counter, we didn't find this transform
                    //if we have tried all the transforms, and come up blank,
                    //break out and return a partial result
                    miss++;

                    // A full pass with no match means no transform starts at the current target.
                    // That ends the search, including when inputVersion is null or unknown.
                    if (miss >= allTransformations.Length)
                    {
                        break;
                    }
                }

                iter++;

                if (iter >= allTransformations.Length) 
                    iter = 0; //recycle through the list
            }

            // The caller is only told through the console. It still applies the partial route,
            // which leaves the file at the "best try" version.
            if (target != outputVersion)
            {
                Console.Write("Cannot transform from version " 
                    + inputVersion + " to " + outputVersion + ". Best try will " 
                    + "be version " + target);
            }

            return transforms;
        }
    }
}
