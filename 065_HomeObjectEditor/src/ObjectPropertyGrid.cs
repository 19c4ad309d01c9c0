/*
 * Shows the editor's current selection (a component, resource, list, bag, localised item or
 * metadata set) in a WinForms property grid and turns grid edits into commands. Each SelectItem
 * overload first calls ClearSelection, so at most one selection field is non-null, and then either
 * wraps the object in a grid adapter or shows it directly. When the user edits a row,
 * ObjectPropertyGrid_PropertyValueChanged builds an EditProperty command from the selection, the
 * row label and the old and new values, runs it, and queues it if it succeeds. ChangePropertyValue
 * applies a value to a given selection through the matching DoChangePropertyValue overload, then
 * refreshes the editor and reselects the item so the grid rebuilds its view.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Home.ObjectEditor.PropertyEditing;
using Home.ObjectEditor.Commands;
using Home.Object;

namespace Home.ObjectEditor
{
	public class ObjectPropertyGrid : PropertyGrid
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Selection slots: ClearSelection nulls all of them and each SelectItem sets only its own,
		/// so at most one holds a value at a time.
		/// </summary>
		private ObjectComponent m_selectedComponent;
		private ObjectResource m_selectedResource;
		private ObjectList m_selectedList;
		private ObjectBag m_selectedBag;
		private ObjectLocalisedItem m_selectedLocalisedItem;
		private ObjectMetadata m_selectedMetadata;

		/// <summary>
		/// Copy state kept for callers through the Copied* properties; nothing in this class reads
		/// it.
		/// </summary>
		private IParentable m_copiedObject;
		private GridItem m_copiedGridItem;
		private object m_copiedGridItemValue;

		private ToolTip toolTip1;
		private bool m_highlighted;
		/// <summary>
		/// Holds the value the selected row had when it was selected or last changed, and serves as
		/// the old value when the grid reports the new value in its place.
		/// </summary>
		private object m_selectedItemValue;

		protected override void OnSelectedGridItemChanged(SelectedGridItemChangedEventArgs e)
		{
			base.OnSelectedGridItemChanged(e);
			m_selectedItemValue = e.NewSelection == null ? null : e.NewSelection.Value;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ObjectPropertyGrid() : base()
		{
			PropertyValueChanged += new PropertyValueChangedEventHandler(ObjectPropertyGrid_PropertyValueChanged);
			ToolbarVisible = true;
			HelpVisible = true;

			// The title is localised only when the localisation singleton exists; otherwise the
			// control keeps its default text.
			if(ApplicationLocalisation.Instance != null)
			{
				Text = ApplicationLocalisation.Instance.GetPhrase("PropertyGridTitle");
			}
		}
        /// <summary>
        /// Always throws, so a caller never continues past it. An empty value is shown as a pair of
        /// quotes so the message doesn't end blank, while "abc" gives "Invalid value for field:
        /// abc".
        /// </summary>
        private void ChangePropertyValueError(string newPropertyValue)
        {
            if (newPropertyValue.Equals(""))
            {
                throw new InvalidOperationException(string.Format("Invalid value for field: \"\""));
            }
            throw new InvalidOperationException(string.Format("Invalid value for field: {0}", newPropertyValue));
        }
		/// <summary>
		/// There is no type check here; the value goes straight to the component under its label.
		/// </summary>
		private void DoChangePropertyValue(ObjectComponent component, string propertyLabel, object newProperty)
		{
			component.SetValue(propertyLabel, newProperty);
		}

		private void DoChangePropertyValue(ObjectResource resource, string propertyLabel, object newProperty)
		{			
            // Labels match case-insensitively, so "Name" and "name" both reach the name branch;
            // labels outside the four handled ones are ignored.
            String lowerCaseLabel = propertyLabel.ToLower();
			if(lowerCaseLabel.Equals("deferredloading"))
			{
				// DeferredLoading accepts only a boxed bool; anything else throws through
				// ChangePropertyValueError.
				if(newProperty is bool)
				{
					resource.DeferredLoading = (bool) newProperty;
				}
				else
				{
					ChangePropertyValueError(newProperty.ToString());
				}
			}
			else if(lowerCaseLabel.Equals("file"))
			{
				// File exists only on local resources, so this branch needs the resource to be an
				// ObjectLocalResource for the cast to succeed.
				if(newProperty is string)
				{
					((ObjectLocalResource) resource).File = (string) newProperty;
				}
				else
				{
					ChangePropertyValueError(newProperty.ToString());
				}
			}
			else if(lowerCaseLabel.Equals("name"))
			{
				if(newProperty is string)
				{
					resource.Name = (string) newProperty;
				}
				else
				{
					ChangePropertyValueError(newProperty.ToString());
				}
			}
			else if(lowerCaseLabel.Equals("type"))
			{
				if(newProperty is string)
				{
					resource.Type = (string) newProperty;
				}
				else
				{
					ChangePropertyValueError(newProperty.ToString());
				}
			}
		}

		private void DoChangePropertyValue(ObjectLocalisedItem localised, string propertyLabel, object newProperty)
		{
			if(newProperty is string)
			{
                // The "ref" label changes the item's reference; every other label is taken as a
                // phrase key and its text is replaced.
                String lowerCaseLabel = propertyLabel.ToLower();
				if(lowerCaseLabel == "ref")
				{
                    // get the item from the localisedItemsNode
					String newValue = (string) newProperty;
                    // An empty reference is refused with an error instead of being applied.
                    if (newValue != "")
                    {
                        localised.SetReference(localised.Reference, (string)newProperty);
                    }
                    else 
                    {
                        ChangePropertyValueError("");
                    }
				}
				else
				{
					localised.SetLocalisedPhrase(propertyLabel, (string) newProperty);
				}
			}
			else 
			{
				ChangePropertyValueError(newProperty.ToString());
			}
		}

		private void DoChangePropertyValue(ObjectMetadata metadata, string propertyLabel, object newProperty)
		{
			if(newProperty is string)
			{
				// Extract the name, attribute name and attribute value from the property label
				if(propertyLabel.Contains(" : "))
				{
					// SelectItem(ObjectMetadata) builds labels for attributed items such as
					// "author : lang : en", which splits into name "author", attribute name "lang"
					// and attribute value "en". The new value goes between the name and the
					// attribute name in the SetData call.
					string[] split = propertyLabel.Split(new string[] { " : " }, StringSplitOptions.RemoveEmptyEntries);
					metadata.SetData(split[0], newProperty.ToString(), split[1], split[2]);
				}
				else
				{
					metadata.SetData(propertyLabel, newProperty.ToString());
				}
			}
			else
			{
				ChangePropertyValueError(newProperty.ToString());
			}
		}

		private void DoChangePropertyValue(ObjectBag bag, string propertyLabel, object newProperty)
		{
			// Bag entries are replaced by key with no type check.
			bag[propertyLabel] = newProperty;
		}

		/// <summary>
		/// Each handled type applies the value, refreshes the editor and reselects the same object
		/// so the grid shows the updated data.
		/// </summary>
		internal void ChangePropertyValue(IParentable selected, string propertyLabel, object newProperty)
		{
			if(selected is ObjectComponent)
			{
				ObjectComponent component = (ObjectComponent) selected;
				DoChangePropertyValue(component, propertyLabel, newProperty);
				ObjectEditorApplication.Editor.Refresh();
				SelectItem(component);
			}
			else if(selected is ObjectResource)
			{
				ObjectResource resource = (ObjectResource) selected;
				DoChangePropertyValue(resource, propertyLabel, newProperty);
				ObjectEditorApplication.Editor.Refresh();
				SelectItem(resource);
			}
			else if(selected is ObjectLocalisedItem)
			{
				ObjectLocalisedItem item = (ObjectLocalisedItem) selected;
				DoChangePropertyValue(item, propertyLabel, newProperty);
				ObjectEditorApplication.Editor.Refresh();
				SelectItem(item);
			}
			else if(selected is ObjectMetadata)
			{
				ObjectMetadata metadata = (ObjectMetadata) selected;
				DoChangePropertyValue(metadata, propertyLabel, newProperty);
				ObjectEditorApplication.Editor.Refresh();
				SelectItem(metadata);
			}
			else if(selected is ObjectBag)
			{
				ObjectBag bag = (ObjectBag) selected;
				DoChangePropertyValue(bag, propertyLabel, newProperty);
				ObjectEditorApplication.Editor.Refresh();
				SelectItem(bag);
			}
		}

		private void ObjectPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			IParentable selected = null;

			// Because SelectItem leaves at most one slot set, at most one branch matches; with
			// nothing selected the command receives null.
			if(m_selectedComponent != null)
			{
				selected = m_selectedComponent;
			}
			else if(m_selectedResource != null)
			{
				selected = m_selectedResource;
			}
			else if(m_selectedLocalisedItem != null)
			{
				selected = m_selectedLocalisedItem;
			}
            else if (m_selectedList != null)
            {
                selected = m_selectedList;
            }
			else if(m_selectedBag != null)
			{
				selected = m_selectedBag;
			}
			else if(m_selectedMetadata != null)
			{
				selected = m_selectedMetadata;
			}

			// Mono's grid reports the new value as the old one; the row's value when it was selected
			// (or last changed) stands in for it.
			object oldValue = Equals(e.OldValue, e.ChangedItem.Value) ? m_selectedItemValue : e.OldValue;
			// For example, a row selected with 5 is changed to 7. If the grid reports 7 as the old
			// value too, 5 is used instead, and the remembered value becomes 7 for the next edit.
			m_selectedItemValue = e.ChangedItem.Value;
			EditProperty command = new EditProperty(selected, e.ChangedItem.Label, oldValue, e.ChangedItem.Value);

			command.Do();

			// A command that did not succeed is dropped rather than queued, so the command queue
			// holds only successful edits.
			if(command.Success == true)
			{
				ObjectEditorApplication.Editor.Context.CommandQueue.Add(command);
			}
		}

		public ObjectComponent SelectedComponent
		{
			get
			{
				return m_selectedComponent;
			}
		}

		public ObjectResource SelectedResource
		{
			get
			{
				return m_selectedResource;
			}
		}

        public ObjectList SelectedList
        {
            get
            {
                return m_selectedList;
            }
        }

		public ObjectBag SelectedBag
		{
			get
			{
				return m_selectedBag;
			}
		}

		public ObjectLocalisedItem SelectedLocalisedItem
		{
			get
			{
				return m_selectedLocalisedItem;
			}
		}

		public ObjectMetadata SelectedMetadata
		{
			get
			{
				return m_selectedMetadata;
			}
		}

		public IParentable CopiedObject
		{
			get
			{
				return m_copiedObject;
			}
			set
			{
				m_copiedObject = value;
			}
		}

		public GridItem CopiedGridItem
		{
			get
			{
				return m_copiedGridItem;
			}
			set
			{
				m_copiedGridItem = value;
			}
		}

		public object CopiedGridItemValue
		{
			get
			{
				return m_copiedGridItemValue;
			}
			set
			{
				m_copiedGridItemValue = value;
			}
		}

		public bool Highlighted
		{
			get
			{
				return m_highlighted;
			}
		}

		public void SelectItem(ObjectComponent c)
		{
			ClearSelection();
			// The component's data is wrapped, together with its annotations and type, in a
			// dictionary adapter rather than shown directly.
			SelectedObject = new ObjectDictionaryPropertyGridAdaptor(c.GetData(), c.Annotations, c.Type);
			m_selectedComponent = c;
			toolTip1 = new ToolTip();
			toolTip1.SetToolTip(this,"sdfsdfsdfsd");
		}

		public void SelectItem(ObjectResource r)
		{
			ClearSelection();
			// Resources are shown as the object itself, so the grid reads their public properties.
			SelectedObject = r;	
			m_selectedResource = r;
		}

		public void SelectItem(ObjectList l)
		{
			ClearSelection();
			SelectedObject = new ListPropertyGridAdapter("name", l);
			m_selectedList = l;
		}

		public void SelectItem(ObjectBag b)
		{
			ClearSelection();
			IParentable currentParent = b.Parent;
			while(currentParent.GetType() != typeof(ObjectComponent))
			{
				currentParent = currentParent.Parent;
			}
			// The bag itself is the adapter's dictionary, titled by its own name.
			SelectedObject = new ObjectDictionaryPropertyGridAdaptor(b, b.Annotations, b.Name);
			m_selectedBag = b;	
		}

		public void SelectItem(ObjectLocalisedItem i)
		{
			ClearSelection();

			// Each entry of the item's Phrases dictionary becomes a grid row.
			SelectedObject = new DictionaryPropertyGridAdapter(i.Phrases, true);
			
		
			m_selectedLocalisedItem = i;
		}

		public void SelectItem(ObjectMetadata metadata)
		{
			ClearSelection();

			// Calculate the data we need from the metadata object
			Dictionary<string, string> data = new Dictionary<string, string>();
			// Attributed items are keyed as "name : attribute name : attribute value" so the edit
			// handler can split them apart again; Dictionary.Add throws if two items produce the
			// same key.
			foreach(ObjectMetadataItem item in metadata.All)
			{
				if(item is AttributedObjectMetadataItem)
				{
					AttributedObjectMetadataItem attributed = item as AttributedObjectMetadataItem;
					data.Add(attributed.Name + " : " + attributed.AttributeName + " : " + attributed.AttributeValue, attributed.Value);
				}
				else
				{
					data.Add(item.Name, item.Value);
				}
			}

            // Annotations come from the schema registry's catalogue entry type, looked up by
            // qualified name on each selection.
            ObjectAnnotations annotations = new ObjectAnnotations(Pridaren.Dom.DomSchemaRegistry.GetComplexType(new System.Xml.XmlQualifiedName("catalogueEntryType", "http://home.scedev.net/schema/objectcatalogue")));

			// Create the adapter
			SelectedObject = new ObjectDictionaryPropertyGridAdaptor(data, annotations, "metadata");
			
			m_selectedMetadata = metadata;
		}

		public void ClearSelection()
		{
			// Clearing SelectedObject empties the grid before the slots are reset.
			SelectedObject = null;
			m_selectedComponent = null;
			m_selectedResource = null;
            m_selectedList = null;
			m_selectedBag = null;
			m_selectedLocalisedItem = null;
			m_selectedMetadata = null;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			this.ResumeLayout(false);
		}
	}
}
