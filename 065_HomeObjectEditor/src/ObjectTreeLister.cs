/*
 * Lists an object definition as a tree with four localised root branches (components, resources,
 * localisation and metadata) and maps the selected node back to the object it stands for.
 * BindToObject builds the nodes, recursing through lists and bags inside component data.
 * OnAfterSelect resolves the node's full path through GetSelectedObject and pushes the result into
 * the bound ObjectPropertyGrid or the localisation settings panel, so BindToPropertyGrid and
 * BindSettings must be called before nodes are selected. RefreshNodes and Rebind rebuild the tree
 * by clearing and rebinding, and the four root nodes carry source-control icons that follow status
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using log4net;
using Pridaren.Editors.Controls;
using Pridaren.Editors.Plugins;
using Pridaren.Dom.Editors;
using Home.Object;
using Home.ObjectEditor.Commands;
using Pridaren.Editors.Services;

namespace Home.ObjectEditor
{
	public class ObjectTreeLister : TreeView
	{
		/// <summary>
		/// m_previousObject is the object bound before the last ClearBinding; BindToObject compares
		/// against it to tell a rebuild of the same object from a switch to another.
		/// </summary>
		private IObjectDef m_object;
		private IObjectDef m_previousObject;
		private ObjectPropertyGrid m_propertyGrid;
		private LocalisationSettings m_localisationSettings;

		/// <summary>
		/// The four root nodes, in the same order as the four file URIs used for source-control
		/// icons.
		/// </summary>
		private TreeNode m_componentNode;
		private TreeNode m_resourceNode;
		private TreeNode m_localisationNode;
		private TreeNode m_metadataNode;

		/// <summary>
		/// Constructor
		/// </summary>
		public ObjectTreeLister() : base()
		{
			Text = ApplicationLocalisation.Instance.GetPhrase("TreeViewTitle");
			KeyDown += new KeyEventHandler(ObjectTreeLister_KeyDown);

			// Keeps the selected node highlighted when the tree loses focus.
			HideSelection = false;

			ImageKey = StandardIcon.Data;
			SelectedImageKey = StandardIcon.Data;
		}

		

		public void Initialise()
		{
			// Without a source-control service nothing is subscribed, and the root icons stay
			// plain documents.
			if(ObjectManager.Instance.SourceControlService != null)
			{
				ObjectManager.Instance.SourceControlService.StatusChanged += new EventHandler<SourceControlEventArgs>(sourceControl_StatusChanged);
			}
		}

		/// <summary>
		/// A right click selects the node under the mouse and shows the object commands (those
		/// registered for the context menu among them).
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if(e.Button == MouseButtons.Right && m_object != null)
			{
				// Setting SelectedNode raises AfterSelect, so the grid shows the clicked item
				// before the menu opens; a click on empty space keeps the current selection.
				TreeNode node = GetNodeAt(e.X, e.Y);
				if(node != null) SelectedNode = node;
				ICommandService commandService = ((PluginBase)ObjectEditorApplication.Editor).Plugins.GetPlugin<ICommandService>();
				List<object> tags = new List<object>();
				// Every value of ObjectCommands.Command is offered as a tag, and the command
				// service builds the menu from them.
				foreach(object tag in Enum.GetValues(typeof(ObjectCommands.Command))) tags.Add(tag);
				commandService.RunContextMenu(tags, PointToScreen(e.Location));
			}
		}

		private void ObjectTreeLister_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyData == Keys.Delete)
			{
				// Only the first non-null editor selection in this order is deleted, and only if
				// its command reports that it can run; bags and lists both use the list-item
				// delete.
				ObjectCommands objCommands = ((PluginBase)ObjectEditorApplication.Editor).Plugins.GetPlugin<ObjectCommands>();

				// delete the selected item
				if(ObjectEditorApplication.Editor.SelectedComponent != null)
				{
					if(objCommands.CanDoCommand(ObjectCommands.Command.kDeleteComponent))
					{
						objCommands.DoCommand(ObjectCommands.Command.kDeleteComponent);
					}
				}
				else if(ObjectEditorApplication.Editor.SelectedResource != null)
				{
					if(objCommands.CanDoCommand(ObjectCommands.Command.kDeleteResource))
					{
						objCommands.DoCommand(ObjectCommands.Command.kDeleteResource);
					}
				}
				else if(ObjectEditorApplication.Editor.SelectedLocalisationItem != null)
				{
					if(objCommands.CanDoCommand(ObjectCommands.Command.kDeleteLocalisationItem))
					{
						objCommands.DoCommand(ObjectCommands.Command.kDeleteLocalisationItem);
					}
				}
				else if(ObjectEditorApplication.Editor.SelectedObjectBag != null)
				{
					if(objCommands.CanDoCommand(ObjectCommands.Command.kDeleteListItem))
					{
						objCommands.DoCommand(ObjectCommands.Command.kDeleteListItem);
					}
				}
				else if(ObjectEditorApplication.Editor.SelectedObjectList != null)
				{
					if(objCommands.CanDoCommand(ObjectCommands.Command.kDeleteListItem))
					{
						objCommands.DoCommand(ObjectCommands.Command.kDeleteListItem);
					}
				}
			}
		}

		/// <summary>
		/// Binds the tree to an IObjectDef type
		/// </summary>
		/// <param name="o"></param>
		public void BindToObject(IObjectDef o)
		{
			m_object = o;
			
			// Switching to a different object hides the resource override panel and clears the
			// command queue, so commands queued for the old object don't remain; rebinding the
			// same object after ClearBinding keeps them.
			if(m_previousObject != o)
			{
				ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = null;
				ObjectEditorControlHost.HideControl<ResourceOverrideControl>();
				ObjectEditorControlHost.ShowControl<PropertyContainer>();

				if(ObjectEditorApplication.Editor.Context != null)
				{
					ObjectEditorApplication.Editor.Context.CommandQueue.Clear();
				}
			}

			// GetSelectedObject compares the first path segment with these same phrases, so the
			// root labels and that lookup must stay in step.
			m_componentNode = this.Nodes.Add(ApplicationLocalisation.Instance.GetPhrase("Components"));
			m_resourceNode = this.Nodes.Add(ApplicationLocalisation.Instance.GetPhrase("Resources"));
			m_localisationNode = this.Nodes.Add(ApplicationLocalisation.Instance.GetPhrase("Localisation"));
			// The metadata root gets no children; selecting it shows the whole metadata set.
			m_metadataNode = this.Nodes.Add(ApplicationLocalisation.Instance.GetPhrase("Metadata"));

			this.BeginUpdate();

			// Populate the components
			foreach(KeyValuePair<string, ObjectComponent> component in m_object.Components)
			{
				// Component nodes are labelled with the component key, which GetSelectedObject
				// passes back to GetComponent.
				TreeNode node = m_componentNode.Nodes.Add(component.Key);

				// Add the lists
				foreach(KeyValuePair<string, object> pair in component.Value.GetData(typeof(ObjectList)))
				{
					// Only list and bag values get child nodes; other component data is reached
					// through the grid.
					BindObjectList(node, pair.Key, pair.Key, (ObjectList) pair.Value);
				}

				// Add the bags
				foreach(KeyValuePair<string, object> pair in component.Value.GetData(typeof(ObjectBag)))
				{
					BindObjectBag(node, pair.Key, pair.Key, (ObjectBag) pair.Value);
				}
			}

			// Resources
			foreach(ObjectResource resource in m_object.Resources)
			{
				// Resource and localisation nodes are labelled by name and reference, the keys
				// that GetResource and GetLocalisedItem take back.
				m_resourceNode.Nodes.Add(resource.Name);
			}
			
			// Localisation
			foreach(ObjectLocalisedItem item in m_object.LocalisedItems)
			{
				m_localisationNode.Nodes.Add(item.Reference);
			}	
	
			this.EndUpdate();

			UpdateSourceControl();
		}

		private void UpdateSourceControl()
		{
			// Index i pairs each file URI with its root node, for example the resource file with
			// the Resources node at 1; the status array is read in the same order.
			Uri[] uris = new Uri[]{ m_object.ObjectFileUri, m_object.ResourceFileUri, m_object.LocalisationFileUri, m_object.MetadataFileUri };
			TreeNode[] nodes = new TreeNode[] { m_componentNode, m_resourceNode, m_localisationNode, m_metadataNode };

			if(ObjectManager.Instance.SourceControlService == null)
			{
				for(int i = 0; i < 4; i++)
				{
					nodes[i].ImageKey = StandardIcon.Document;
					nodes[i].SelectedImageKey = StandardIcon.Document;
				}
			}
			else
			{
				SourceControlStatus[] states = ObjectManager.Instance.SourceControlService.GetStatus(uris);
				for(int i = 0; i < 4; i++)
				{
					UpdateSourceControlIndicator(uris[i], nodes[i], states[i]);
				}
			}
		}

		private void UpdateSourceControlIndicator(Uri uri, TreeNode node, SourceControlStatus status)
		{
		
			switch(status)
			{
				case SourceControlStatus.CheckedIn:
					// A checked-in file shows a lock when it is in sync and a warning otherwise.
					if(ObjectManager.Instance.SourceControlService.IsSynched(uri))
					{
						node.ImageKey = Pridaren.Dom.Resources.DocumentLockImage;
						node.SelectedImageKey = Pridaren.Dom.Resources.DocumentLockImage;
					}
					else
					{
						node.ImageKey = Pridaren.Dom.Resources.DocumentWarningImage;
						node.SelectedImageKey = Pridaren.Dom.Resources.DocumentWarningImage;
					}
					break;

				case SourceControlStatus.CheckedOut:
					node.ImageKey = Pridaren.Dom.Resources.DocumentCheckOutImage;
					node.SelectedImageKey = Pridaren.Dom.Resources.DocumentCheckOutImage;
					break;

				case SourceControlStatus.NotControlled:
					// Only the unselected image changes for uncontrolled files; statuses not
					// listed leave both icons as they are.
					node.ImageKey = StandardIcon.Document;
					break;

				case SourceControlStatus.DoesNotExist:
					node.ImageKey = Pridaren.Dom.Resources.DocumentAddImage;
					node.SelectedImageKey = Pridaren.Dom.Resources.DocumentAddImage;
					break;
			}
		}

		private void BindObjectList(TreeNode parent, string key, string name, ObjectList list)
		{
			TreeNode node = parent.Nodes.Add(key, name);
	
			// index counts every element, container or not, so the "(n)" suffix is the element's
			// position in the list. For example, a bag named "item" at position 2 gets the label
			// "item (2)", which GetSelectedObject parses back to index 2.
			int index = 0;
			foreach(object obj in list)
			{
				if(obj.GetType() == typeof(ObjectList))
				{
					string key1 = ((ObjectList)obj).Name + " (" + index.ToString() + ")";
					BindObjectList(node, key1, key1, (ObjectList) obj);
				}
				if(obj.GetType() == typeof(ObjectBag))
				{
					string key1 = ((ObjectBag)obj).Name + " (" + index.ToString() + ")";
					BindObjectBag(node, key1, key1, (ObjectBag) obj);
				}
				index++;				
			}
		}

		private void BindObjectBag(TreeNode parent, string key, string name, ObjectBag bag)
		{
			TreeNode node = parent.Nodes.Add(key, name);
			// Bag entries are labelled by key alone, which GetSelectedObject uses to index the
			// bag.
			foreach(KeyValuePair<string, object> pair in bag)
			{
				if(pair.Value.GetType() == typeof(ObjectList))
				{
					BindObjectList(node, pair.Key, pair.Key, (ObjectList) pair.Value);
				}
				if(pair.Value.GetType() == typeof(ObjectBag))
				{
					BindObjectBag(node, pair.Key, pair.Key, (ObjectBag) pair.Value);
				}
			}
		}

		public void BindSettings(LocalisationSettings settings)
		{
			m_localisationSettings = settings;
		}

		public void BindToPropertyGrid(ObjectPropertyGrid grid)
		{
			m_propertyGrid = grid;
		}

		public void ClearBinding()
		{
			m_previousObject = m_object;
			// Mono selects the next node while clearing (AfterSelect), so the object stays bound
			// until the nodes are gone.
			this.BeginUpdate();
			this.Nodes.Clear();
			this.EndUpdate();
			// With the object and grid unbound, the tree must be rebound before selections are
			// handled again, which is why Rebind and RefreshNodes save both first.
			m_object = null;
			m_propertyGrid = null;
		}

		public void Rebind()
		{
			IObjectDef o = m_object;
			ObjectPropertyGrid grid = m_propertyGrid;
			ClearBinding();
			BindToObject(o);
			BindToPropertyGrid(grid);
		}

		public void RefreshNodes()
		{
			// Expanded nodes are recorded as index paths such as "/0/2", meaning child 2 of root
			// 0, because the rebuild creates new node objects.
			List<string> expandedNodes = new List<string>();
			foreach(TreeNode node in Nodes)
			{
				BuildExpandedList(expandedNodes, node);
			}

			IObjectDef o = m_object;
			ObjectPropertyGrid grid = m_propertyGrid;

			ClearBinding();
			BindToObject(o);
			BindToPropertyGrid(grid);

			// Restore the expanded state
			foreach(string path in expandedNodes)
			{
				// Each path is walked from the roots, and an index beyond the current child count
				// leaves the walk at the deepest node reached, which is then expanded. The restore
				// relies on the rebuild producing nodes in the same order.
				string[] indecies = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			
				TreeNode nextNode = null;
				foreach(string index in indecies)
				{
					if(nextNode != null)
					{
						int i = int.Parse(index);
						if(i < nextNode.Nodes.Count)
						{
							nextNode = nextNode.Nodes[i];
						}
					}
					else
					{
						int i = int.Parse(index);
						if(i < Nodes.Count)
						{
							nextNode = Nodes[int.Parse(index)];
						}
					}
				}
				nextNode.Expand();
			}
		}

		/// <summary>
		/// Called normally after selecting a new node
		/// </summary>
		/// <param name="e">The TreeView event args for the newly selected node</param>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			object selected = GetSelectedObject(e.Node);
			// A node whose root matches no localised label stops here with a message, and the base
			// AfterSelect event is not raised.
			if(selected == null)
			{
				MessageBox.Show("Error selecting node");
				return;
			}

			// By default the grid is shown and the localisation panel hidden; the branches below
			// hide the grid again when it has nothing to display.
			m_propertyGrid.Show();
			m_localisationSettings.Hide();
			if(selected is ObjectResource)
			{
				ObjectResource resource = (ObjectResource) selected;
				m_propertyGrid.SelectItem(resource);

				// Resources with overrides open the override control alongside the grid; others
				// hide it and show the property container.
				if(resource.HasOverrides)
				{
					ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = resource as ObjectLocalResource;
					ObjectEditorControlHost.ShowControl<ResourceOverrideControl>();
				}
				else
				{
					ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = null;
					ObjectEditorControlHost.HideControl<ResourceOverrideControl>();
					ObjectEditorControlHost.ShowControl<PropertyContainer>();
				}
			}
			else
			{
				ObjectEditorControlHost.GetControl<ResourceOverrideControl>().Resource = null;
				ObjectEditorControlHost.HideControl<ResourceOverrideControl>();
				ObjectEditorControlHost.ShowControl<PropertyContainer>();

				if(selected is ObjectComponent)
				{
					m_propertyGrid.SelectItem((ObjectComponent) selected);
				}
                else if (selected is ObjectList) 
                {
                    m_propertyGrid.SelectItem((ObjectList) selected);
                }
				else if(selected is ObjectBag)
				{
					m_propertyGrid.SelectItem((ObjectBag) selected);
				}
				else if(selected is ObjectLocalisedItem)
				{
					m_propertyGrid.SelectItem((ObjectLocalisedItem) selected);
				}
				else if(selected is ObjectMetadata)
				{
					// The resolved value and m_object.Metadata are the same object, since
					// GetSelectedObject returns the latter for the metadata root.
					m_propertyGrid.SelectItem(m_object.Metadata);
				}				
				else
				{
					// Root collections and other unhandled values end here with an empty, hidden
					// grid, while a List<ObjectLocalisedItem> opens the localisation settings for
					// the whole object instead.
					m_propertyGrid.Hide();
					m_propertyGrid.ClearSelection();

					if(selected is List<ObjectLocalisedItem>)
					{
						m_localisationSettings.SetObject(m_object);
						m_localisationSettings.Show();
					}
				}
			}

			base.OnAfterSelect (e);
		}

		private object GetSelectedObject(TreeNode node)
		{
			// For example, "Components\Physics\shapes\box (0)" gives component "Physics" and data
			// entry "shapes", and the recursive lookup from depth 3 then resolves "box (0)".
			string[] path = node.FullPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

			// Determine what we should be returning 
			if(path[0] == ApplicationLocalisation.Instance.GetPhrase("Components"))
			{
				if(path.Length > 1)
				{
					ObjectComponent component = m_object.GetComponent(path[1]);
					if(path.Length > 2)
					{
						object value = component.GetData(path[2]);
						
						if(path.Length > 3)
						{
							return GetSelectedObject(value, path, 3);
						}

						return value;
					}
					else
					{
						return component;
					}
				}
				else
				{
					return m_object.Components;
				}
			}
			else if(path[0] == ApplicationLocalisation.Instance.GetPhrase("Resources"))
			{
				if(path.Length > 1)
				{
					return m_object.GetResource(path[1]);
				}
				else
				{
					return m_object.Resources;
				}
			}
			else if(path[0] == ApplicationLocalisation.Instance.GetPhrase("Localisation"))
			{
				if(path.Length > 1)
				{
					return m_object.GetLocalisedItem(path[1]);
				}
				else
				{
					return m_object.LocalisedItems;
				}
			}
			else if(path[0] == ApplicationLocalisation.Instance.GetPhrase("Metadata"))
			{
				return m_object.Metadata;
			}

			return null;
		}

		private object GetSelectedObject(object o, string[] path, int depth)
		{
			// Only lists and bags are expected below a component's data
			if(o.GetType() == typeof(ObjectList))
			{
				// The trailing "(n)" written by BindObjectList selects the element; a segment
				// without it resolves to null and the walk stops.
				Regex rx = new Regex(@"\((?<count>\d+)\)$");
				Match match = rx.Match(path[depth]);

				object toReturn = null;
                if (match.Success) 
                {
                    int value = int.Parse(match.Groups["count"].Value);
                    toReturn = ((ObjectList)o)[value];
                }
                
				depth++;
				if(toReturn != null && path.Length > depth)
				{
					return GetSelectedObject(toReturn, path, depth);
				}
				
				return toReturn;
			}

			if(o.GetType() == typeof(ObjectBag))
			{
				// Bags are indexed with the segment text as the key, and recursion continues while
				// segments remain.
				object toReturn = ((ObjectBag)o)[path[depth]];
				depth++;
				if(path.Length > depth)
				{
					return GetSelectedObject(toReturn, path, depth);
				}
				
				return toReturn;
			}

			// Anything other than a list or bag below component data throws with a localised
			// message.
			throw new Exception(ApplicationLocalisation.Instance.GetPhrase("UnknownObjectSelected"));
		}

		private string GetComponentName(TreeNode node)
		{
			// path[1] is the component segment, so this needs a node at least one level below a
			// root.
			string[] path = node.FullPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			return path[1];
		}

		private string BuildIndexPath(TreeNode node)
		{
			string toReturn = "";
			
			// add the node's indecies to a list
			ArrayList list = new ArrayList();
			
			// Indices are gathered from the node up to its root and then written in reverse, so a
			// node at index 1 under root 0 gives "/0/1".
			while(node != null)
			{
				list.Add(node.Index);
				node = node.Parent;
			}

			// then add them to toReturn
			for(int i = (list.Count - 1); i >= 0; i--)
			{
				toReturn += "/" + list[i];
			}

			return toReturn;
		}

		private void BuildExpandedList(List<string> expandedNodes, TreeNode node)
		{
			// Children are searched even when their parent is collapsed, so expanded state deeper
			// down is kept too.
			if(node.IsExpanded)
			{
				expandedNodes.Add(BuildIndexPath(node));
			}
			
			foreach(TreeNode childNode in node.Nodes)
			{
				BuildExpandedList(expandedNodes, childNode);
			}
		}

		private void sourceControl_StatusChanged(object sender, SourceControlEventArgs e)
		{
			if(m_object != null)
			{
				Uri[] uris = new Uri[]{ m_object.ObjectFileUri, m_object.ResourceFileUri, m_object.LocalisationFileUri, m_object.MetadataFileUri };
				TreeNode[] nodes = new TreeNode[] { m_componentNode, m_resourceNode, m_localisationNode, m_metadataNode };

				for(int i = 0; i < 4; i++)
				{
					// Only the root node whose file URI equals the event's URI is updated; Uri
					// equality compares the URIs by value.
					if(uris[i] == e.Uri)
					{
						UpdateSourceControlIndicator(uris[i], nodes[i], e.Status);
					}
				}
			}
		}
	}
}
