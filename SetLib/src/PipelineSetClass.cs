using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SetLib
{
    /// <summary>
    /// The pipeline file (PipelineSet/Pipeline, each with its ProcessSet/Process and their
    /// DynamicArgRequestList) as the export tools read it; elements it does not name are skipped.
    /// Loaded once by Init and shared through Get.
    /// </summary>
    public class PipelineSetClass
    {
        private static PipelineSetClass _instance = new PipelineSetClass();

        [XmlArray("PipelineSet"), XmlArrayItem("Pipeline")]
        public List<Pipeline> PipelineSet = new List<Pipeline>();

        public static PipelineSetClass Get { get { return _instance; } }

        public static void Init(string pipelineFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(pipelineFile);
            XmlSerializer serializer = new XmlSerializer(typeof(PipelineSetClass), new XmlRootAttribute(doc.DocumentElement.Name));
            using (XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement))
                _instance = (PipelineSetClass)serializer.Deserialize(reader);
        }

        /// <summary>Null when the set has no pipeline of that name.</summary>
        public static Pipeline GetNamedPipeline(string name, PipelineSetClass pipelines)
        {
            return pipelines.PipelineSet.Find(p => p.Name == name);
        }

        /// <summary>The dynamic arguments of all the pipeline's processes; 0 for an unknown pipeline.</summary>
        public static int GetNumDynArgs(string pipelineId)
        {
            Pipeline pipeline = GetNamedPipeline(pipelineId, Get);
            int count = 0;
            if (pipeline != null)
                foreach (Process process in pipeline.ProcessSet)
                    count += process.DynamicArgRequestList.Count;
            return count;
        }
    }

    public class Pipeline
    {
        public string Name;
        /// <summary>Profiles allowed to run it, '|'-separated; null allows every profile.</summary>
        public string Profile;

        [XmlArray("ProcessSet"), XmlArrayItem("Process")]
        public List<Process> ProcessSet = new List<Process>();
    }

    public class Process
    {
        public string Caption;
        public bool ArgRequestListVisible = true;
        public string ArgRequestListCaption;

        [XmlArray("DynamicArgRequestList"), XmlArrayItem("DynamicArgRequest")]
        public List<DynamicArgRequest> DynamicArgRequestList = new List<DynamicArgRequest>();
    }

    /// <summary>A value the user may set for a pipeline, sent to it as an alias under Key.</summary>
    public class DynamicArgRequest
    {
        public string Key;
        public string Default = "";
        public string Caption;
        public string Description;
        public bool Visible = true;
        /// <summary>How it is edited; Type "dropdown" offers the Choices.</summary>
        public Gui Gui;
        public ArgVal ArgVal;

        [XmlArray("Choices"), XmlArrayItem("Choice")]
        public List<Choice> Choices = new List<Choice>();
    }

    public class Gui
    {
        [XmlAttribute("type")]
        public string Type = "";
    }

    public class Choice
    {
        public string Key;
        public string Value;
    }

    /// <summary>The range a numeric argument must keep to.</summary>
    public class ArgVal
    {
        [XmlAttribute("min")]
        public double Min = double.MinValue;
        [XmlAttribute("max")]
        public double Max = double.MaxValue;

        /// <summary>Throws for a value that is no number or lies outside Min..Max.</summary>
        public void Validate(string value)
        {
            double number;
            if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                throw new ArgumentException("Not a number: " + value);
            if (number > Max)
                throw new ArgumentException(value + " is above the maximum " + Max);
            if (number < Min)
                throw new ArgumentException(value + " is below the minimum " + Min);
        }
    }
}
