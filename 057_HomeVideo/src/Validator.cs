/*
 * Validates a video against XML rule files chosen by its MIME type. Init must run first: it maps
 * each rule file's root 'type' attribute to the file's path, reading from the VideoValidations
 * folder beside the assembly. Without Init, every video that yields properties is reported as an
 * unsupported type. AnalyseFile checks the file's existence and extension, stores a new
 * VideoDescriptor in m_video and calls Validate, which parses exiftool output into properties,
 * adds a derived Bit Rate and applies the matching rule file. Rule outcomes are kept as statuses
 * and messages on the descriptor and its properties; the returned string only reports processing
 * failures, and an empty string means there were none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Home.Video
{
    /// <summary>
    /// Reads the validation configuration file and analyses the video
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Folder name looked up inside the assembly's directory by Init; only the .xml files
        /// directly inside it are read.
        /// </summary>
        private static string ms_validationFolder = "VideoValidations";
        /// <summary>
        /// Compared with the lowercased extension that Path.GetExtension returns, dot included, so
        /// every entry must be lowercase and start with a dot.
        /// </summary>
        private static string[] ms_videoExtensions = new string[] { ".mov", ".mp4", ".avi", ".aaf", ".3gp", ".asf", ".dat", ".m1v", ".m2v", ".m2v", ".mpg", ".mpeg", ".mpe", ".divx", ".xvid" };

        /// <summary>
        /// The video being validated. AnalyseFile replaces it with a new descriptor on each call,
        /// and the private helpers all read and update it.
        /// </summary>
        private VideoDescriptor m_video;
        /// <summary>
        /// Keys are the type values exactly as written in the rule files; each lookup goes through
        /// IsVideoTypeSupported first.
        /// </summary>
        private Dictionary<string, string> m_configFiles;
        /// <summary>
        /// Directory holding the running assembly, where both the rule folder and an optional
        /// exiftool.exe are looked for.
        /// </summary>
        private string m_currentDirectory;

        /// <summary>
        /// Setting this lets a caller validate a descriptor without AnalyseFile, since Validate
        /// works on whatever m_video holds.
        /// </summary>
        public VideoDescriptor CurrentVideo
        {
            get { return m_video; }
            set { m_video = value; }
        }

        public static string[] VideoExtensions
        {
            get
            {
                return ms_videoExtensions;
            }
        }

        public Validator()
        {
            m_configFiles = new Dictionary<string, string>();
            // CodeBase is a file URI string. After backslashes become slashes, Uri.LocalPath turns
            // it into a local path and GetDirectoryName drops the file name.
            m_currentDirectory = Assembly.GetExecutingAssembly().CodeBase;
            m_currentDirectory = m_currentDirectory.Replace('\\', '/');
            m_currentDirectory = Path.GetDirectoryName(new Uri(m_currentDirectory).LocalPath);
        }

        /// <summary>
        /// The shared instance is created through Singleton, which works because Validator has a
        /// public parameterless constructor; Init still has to be called on it once.
        /// </summary>
        public static Validator Instance
        {
            get
            {
                return Singleton<Validator>.Instance;
            }
        }

        /// <summary>
        /// Returns false when the folder is missing or holds no .xml files; otherwise it returns
        /// true only if at least one file was registered.
        /// </summary>
        public bool Init()
        {
            string valDir = Path.Combine(m_currentDirectory, ms_validationFolder);
            
            if (!Directory.Exists(valDir))
            {
                return false;
            }

            string[] files = Directory.GetFiles(valDir, "*.xml");

            if (files.Length == 0)
            {
                return false;
            }   

            foreach (string file in files)
            {
                XmlDocument doc = new XmlDocument();

                try
                {
                    doc.Load(file);

                    XmlElement root = doc.DocumentElement;

                    XmlAttribute type = root.Attributes["type"];

                    if (type != null)
                    {
                        // Add throws on a type that is already registered, and the empty catch
                        // then skips that file, so the first file loaded for a type wins. Files
                        // that are not well-formed XML are skipped the same way, and calling Init
                        // again registers nothing new for the same files.
                        m_configFiles.Add(type.Value, file);
                    }
                }
                catch
                {

                }
            }

            return m_configFiles.Count > 0;
        }

        public bool IsVideoTypeSupported(string type)
        {
            // Only the argument is lowercased and the dictionary compares keys case-sensitively,
            // so a rule file whose type contains capitals never matches here.
            type = type.ToLower();
            return m_configFiles.ContainsKey(type);
        }

        /// <summary>
        /// Analyses the file for properties, returns an error message encountered during validation
        /// </summary>
        public string AnalyseFile(string file)
        {
            bool isVideo = false;

            if (File.Exists(file))
            {
                // For a name without an extension, GetExtension gives an empty string, which
                // matches no entry and leads to the 'not a valid video file' message.
                string extension = Path.GetExtension(file).ToLower();

                foreach (string vExtension in ms_videoExtensions)
                {
                    if (vExtension == extension)
                    {
                        isVideo = true;
                        break;
                    }
                }
            }
            else
            {
                return "File does not exist " + file;
            }


            if (isVideo)
            {
                // A fresh descriptor per call means properties and statuses from a previous file
                // are not carried over.
                m_video = new VideoDescriptor(file);
                return Validate();
            }
   
            return file + " is not a valid video file";
            
        }

        /// <summary>
        /// Returns an error text when no video is set, the type has no rule file, or rule
        /// processing fails. It returns an empty string when exiftool produced no usable lines or
        /// every rule was processed; failed rules themselves are recorded on the properties, not
        /// returned.
        /// </summary>
        public string Validate()
        {
            if (m_video != null)
            {
                string output = GetExifToolOutput(m_video.FilePath);

                // Splitting only on '\n' leaves a trailing '\r' on Windows line endings, which the
                // Trim calls remove from the name and from the first value piece.
                string[] lines = output.Split(new char[] { '\n' });

                foreach (string line in lines)
                {
                    string[] splittedline = line.Split(new char[] { ':' });

                    // Lines without a colon, such as blank lines, produce a single piece and are
                    // ignored.
                    if (splittedline.Length >= 2)
                    {
                        // exiftool prints information as <Property>: <Value>, but <Value> may contain
                        // colons as well as <Property> eg in the GPS coordinates - 26 deg 53'111.11" S so
                        // we resplit the result here to keep all colons in the value.
                        string name = splittedline[0].Trim();
                        // Example: 'Duration : 0:01:30' splits into 'Duration ', ' 0', '01' and
                        // '30', and the loop below rejoins the last three into the value
                        // '0:01:30'.
                        string value = splittedline[1].Trim();
                        
                        for (int i = 2; i < splittedline.Length; ++i)
                        {
                            value += ":" + splittedline[i];
                        }

                        VideoProperty vidProp = new VideoProperty(name, value);
                        // AddProperty keeps the first property of a given name, so if exiftool
                        // prints a tag name more than once, only its first value is used.
                        m_video.AddProperty(vidProp);

                        // The MIME Type value becomes the key into m_configFiles; if no such line
                        // appears, VideoType stays empty and the video is reported as unsupported.
                        if (name == "MIME Type")
                        {
                            m_video.VideoType = value;
                        }
                    }
                }

                // With no parsed properties, for example on empty exiftool output, no bit rate or
                // rules are applied and the method falls through to return an empty string.
                if (m_video.Properties.Count > 0)
                {
                    AddBitRate();

                    // validate the video against video config file
                    return ValidateVideoWithConfigFile();
                }
            }
            else
            {
                return "No video is currently open";
            }

            return "";
        }

        /// <summary>
        /// Adds a 'Bit Rate' property in megabits per second, derived from the 'File Size' and
        /// 'Duration' properties. Nothing is added when either is missing, the size text does not
        /// match, or parsing or the division fails, since the empty catch swallows those
        /// exceptions.
        /// </summary>
        private void AddBitRate()
        {
            VideoProperty fSize = m_video.GetProperty("File Size");

            if (fSize != null)
            {
                VideoProperty duration = m_video.GetProperty("Duration");

                if (duration != null)
                {
                    // Group 1 is the integer part, group 2 the optional fraction with its dot and
                    // group 6 the unit; the unit must follow the number after at least one space.
                    Regex reg = new Regex(@"([0-9]+)((\.)([0-9]+))?( )+(gb|mb|kb|b)");
                    Match match = reg.Match(fSize.Value.ToLower());

                    if (match.Success)
                    {
                        try
                        {
                            // Groups 1 and 2 rebuild the number with its fraction: "12.5 mb" gives
                            // "12" + ".5" = 12.5. exiftool writes the dot in every culture.
                            decimal fileSize = decimal.Parse(match.Groups[1].Value + match.Groups[2].Value, CultureInfo.InvariantCulture);
                            string unit = match.Groups[6].Value;

                            if (unit == "gb")
                            {
                                // Every unit is scaled to megabits (gb ×8000, mb ×8, kb ×0.008, b ×0.000008).
                                fileSize *= 8000;
                            }
                            else if (unit == "mb")
                            {
                                fileSize *= 8;
                            }
                            else if (unit == "kb")
                            {
                                fileSize *= 0.008m;
                            }
                            else if (unit == "b")
                            {
                                fileSize *= 0.000008m;
                            }

                            // Groups 3, 4 and 5 are hours, minutes and seconds, with hours and
                            // minutes optional. The first digit run wins, so '12.34 s' yields 12
                            // seconds and the fraction is dropped.
                            Regex secondReg = new Regex(@"((([0-9]+):)?([0-9]+):)?([0-9]+)");
                            Match secondMatch = secondReg.Match(duration.Value);

                            if (secondMatch.Success)
                            {
                                // Example: '0:01:30' gives groups 3 = '0', 4 = '01' and 5 = '30',
                                // so seconds = 30 + 60×1 + 3600×0 = 90. With a 12.5 MB file that
                                // is 100 megabits, and 100 / 90 is written as '1.11 Mbps'.
                                decimal seconds = decimal.Parse(secondMatch.Groups[5].Value);

                                if (secondMatch.Groups[4].Value != string.Empty)
                                    seconds += 60 * decimal.Parse(secondMatch.Groups[4].Value);

                                if (secondMatch.Groups[3].Value != string.Empty)
                                    seconds += 3600 * decimal.Parse(secondMatch.Groups[3].Value);

                                // A zero duration throws DivideByZeroException here, which the
                                // catch swallows, so no Bit Rate property is added.
                                decimal mbps = fileSize / seconds;

                                // Written with a dot, as the rule files' patterns read it.
                                VideoProperty bitRateProperty = new VideoProperty("Bit Rate", mbps.ToString("N2", CultureInfo.InvariantCulture) + " Mbps");
                                m_video.AddProperty(bitRateProperty);
                            }

                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs exiftool on the file and returns everything it wrote to standard output.
        /// </summary>
        private string GetExifToolOutput(string file)
        {
            // The path is quoted so that paths with spaces reach exiftool as one argument.
            // exiftool.exe beside the assembly is used when present, otherwise the PATH names it.
            string exifTool = Path.Combine(m_currentDirectory, "exiftool.exe");
            ProcessStartInfo psi = new ProcessStartInfo(File.Exists(exifTool) ? exifTool : "exiftool", @" -all """ + file + @"""");
            psi.RedirectStandardOutput = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;

            Process proc = Process.Start(psi);
            StreamReader sr = proc.StandardOutput;
            // Standard output is read to the end before WaitForExit, so exiftool cannot block on a
            // full output pipe while this process waits for it to exit.
            string output = sr.ReadToEnd();

            proc.WaitForExit();

            if (proc.HasExited)
            {
                return output;
            }
            else
            {
               return "";
            }
        }

        /// <summary>
        /// Returns the message of the first property rule that cannot be processed, a message for
        /// an unsupported type, or an empty string when every property element was handled.
        /// </summary>
        private string ValidateVideoWithConfigFile()
        {
            string configFileName;

            if (IsVideoTypeSupported(m_video.VideoType))
            {
                configFileName = m_configFiles[m_video.VideoType];

                XmlDocument doc = new XmlDocument();
                try
                {
                    // The rule file is read again on each validation, so edits to it take effect
                    // without calling Init again; load errors come back through the catch as the
                    // exception message.
                    doc.Load(configFileName);

                    XmlElement root = doc.DocumentElement;

                    // GetElementsByTagName finds 'property' elements at any depth below the root,
                    // in document order.
                    XmlNodeList properties = root.GetElementsByTagName("property");

                    foreach (XmlNode property in properties)
                    {
                        // Check to see if we have a required property
                        string success = ProcessPropertyFromConfigFile(property);

                        // A non-empty result means a rule could not be evaluated, and the
                        // remaining properties are not checked.
                        if (success != string.Empty)
                        {
                            // Error, return 
                            return success;
                        }
                    }
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
            else
            {
                return "This video type is not supported: " + m_video.VideoType;
            }

            return "";
        }

        /// <summary>
        /// Validates the property against the test - if video properties are incorrect returns
        /// </summary>
        private string ProcessPropertyFromConfigFile(XmlNode property)
        {
            // Applies one property element. Each child node is a test, named 'error' or 'warning'
            // for SetPropertyStatus, and the test's children are conditions; the test fails as
            // soon as any one of its conditions holds.
            XmlAttribute pName = property.Attributes["name"];

            if (pName == null)
            {
                return "Property does not have a name";
            }
            else
            {
                string name = pName.Value;

                XmlAttribute pRequired = property.Attributes["required"];
                bool required = false;

                // A missing 'required' attribute means required. Any value other than the exact
                // text 'true', such as 'True', means optional.
                if (pRequired == null || pRequired.Value == "true")
                {
                    required = true;
                }

                VideoProperty vProperty = m_video.GetProperty(name);

                if (vProperty != null)
                {
                    // show property as we have requirement tests for it
                    vProperty.Hidden = false;
                }
                else if (required)
                {
                    // property is required but not present, mark the video
                    m_video.VideoStatus = VideoDescriptor.Status.kMissingProperties;
                    return "";
                }
                else
                {
                    return "";
                }

                XmlAttribute pRegExp = property.Attributes["regExp"];

                // regular expression to get correct value
                if (pRegExp != null)
                {
                    // The pattern's first capture group becomes the value that the conditions
                    // below compare, through ValueFromRegularExpression.
                    vProperty.RegularExpression = pRegExp.Value;
                }
                
                foreach (XmlNode test in property.ChildNodes)
                {
                    // only one level deep
                    bool fail = false;

                    // Condition elements name the case that fails the test: with
                    // <valueGreaterThan>30</valueGreaterThan>, a value of '40' fails because 40 >
                    // 30, while '25' passes. Unknown names, text and comment nodes match no branch
                    // and are ignored.
                    foreach (XmlNode value in test.ChildNodes)
                    {
                        string innerValue = value.InnerText;

                        if (value.Name == "valueGreaterThan")
                        {
                            decimal startValue = 0;
                            
                            try
                            {
                                // Both sides are parsed with the invariant culture, so the rule
                                // values and the extracted property value must use a dot as the
                                // decimal separator.
                                startValue = Convert.ToDecimal(innerValue, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                return "Could not convert " + innerValue + " to decimal" ;
                            }

                            decimal endValue = 0;
                                
                            try
                            {
                                endValue = Convert.ToDecimal(vProperty.ValueFromRegularExpression, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                // The message shows the raw Value, even though the conversion used
                                // the value extracted by the regular expression.
                                return "Could not convert " + vProperty.Value + " to decimal";
                            }

                            if (endValue > startValue)
                            {
                                fail = true;
                                break;
                            }
                        }
                        else if (value.Name == "valueLessThan")
                        {
                            decimal startValue = 0;

                            try
                            {
                                startValue = Convert.ToDecimal(innerValue, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                return "Could not convert " + innerValue + " to decimal" ;
                            }

                            decimal endValue = 0;

                            try
                            {
                                endValue = Convert.ToDecimal(vProperty.ValueFromRegularExpression, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                return "Could not convert " + vProperty.Value + " to decimal";
                            }

                            if (endValue < startValue)
                            {
                                fail = true;
                                break;
                            }
                        }
                        else if (value.Name == "valueGreaterEquals")
                        {
                            decimal startValue = 0;
                            
                            try
                            {
                                startValue = Convert.ToDecimal(innerValue, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                return "Could not convert " + innerValue + " to decimal";
                            }

                            decimal endValue = 0;

                            try
                            {
                                endValue = Convert.ToDecimal(vProperty.ValueFromRegularExpression, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                return "Could not convert " + vProperty.Value + " to decimal";

                            }

                            // Unlike valueGreaterThan, this also fails when the two values are
                            // equal; valueLessEquals below does the same on the lower side.
                            if (endValue >= startValue)
                            {
                                fail = true;
                                break;
                            }
                        }
                        else if (value.Name == "valueLessEquals")
                        {
                            decimal startValue = 0;

                            try
                            {
                                startValue = Convert.ToDecimal(innerValue, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                return "Could not convert " + innerValue + " to decimal";
                            }

                            decimal endValue = 0;

                            try
                            {
                                endValue = Convert.ToDecimal(vProperty.ValueFromRegularExpression, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                return "Could not convert " + vProperty.Value + " to decimal";
                            }

                            if (endValue <= startValue)
                            {
                                fail = true;
                                break;
                            }
                        }
                        else if (value.Name == "valueEqualTo")
                        {
                            // Plain case-sensitive string comparison with no numeric conversion,
                            // so '30' and '30.0' count as different.
                            if (innerValue == vProperty.ValueFromRegularExpression)
                            {
                                fail = true;
                                break;
                            }
                        }
                        else if (value.Name == "valueNotEqualTo")
                        {
                            if (innerValue != vProperty.ValueFromRegularExpression)
                            {
                                fail = true;
                                break;
                            }
                        }
                        else if (value.Name == "method")
                        {
                            try
                            {
                                ValidationMethods validateMethods = new ValidationMethods();
                                Type t = validateMethods.GetType();
                                // GetMethod looks up a public method of ValidationMethods by the
                                // element's text. The method must take a string and a string array
                                // and return bool; otherwise Invoke or the cast throws, and the
                                // catch below reports it.
                                MethodInfo method = t.GetMethod(value.InnerText);

                                if (method != null)
                                {
                                    string[] extraargs = null;

                                    if (value.Attributes.Count > 0)
                                    {   
                                        // The array has one slot per attribute, and slot i is
                                        // filled from attribute 'arg' + i, so arg0 and arg1 give
                                        // [arg0, arg1]. Any other attribute name leaves a null
                                        // slot, and with no attributes the method receives null.
                                        extraargs = new string[value.Attributes.Count];
                                        for (int i = 0; i < value.Attributes.Count; ++i)
                                        {
                                            XmlAttribute extraArg = value.Attributes["arg" + i];
                                            if (extraArg != null)
                                            {
                                                extraargs[i] = extraArg.Value;
                                            }
                                        }
                                    }

                                    // The raw Value is passed, not the regular-expression result;
                                    // for TestWidthBoundary this is a text such as '1920x1080',
                                    // with arg0 and arg1 as the bounds.
                                    bool success = (bool)method.Invoke(validateMethods, new object[] { vProperty.Value, extraargs });

                                    // A false return from the method fails the test, the opposite
                                    // sense of the value conditions, where a true comparison fails
                                    // it.
                                    if (!success)
                                    {
                                        fail = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    return "The method " + value.InnerText + " does not exist";
                                }
                            }
                            catch (Exception e)
                            {
                                return "Could not invoke method " + value.InnerText + ": " + e.Message;
                            }
                        }
                    }

                    // Only a failed test records anything; a test whose conditions all pass leaves
                    // the property's status untouched.
                    if (fail)
                    {
                        // values have failed
                        SetPropertyStatus(test, vProperty);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Records a failed test on the property and the video according to the test element's
        /// name, 'error' or 'warning'; any other name records nothing. The optional 'msg' attribute
        /// supplies the text added to the property's Errors or Warnings.
        /// </summary>
        private void SetPropertyStatus(XmlNode xmlTestNode, VideoProperty property)
        {
            XmlAttribute msg = xmlTestNode.Attributes["msg"];

            // An error always sets both statuses, replacing any earlier warning on the property or
            // the video.
            if (xmlTestNode.Name == "error")
            {
                property.PropertyStatus = VideoProperty.Status.kValueError;

                m_video.VideoStatus = VideoDescriptor.Status.kInvalidProperties;

                if (msg != null)
                {
                    property.Errors.Add(msg.Value);
                }
            }
            else if (xmlTestNode.Name == "warning")
            {
                // don't override errors
                if (property.PropertyStatus != VideoProperty.Status.kValueError)
                {
                    property.PropertyStatus = VideoProperty.Status.kValueWarning;
                }

                // A warning never downgrades a video already marked invalid, but it does replace
                // kMissingProperties or kVideoOk.
                if (m_video.VideoStatus != VideoDescriptor.Status.kInvalidProperties)
                {
                    m_video.VideoStatus = VideoDescriptor.Status.kPropertyWarnings;
                }

                if (msg != null)
                {
                    property.Warnings.Add(msg.Value);
                }
            }
        }
    }
}
