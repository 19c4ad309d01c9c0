/*
 * Loads and saves an emotes file: an EMOTES root with CONTEXT and REGION children, each parsed by
 * Context.Import or Region.Import into one of two lists. Export writes all contexts before all
 * regions with tab indentation, so contexts and regions mixed together in a source file come back
 * grouped. ExportEmpty writes a file that holds only the root element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Emotes
	{
		// Region emotes are played all of the time, they are per behaviour
		private List<Region> m_regions;
		// Contexts are based upon given events as they occur
		private List<Context> m_contexts;

		public Emotes()
		{
			m_regions = new List<Region>();
			m_contexts = new List<Context>();
		}

		public List<Region> Regions
		{
			get { return m_regions; }
			set { m_regions = value; }
		}

		public List<Context> Contexts
		{
			get { return m_contexts; }
			set { m_contexts = value; }
		}

		/// <summary>
		/// True when both lists are empty, the same state ExportEmpty writes.
		/// </summary>
		public bool IsEmpty()
		{
			return m_contexts.Count == 0 && m_regions.Count == 0;
		}

		public static Emotes Import(string filepath, Repertoire repertoire)
		{
			// An empty or null path means there is no emotes file and yields null rather than an
			// empty Emotes. A missing or unreadable file throws instead.
			if (string.IsNullOrEmpty(filepath))
			{
				return null;
			}

			if (!File.Exists(filepath))
			{
				throw new Exception("The file does not exist: " + filepath);
			}

			XmlDocument document = new XmlDocument();

			try
			{
				document.Load(filepath);
			}
			catch
			{
				// The load error is replaced by a message naming the file; the inner exception is
				// not attached.
				throw new Exception("Failed to load xml " + filepath);
			}

			// Matches only a document root element named EMOTES.
			XmlNode root = document.SelectSingleNode("EMOTES");

			if (root == null)
			{
				throw new Exception("Failed to find emotes root node " + filepath);
			}

			Emotes emotes = new Emotes();

			List<XmlNode> classNodes = Helpers.XmlHelper.GetChildNodes(root, "CONTEXT");

			foreach (XmlNode classNode in classNodes)
			{
				Context emoteContext = Context.Import(classNode, repertoire);
				emotes.Contexts.Add(emoteContext);
			}

			List<XmlNode> regionNodes = Helpers.XmlHelper.GetChildNodes(root, "REGION");

			foreach (XmlNode regionNode in regionNodes)
			{
				Region emoteRegion = Region.Import(regionNode, repertoire);
				emotes.Regions.Add(emoteRegion);
			}

			return emotes;
		}

		public static void ExportEmpty(string filepath)
		{
			Emotes emotes = new Emotes();
			emotes.Export(filepath);
		}

		public void Export(string filepath)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";

			// The using block disposes the writer after Save, which flushes and closes the file.
			using (XmlWriter xmlWriter = XmlWriter.Create(filepath, settings))
			{
				XmlDocument document = new XmlDocument();

				XmlElement rootNode = document.CreateElement("EMOTES");
				document.AppendChild(rootNode);

				foreach (Context emoteContext in m_contexts)
				{
					emoteContext.Export(document, rootNode);
				}

				foreach (Region emoteRegion in m_regions)
				{
					emoteRegion.Export(document, rootNode);
				}

				document.Save(xmlWriter);
			}
		}
	}
}
