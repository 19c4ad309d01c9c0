/*
 * Runs a list of IObjectExtractor instances over a velvabex export and a scene file. As
 * constructed, the list holds only ScreenObjectExtractor. Run checks both files' namespaces
 * against Config.Instance, upgrading an older scene in place through SceneUpdater. It then loads
 * both documents, sets the up-axis rotation flag, and passes the two documents to each extractor
 * in list order. A failing extractor is reported and the loop moves on to the next. The Rotate
 * property copies its value into the static Extractor.Rotate that Screen's transform functions
 * read.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Resources;
using System.Xml.Xsl;
using System.Windows.Forms;
using System.IO.IsolatedStorage;
using ExtractSceneExtras.ObjectExtractor;
using Home.Core;

namespace ExtractSceneExtras
{
    public class ExtractorRunner
    {
        /// <summary>
        /// The constructor fills this list, and Run calls the extractors in list order.
        /// </summary>
        List<IObjectExtractor> m_extractors;
        bool m_rotate;

        public ExtractorRunner()
        {
            m_extractors = new List<IObjectExtractor>();

            m_extractors.Add(new ScreenObjectExtractor());
        }

        /// <summary>
        /// Run itself saves neither document. Any change to the scene file outside CheckVersions is
        /// left to the extractors.
        /// </summary>
        public void Run(string atgifile, string scenefile)
        {
            if (!CheckVersions(atgifile, scenefile))
            {
                return;
            }

            // Loaded after CheckVersions, so extractors receive the scene as upgraded.
            XmlDocument inputDoc = OpenXmlFile(scenefile);

            // Both files are parsed again here because the documents CheckVersions loaded stay
            // local to it.
            XmlDocument velvabexDoc = OpenXmlFile(atgifile);

            // A missing upaxis reads as an empty string, so only an explicit "z" sets Rotate. A
            // later Run on an export with another axis leaves it true.
            string upaxis = velvabexDoc.DocumentElement.GetAttribute("upaxis");
            // Rotate hands the flag on to the static Extractor.Rotate that the extractors read.
            if (upaxis != null && upaxis == "z")
            {
                Rotate = true;
            }

            foreach(IObjectExtractor extractor in m_extractors)
            {
                // A false return is reported with the extractor's Name and the loop continues. Run
                // returns nothing that signals the failure.
                if (!extractor.Extract(velvabexDoc, inputDoc))
                {
                    if (Program.ErrorsToConsole)
                    {
                        System.Console.Write("Error extracting " + extractor.Name);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Error extracting " + extractor.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same loading rules as Extractor.OpenXmlFile: slashes become backslashes,
        /// external resolution is off, and any load exception is reported and turned into null.
        /// </summary>
        private XmlDocument OpenXmlFile(string filename)
        {
            XmlTextReader xmlReader = new XmlTextReader(filename);
            XmlDocument xmlResult = new XmlDocument();
            xmlResult.XmlResolver = null;

            // We don't want / on Windows
            filename = filename.Replace('/', '\\');

            // Loading Input Files
            try
            {
                xmlResult.Load(filename);
            }
            catch
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: couldn't load input file: " + filename);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: couldn't load input file: " + filename);
                }
                return null;
            }

            return xmlResult;
        }

        /// <summary>
        /// Makes the same checks as Extractor.CheckVersions, except that both expected namespaces
        /// come from Config.Instance instead of constants.
        /// </summary>
        private bool CheckVersions(string atgifile, string scenefile)
        {
            // Checking of Input Files for correct namespace
            XmlDocument inputDoc = OpenXmlFile(atgifile);
            if (inputDoc == null)
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: Cannot find velvabex file");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: Cannot find velvabex file");
                }

                return false;
            }

            string szInputNS = inputDoc.DocumentElement.GetAttribute("xmlns");
            // The comparison is exact, so an export without an xmlns declaration, which reads as
            // an empty string, counts as a mismatch.
            if (szInputNS != Config.Instance.VelvabexNamespace)
            {
                if (Program.ErrorsToConsole)
                {
                    Console.Write("Error: Velvabex version mismatch\n");
                }
                else
                {
                    MessageBox.Show("Error: Velvabex version mismatch\n");
                }

                return false;
            }

            inputDoc = OpenXmlFile(scenefile);
            if (inputDoc == null)
            {
                if (Program.ErrorsToConsole)
                {
                    System.Console.Write("Error: Cannot find scene file");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Error: Cannot find scene file");
                }

                return false;
            }

            szInputNS = inputDoc.DocumentElement.GetAttribute("xmlns");
            if (szInputNS != Config.Instance.SceneEditorNamespace)
            {
                // Source and target are the same path, so the upgrade overwrites the scene file in
                // place.
                SceneUpdaterLib.SceneUpdater sceneupdater = new SceneUpdaterLib.SceneUpdater(scenefile, scenefile);
                try
                {
                    string fromVersion = sceneupdater.GetVersionFromNamespace(szInputNS);
                    string toVersion = sceneupdater.GetVersionFromNamespace(Config.Instance.SceneEditorNamespace);

                    // Both the scene's namespace and the configured one must map to a version. If
                    // either does not, the catch below reports the problem and returns false.
                    if (fromVersion == null || toVersion == null)
                    {
                        throw (new InvalidOperationException("Invalid file namespace, cannot find version number."));
                    }

                    if (Program.ErrorsToConsole)
                    {
                        Console.Write(String.Format("Upgrading scene file from {0} to {1}.",
                            fromVersion, toVersion));
                    }
                    else
                    {
                        MessageBox.Show(String.Format("Upgrading scene file from {0} to {1}.",
                            fromVersion, toVersion));
                    }

                    sceneupdater.Convert();
                }
                catch (SystemException excScene)
                {
                    if (Program.ErrorsToConsole)
                    {
                        System.Console.Write("Error: " + excScene.Message);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Error: " + excScene.Message);
                    }

                    return false;
                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// The setter writes both this instance's field and the static Extractor.Rotate. The getter
        /// returns only the field, so it can differ from Extractor.Rotate if that is set elsewhere.
        /// </summary>
        public bool Rotate { get { return m_rotate; } set { m_rotate = value; Extractor.Rotate = value; } }
    }
}
