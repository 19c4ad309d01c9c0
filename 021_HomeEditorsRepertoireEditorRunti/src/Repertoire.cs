/*
 * Holds an object's whole repertoire, its behaviours, actions, transitions and blend trees, and
 * reads or writes it as one XML file. Export builds a repertoire root with a version attribute and
 * four section elements. The items' own Export methods fill those sections, and the document is
 * saved with tab indentation. Import loads the file, checks the root, and passes every child
 * element to four section importers, of which only the one matching the element's name adds
 * anything. ListAnimResources gathers animation names without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime.Helpers;
using Home.Object;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public class Repertoire
	{
		public Repertoire( IObjectDef objectDef )
		{
			m_actions = new List<Action>();
			m_behaviours = new List<Behaviour>();
			m_transitions = new List<Transition>();
			m_blendTrees = new List<BlendTree>();

			// New repertoires, including those from ExportEmpty, start at version 1.00.00; Import
			// overwrites this with the file's version attribute.
			m_version = "1.00.00";
			ObjectDef = objectDef;
		}

		// Properties
		public List<Action> Actions
		{
			get { return m_actions; }
		}

		public List<Behaviour> Behaviours
		{
			get { return m_behaviours; } 
		}

		public List<Transition> Transitions
		{
			get { return m_transitions; }
		}

		public List<BlendTree> BlendTrees
		{
			get { return m_blendTrees; }
			set { m_blendTrees = value; }
		}


		public string Version
		{
			get { return m_version; }
			set { m_version = value; }
		}
		
		public IObjectDef ObjectDef
		{
			get { return m_object; }
			set { m_object = value; }
		}

		// Methods
		public List<string> ListAnimResources()
		{
			// Blend trees are not scanned here; names are gathered from behaviours first, then
			// actions, then transitions, and that order is kept in the result.
			List<string> animList = new List<string>();
			foreach ( Behaviour behaviour in m_behaviours )
			{
				animList.AddRange( behaviour.ListAnimResources() );
			}

			foreach ( Action action in m_actions )
			{
				animList.AddRange( action.ListAnimResources() );
			}

			foreach ( Transition transition in m_transitions )
			{
				animList.AddRange( transition.ListAnimResources() );
			}

			// Remove duplicate strings
			Dictionary<string, int> tempList = new Dictionary<string,int>();
			List<string> sortedList = new List<string>();
			foreach ( string anim in animList )
			{
				// The dictionary only records names already seen, while the list keeps first
				// occurrences in gathering order, so ["a","b","a"] gives ["a","b"] and no sorting
				// takes place.
				if ( !tempList.ContainsKey( anim ) )
				{
					tempList[ anim ] = 0;
					sortedList.Add( anim );
				}
			}

			return sortedList;
		}
		
		public static void ExportEmpty( string filepath, IObjectDef objectDef )
		{
			// The result is a file with the default version and four empty section elements, since
			// empty lists still produce their elements.
			Repertoire rep = new Repertoire( objectDef );
			rep.Export( filepath );
		}

		public void Export( string filepath )
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			using ( XmlWriter writer = XmlWriter.Create( filepath, settings ) )
			{
				XmlDocument doc = new XmlDocument();
				XmlElement repertoire = doc.CreateElement( "repertoire" );
				XmlHelper.AddAttribute( doc, repertoire, "version", m_version );
				doc.AppendChild( repertoire );

				XmlElement behaviours = doc.CreateElement( "behaviours" );
				foreach ( Behaviour behaviour in m_behaviours )
				{
					// Null entries in any list are skipped rather than written, and sections
					// always appear as behaviours, actions, transitions, blend_trees.
					if ( behaviour != null )
					{
						behaviour.Export( doc, behaviours );
					}
				}

				repertoire.AppendChild( behaviours );

				XmlElement actions = doc.CreateElement( "actions" );
				foreach ( Action action in m_actions )
				{
					if ( action != null )
					{
						action.Export( doc, actions );
					}
				}

				repertoire.AppendChild( actions );

				XmlElement transitions = doc.CreateElement( "transitions" );
				foreach ( Transition transition in m_transitions )
				{
					if ( transition != null )
					{
						transition.Export( doc, transitions );
					}
				}

				repertoire.AppendChild( transitions );

				XmlElement blend_trees = doc.CreateElement( "blend_trees" );
				foreach ( BlendTree blend_tree in m_blendTrees )
				{
					if ( blend_tree != null )
					{
						blend_tree.Export( doc, blend_trees );
					}
				}

				repertoire.AppendChild( blend_trees );

				doc.Save( writer );
			}
		}

		public static Repertoire Import( string filepath, IObjectDef objectDef )
		{
			if ( !System.IO.File.Exists( filepath ) )
			{
				throw new Exception( "The file does not exist: " + filepath );
			}

			XmlDocument doc = new XmlDocument();
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.IgnoreComments = true;
				// The reader is disposed once loading ends, so the file handle is released.
				using ( XmlReader reader = XmlReader.Create( filepath, settings ) )
				{
					doc.Load( reader );
				}
			}
			catch
			{
				// Any load failure, such as malformed XML or an unreadable file, is replaced by
				// this exception, which carries only the path.
				throw new Exception( "Failed to load xml " + filepath );
			}

			// SelectSingleNode with a bare name matches only a root element called repertoire, so
			// any other root is rejected.
			XmlNode repertoireNode = doc.SelectSingleNode( "repertoire" );
			if ( repertoireNode == null )
			{
				throw new Exception( "Failed to find repertoire root node " + filepath );
			}

			Repertoire repertoire = new Repertoire( objectDef );

			repertoire.Version = repertoireNode.Attributes[ "version" ].Value;

			// Each child is offered to all four importers in turn, and each checks the element
			// name, so sections are read in file order and unknown elements are ignored.
			foreach ( XmlElement element in repertoireNode.ChildNodes )
			{
				repertoire.ImportBehaviours( repertoire, element );
				repertoire.ImportActions( repertoire, element );
				repertoire.ImportTransitions( repertoire, element );
				repertoire.ImportBlendTrees( repertoire, element );
			}

			return repertoire;
		}

		/// <summary>
		/// Results go into the list of the repertoire passed in, which Import passes as the
		/// instance itself; a second behaviours section appends rather than replaces.
		/// </summary>
		private void ImportBehaviours( Repertoire repertoire, XmlNode node )
		{
			if ( node.Name == "behaviours" )
			{
				foreach ( XmlElement behaviourNode in node.ChildNodes ) // behaviours
				{
					Behaviour behaviour = Behaviour.Import( behaviourNode, repertoire );
					repertoire.Behaviours.Add( behaviour );
				}
			}
		}

		private void ImportActions( Repertoire repertoire, XmlNode node )
		{
			if ( node.Name == "actions" )
			{
				foreach ( XmlElement actionNode in node.ChildNodes ) // actions
				{
					Action action = Action.Import( actionNode, repertoire );
					repertoire.Actions.Add( action );
				}
			}
		}

		private void ImportTransitions( Repertoire repertoire, XmlNode node )
		{
			if ( node.Name == "transitions" )
			{
				foreach ( XmlElement transitionNode in node.ChildNodes ) // transitions
				{
					Transition transition = Transition.Import( transitionNode, repertoire );
					repertoire.Transitions.Add( transition );
				}
			}
		}

		private void ImportBlendTrees( Repertoire repertoire, XmlNode node )
		{
			if ( node.Name == "blend_trees" )
			{
				foreach ( XmlElement blend_treeNode in node.ChildNodes ) // blend_trees
				{
					BlendTree blend_tree = BlendTree.Import( blend_treeNode, repertoire );
					repertoire.BlendTrees.Add( blend_tree );
				}
			}
		}

		// Members
		private List<Action> m_actions;
		private List<Behaviour> m_behaviours;
		private List<Transition> m_transitions;
		private List<BlendTree> m_blendTrees;

		private string m_version;
		private IObjectDef m_object;
	}
}
