/*
 * Reads a pipeline definition XML file into a table of aliases and an array of pipelines, then
 * answers lookups and additions on them. Load is the entry point. It fills Aliases, then passes
 * each PipelineSet/Pipeline node down the chain GetPipelines, ProcessPipelineNode,
 * ExtractProcessSet and ExtractProcess, which builds one SingleProcess per Process or DccProcess
 * element. GetPipeline reads the Pipelines array, so it needs Load or AddPipeline to have run
 * first. AddPipeline grows that same array, and GetStringResolver copies Aliases into a new
 * resolver.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;

namespace PipelineLib
{
    public class CommandManager
    {
        /// <summary>
        /// Alias pairs read from AliasSet/Alias. The constructor creates the dictionary empty, so
        /// GetStringResolver works before any Load, and nothing ever clears it between Load calls.
        /// </summary>
        Dictionary<string, string> Aliases;
        /// <summary>
        /// Stays null until Load or AddPipeline assigns it; GetPipeline iterates it directly.
        /// </summary>
        Pipeline[] Pipelines;

        public CommandManager()
        {
            Aliases = new Dictionary<string, string>();
        }

        public void Load( string filename )
        {
            try
            {
                // Load the xml file, and its root
                XmlDocument xDocument = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the document are not
                // fetched while it loads.
                xDocument.XmlResolver = null;
                xDocument.Load(filename);
                // Every later XPath query is relative to this root element, and the root's own
                // name is never checked.
                XmlNode xNode = xDocument.DocumentElement;
                
                // Read the Aliases
                XmlNodeList aliasList = xNode.SelectNodes("AliasSet/Alias");
                foreach (XmlNode aliasNode in aliasList)
                {
                    // The key and value children are required. If one is missing, SelectSingleNode
                    // returns null, InnerText throws NullReferenceException, and the catch below
                    // passes it out of Load.
                    string key = aliasNode.SelectSingleNode("key").InnerText;
                    string value = aliasNode.SelectSingleNode("value").InnerText;
                    // Dictionary.Add throws ArgumentException on a repeated key, whether the
                    // repeat is within one file or comes from calling Load a second time on the
                    // same manager.
                    Aliases.Add(key, value);
                }

                // Read the Pipelines
                Pipelines = GetPipelines(xNode.SelectNodes("PipelineSet/Pipeline"));
            }
            catch (System.Exception)
            {
                // The rethrow keeps the original stack trace. If the failure came before the
                // assignment above, Pipelines keeps its previous value, though Aliases may already
                // hold part of the file.
                throw;
            }
        }

        Pipeline[] GetPipelines( XmlNodeList pipelineList)
        {

            // The array is sized from the node count and filled in document order, so an empty
            // PipelineSet yields a zero-length array rather than null.
            Pipeline[] pipelines = new Pipeline[pipelineList.Count];

            int n = 0;
            foreach (XmlNode node in pipelineList)
            {
                pipelines[n++] = ProcessPipelineNode(node);
            }
            return pipelines;
        }

        Pipeline ProcessPipelineNode(XmlNode pipelineNode)
        {
            Pipeline p = new Pipeline();

            // Name is required, and it is the value GetPipeline matches on.
            p.Name = pipelineNode.SelectSingleNode("Name").InnerText;

            p.ProcessSet = ExtractProcessSet( pipelineNode.SelectNodes("ProcessSet/Process") );
            // The DCC sets are stored under "Maya" and "Max" by the dcc attribute. A pipeline with
            // no matching DccProcessSet still gets an entry, a zero-length array.
            p.DccProcessSets["Maya"] = ExtractProcessSet(pipelineNode.SelectNodes("DccProcessSet[@dcc='Maya']/DccProcess"));
            p.DccProcessSets["Max"] = ExtractProcessSet(pipelineNode.SelectNodes("DccProcessSet[@dcc='Max']/DccProcess"));

            return p;
        }

        SingleProcess[] ExtractProcessSet(XmlNodeList processList)
        {
            SingleProcess[] sps = new SingleProcess[processList.Count];
            if (processList != null)
            {
                int n = 0;
                foreach (XmlNode node in processList)
                {
                    sps[n++] = ExtractProcess(node);
                }
            }
            return sps;

        }

        SingleProcess ExtractProcess(XmlNode processNode)
        {
         
            // Optional elements that are absent leave SingleProcess's own field defaults in place.
            SingleProcess sp = new SingleProcess();

            // Optional fields
            XmlNode node = processNode.SelectSingleNode("Description");
            if (node != null)
            {
                sp.Description = node.InnerText;
            }

            node = processNode.SelectSingleNode("ProcessType");
            // Run is set before reading, so a missing ProcessType element still selects Run. An
            // empty element gives "", which this switch and StartProcess both treat like Run.
            sp.ProcessType = "Run";     // default value
            if (node != null)
            {
                sp.ProcessType = node.InnerText;
            }

            // Between each argument add either a space, or a newline
            sp.Arguments = "";
            node = processNode.SelectSingleNode("Arguments");
            string separator = " ";
            // Example: two argument children "-camera" and "x" give "-camera x " for Run and
            // "-camera\nx\n" for CreateFile, so each argument becomes one line of the written
            // file.
            switch (sp.ProcessType)
            {
                case "Run":
                case null:
                default:
                    separator = " ";
                    break;
                case "CreateFile":
                case "AppendFile":
                    separator = "\n";
                    break;
            }
            if (node != null)
            {
                // Walks every child node of Arguments, whatever its name, and appends the
                // separator after each one. Any non-empty list therefore ends with a trailing
                // separator, and an absent Arguments element leaves "".
                foreach( XmlNode argument in node )
                {
                    sp.Arguments += argument.InnerText + separator;
                }
            }

            node = processNode.SelectSingleNode("Group");
            if (node != null)
            {
                sp.Group = node.InnerText;
            }
            node = processNode.SelectSingleNode("Keyword");
            if (node != null)
            {
                sp.Key = node.InnerText;
            }
            node = processNode.SelectSingleNode("Caption");
            if (node != null)
            {
                sp.Caption = node.InnerText;
            }
            node = processNode.SelectSingleNode("Command");
            if (node != null)
            {
                sp.Command = node.InnerText;
            }
            node = processNode.SelectSingleNode("StartDir");
            if (node != null)
            {
                sp.Directory = node.InnerText;
            }
            node = processNode.SelectSingleNode("StdinFile");
            if (node != null)
            {
                sp.InputFile = node.InnerText;
            }

            XmlNodeList dynArgs = processNode.SelectNodes("DynamicArgRequestList/DynamicArgRequest");
            // Each DynamicArgRequest must have Key, Default, Caption and Description children,
            // otherwise InnerText on a null node throws.
            sp.ArgumentList = new DynamicArgRequest[dynArgs.Count];
            int n = 0;
            foreach (XmlNode dynArgNode in dynArgs)
            {
                sp.ArgumentList[n] = new DynamicArgRequest();
                sp.ArgumentList[n].Key = dynArgNode.SelectSingleNode("Key").InnerText;
                sp.ArgumentList[n].Default = dynArgNode.SelectSingleNode("Default").InnerText;
                sp.ArgumentList[n].Caption = dynArgNode.SelectSingleNode("Caption").InnerText;
                sp.ArgumentList[n].Description = dynArgNode.SelectSingleNode("Description").InnerText;

                XmlNodeList choices = dynArgNode.SelectNodes("Choices/Choice");
                sp.ArgumentList[n].Choices = new Dictionary<string, string>();
                // Choices are optional. A repeated Choice Key throws ArgumentException from
                // Dictionary.Add.
                foreach (XmlNode choiceNode in choices)
                {
                    string choice = choiceNode.SelectSingleNode("Key").InnerText;
                    string value = choiceNode.SelectSingleNode("Value").InnerText;
                    sp.ArgumentList[n].Choices.Add(choice, value);
                }

                n++;
            }

            {
                // Each Button needs Name and Command children, and a repeated Name throws
                // ArgumentException.
                XmlNodeList buttons = processNode.SelectNodes("Buttons/Button");
                sp.ButtonSet = new Dictionary<string, string>();

                foreach( XmlNode button in buttons )
                {
                    string name = button.SelectSingleNode("Name").InnerText;
                    string command = button.SelectSingleNode("Command").InnerText;
                    sp.ButtonSet.Add(name, command);
                }
            }

            return sp;
        }

        public Pipeline GetPipeline(string pipelineName)
        {
            foreach (Pipeline p in Pipelines)
            {
                // Uses an exact, case-sensitive comparison. If several pipelines share a name, the
                // first one in array order wins, and null is returned when none match.
                if (p.Name == pipelineName)
                {
                    return p;
                }
            }
            return null;
        }

        public void AddPipeline(string pipelineName, SingleProcess[] processSet)
        {
            Pipeline p = new Pipeline();
            p.Name = pipelineName;
            p.ProcessSet = processSet;
            AddPipeline(p);
        }

        public void AddPipeline(Pipeline pipeline)
        {
            // Array.Resize creates a one-element array when Pipelines is null and otherwise copies
            // into a new array one longer, so each add copies the whole array. Names are not
            // checked, so an added duplicate stays hidden behind the earlier pipeline in
            // GetPipeline.
            Array.Resize(ref Pipelines, Pipelines == null ? 1 : Pipelines.Length + 1);
            Pipelines[Pipelines.Length - 1] = pipeline;
        }

        public StringResolver GetStringResolver()
        {
            // Builds a new resolver on every call, seeded with each alias in dictionary
            // enumeration order. Only strings are passed, so aliases later added to the resolver
            // never reach Aliases.
            StringResolver res = new StringResolver();

            foreach(KeyValuePair<string, string> pair in Aliases)
            {
                res.Add(pair.Key, pair.Value);
            }

            return res;
        }
    }
}
