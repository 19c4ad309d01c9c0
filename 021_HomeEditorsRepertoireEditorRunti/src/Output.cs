/*
 * Holds the output items run on entry and on exit as two ordered lists, mapped to an output
 * element with optional on_entry and on_exit children. Import builds each item through
 * RegisteredOutputItems from the child element's name and lets the item read its own content.
 * Export asks each item to write itself under the matching child.
 */
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Output
	{
		private List<OutputItem> m_onEntry;
		private List<OutputItem> m_onExit;

		public Output()
		{
			m_onEntry = new List<OutputItem>();
			m_onExit = new List<OutputItem>();
		}

		// Properties
		public List<OutputItem> OnEntry
		{
			get { return m_onEntry; }
		}

		public List<OutputItem> OnExit
		{
			get { return m_onExit; }
		}

		// Methods
		public void Export( XmlDocument document, XmlNode parent )
		{
			XmlNode outputNode = XmlHelper.CreateAndAddChildElement( document, parent, "output" );
			// An empty list writes no child element, and Import accepts that absence, so empty
			// lists round-trip as empty.
			if ( m_onEntry.Count > 0 )
			{
				XmlNode onEntryNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "on_entry" );
				foreach ( OutputItem item in m_onEntry )
				{
					item.Export( document, onEntryNode );
				}
			}

			if ( m_onExit.Count > 0 )
			{
				XmlNode onExitNode = XmlHelper.CreateAndAddChildElement( document, outputNode, "on_exit" );
				foreach ( OutputItem item in m_onExit )
				{
					item.Export( document, onExitNode );
				}
			}
		}

		public static Output Import( XmlNode node, Repertoire repertoire )
		{
			Output output = new Output();
			XmlNode onEntryNode = XmlHelper.GetChildNode( node, "on_entry" );
			if ( onEntryNode != null )
			{
				foreach ( XmlNode child in onEntryNode.ChildNodes )
				{
					// A child whose name is not registered makes the lookup throw and stops the
					// whole import; list order follows document order.
					OutputItem outputItem = RegisteredOutputItems.CreateOutputItemInstance( child.Name );
					outputItem.Import( child, repertoire );
					output.OnEntry.Add( outputItem );
				}
			}

			XmlNode onExitNode = XmlHelper.GetChildNode( node, "on_exit" );
			if ( onExitNode != null )
			{
				foreach ( XmlNode child in onExitNode.ChildNodes )
				{
					OutputItem outputItem = RegisteredOutputItems.CreateOutputItemInstance( child.Name );
					outputItem.Import( child, repertoire );
					output.OnExit.Add( outputItem );
				}
			}

			return output;
		}
	}
}
