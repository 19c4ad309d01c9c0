using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Home.Object.Dom;
using Home.Object.Dom.Types;
using Home.ObjectDB;
using Pridaren.Dom;
using Pridaren.Dom.Internal;
using Pridaren.Editors.Services;
using Pridaren.Dom.Editors;

namespace Home.Object
{
	/// <summary>
	/// This class represents an object definition. It contains the main object definition
	/// and a resource definition.
	/// </summary>
	internal partial class ObjectDef : IObjectDef, IParentable
	{
		/// <summary>
		/// Constructor for when the object is being read from the filesystem.
		/// </summary>
		/// <param name="u">The object's uuid.</param>
		public ObjectDef(Uuid u)
		{
			// Set the uuid and the uri
			m_uuid = u;
			m_uri = ObjectManager.Instance.CreateObjectUri(u);

			// Create the uris for the individual files to make things more readable
			Uri o = new Uri(m_uri, ObjectManager.ObjectFilename);
			Uri r = new Uri(m_uri, ObjectManager.ResourcesFilename);
			Uri l = new Uri(m_uri, ObjectManager.LocalisationFilename);
			Uri m = new Uri(m_uri, ObjectManager.MetadataFilename);
			
			// Create the object repository
			m_repository = new DomRepository();

			// Attempt to load the collections from the data
			try
			{
				m_objectCollection = ReadCollection(m_repository, o);
			}
			catch (System.SystemException x)
			{
				// Exact type comparison means only these two exception types create an empty file;
				// any other SystemException, subclasses included, is rethrown.
				if ((x.GetType() == typeof(FileNotFoundException)) ||
				    (x.GetType() == typeof(DirectoryNotFoundException)))
				{
					// The object file doesn't exist, so generate one
					XmlQualifiedName st = new XmlQualifiedName("objectdef", 
					                                           "http://home.scedev.net/schema/object");
					m_objectCollection = new DomCollection(o, st);
					m_repository.Add(m_objectCollection);
					m_objectFileDirty = true;
				}
				else
				{
					// This is an unknown exception
					throw;
				}
			}

			try
			{
				m_resourceCollection = ReadCollection(m_repository, r);
			}
			catch (System.SystemException x)
			{
				if ((x.GetType() == typeof(FileNotFoundException)) ||
				    (x.GetType() == typeof(DirectoryNotFoundException)))
				{
					// The object file doesn't exist, so generate one
					XmlQualifiedName st = new XmlQualifiedName("resources", 
					                                           "http://home.scedev.net/schema/object");
					m_resourceCollection = new DomCollection(r, st);
					// A new resources file always gets both the "local" and "external" containers,
					// since AddLocalResource, AddExternalResource and RemoveResource look them up
					// by name.
					DomObject local = m_resourceCollection.RootDomObject.CreateChild("local");
					m_resourceCollection.RootDomObject.AddChild("local", local);
					DomObject external = m_resourceCollection.RootDomObject.CreateChild("external");
					m_resourceCollection.RootDomObject.AddChild("external", external);
					m_repository.Add(m_resourceCollection);
					m_resourceFileDirty = true;
				}
				else
				{
					// This is an unknown exception
					throw;
				}
			}

			try
			{
				m_localisationCollection = ReadCollection(m_repository, l);
			}
			catch (System.SystemException x)
			{
				if ((x.GetType() == typeof(FileNotFoundException)) ||
				    (x.GetType() == typeof(DirectoryNotFoundException)))
				{
					// The object file doesn't exist, so generate one
					XmlQualifiedName st = new XmlQualifiedName("LOCALISATION", 
					                                           "http://home.scedev.net/schema/object");
					m_localisationCollection = new DomCollection(l, st);
					m_repository.Add(m_localisationCollection);
					m_localisationFileDirty = true;
				}
				else
				{
					// This is an unknown exception
					throw;
				}
			}
			
			// The metadata file is not read here; ObjectMetadata loads it, so only its absence is
			// checked to force a write.
			if (!File.Exists(m.LocalPath))
			{
				m_metadataFileDirty = true;
			}

			// Load the components into the data structures
			m_components = LoadComponents();
			
			// Load the resources into the data structures
			m_localResources = LoadLocalResources();
			m_externalResources = LoadExternalResources();
			
			// Load the localised items into the data structures
			m_localisedItems = LoadLocalisedItems();
			
			// Load the metadata into the data structures as well...
			m_metadata = new ObjectMetadata(m, m_repository, this);
			m_metadata.Bind(this);
			
			// Load the odc file, but if we can't, create a new one
			m_odc = ObjectManager.LoadOdc(this.Uuid);
			if (m_odc == null)
			{
				m_odc = new Odc();
			}

			// The resource file's dirty flag is left out here, so a missing resources file alone
			// does not mark the odc dirty.
			if (m_objectFileDirty ||
			    m_localisationFileDirty ||
			    m_metadataFileDirty)
			{
				m_odc.Dirty = true;
			}
		}
		
		/// <summary>
		/// Constructor for when the object is being created in memory.
		/// </summary>
		/// <param name="u">The object's uuid.</param>
		/// <param name="o">The object from which to pick up default components.</param>
		internal ObjectDef(Uuid u, ObjectDef o)
		{
			// Set the uuid and the uri
			m_uuid = u;
			m_uri = ObjectManager.Instance.CreateObjectUri(u);

			// Create the repository
			m_repository = new DomRepository();

			// Create the uris for the individual files to make things more readable
			Uri ou = new Uri(m_uri, ObjectManager.ObjectFilename);
			Uri ou2 = new Uri(m_uri, ObjectManager.ResourcesFilename);
			Uri ou3 = new Uri(m_uri, ObjectManager.LocalisationFilename);
			Uri ou4 = new Uri(m_uri, ObjectManager.MetadataFilename);

			// Duplicate the collections
			m_objectCollection = o.ObjectCollection;
			m_objectCollection.Uri = ou;
			m_resourceCollection = o.ResourceCollection;
			m_resourceCollection.Uri = ou2;
			m_localisationCollection = o.LocalisationCollection;
			m_localisationCollection.Uri = ou3;
			
			// Load the components into the data structures
			m_components = LoadComponents();
			
			// Load the resources into the data structures
			m_localResources = LoadLocalResources();
			m_externalResources = LoadExternalResources();
			
			// Load the localised items into the data structures
			m_localisedItems = LoadLocalisedItems();
			
			// Load the metadata into the data structures
			m_metadata = new ObjectMetadata(o.MetadataCollection.Uri, m_repository, this);
			// The metadata is loaded from the source object's metadata file and then re-pointed,
			// so the new object starts with the same metadata.
			m_metadata.Collection.Uri = ou4;
				
			// Try to load the odc data, and if we can't, create a new one
			m_odc = ObjectManager.GetOdc(this.Uuid);
			if (m_odc == null)
			{
				m_odc = new Odc(o.Odc);
				m_odc.Uuid = u.ToString();
			}
			
			// Mark all files as dirty, so when we write it won't create errors
			m_objectFileDirty = m_resourceFileDirty = 
				m_localisationFileDirty = m_metadataFileDirty = m_odc.Dirty = true;
		}

		/// <summary>
		/// Create a component from a registered definition. Component is not added to the object and
		/// has no data.
		/// </summary>
		/// <param name="type">The type of the component required.</param>
		/// <returns>A new component if registered otherwise null.</returns>
		public ObjectComponent CreateComponent(string type)
		{
			ComponentDefinition def = ObjectManager.Instance.GetComponentDefinition(type);
			// def is not checked, so an unregistered type fails here instead of returning null as
			// the summary says.
			return new ObjectComponent(this, type, new ObjectAnnotations(def.ComplexType));
		}
		
		/// <summary>
		/// Gets a copy of the components dictionary.
		/// </summary>
		public Dictionary<string, ObjectComponent> Components
		{
			get { return m_components; }
		}
		
		/// <summary>
		/// Gets a reference to a component.
		/// </summary>
		/// <param name="type">The type of the component required.</param>
		/// <returns>A reference to the component if it exists, null otherwise.</returns>
		public ObjectComponent GetComponent(string type)
		{
			try
			{
				// Return a reference, since we don't want objects to go
				// directly modifying components
				return m_components[type];
			}
			catch (KeyNotFoundException)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns true if the component is of a type that can be removed from the object.
		/// </summary>
		/// <param name="com"></param>
		/// <returns></returns>
		public bool CanRemoveComponent(ObjectComponent com)
		{
			// A component is removable only when the schema allows it to be absent, that is, when
			// MinOccurs is zero.
			DomMetaElement c = DomObjectDef.Type.GetChild(com.Type);
			return (c.MinOccurs == 0);
		}
		
		/// <summary>
		/// Adds a component to the object. The component must be of a type registered with the
		/// object factory and is checked for duplication before addition.
		/// </summary>
		/// <param name="com"></param>
		public void AddComponent(ObjectComponent com)
		{
			AddComponentWithExclusions(com, null);
		}

		/// <summary>
		/// Adds a component like AddComponent, leaving out the members named in exclusions (null:
		/// none).
		/// </summary>
		public void AddComponentWithExclusions(ObjectComponent com, string[] exclusions)
		{
			// See if the component type is already registered
			if (m_components.ContainsKey(com.Type))
			{
				throw new ObjEdMultipleComponentException(com.Type);
			}
			
			// The component is entered in the dictionary before its DOM node exists, so the
			// defaults set below go through the bound component.
			m_components.Add(com.Type, com);
			// Bind the object to the component
			com.Bind(this);

			// Create a DomObject representation of this component, with nodes for each member
			DomObject comp = m_objectCollection.RootDomObject.CreateChild(com.Type);
			m_objectCollection.RootDomObject.AddChild(com.Type, comp);

			// And create default nodes for this component
			foreach (DomMetaElement e in comp.MetaElement.Type.Children)
			{
				if (exclusions != null && Array.IndexOf(exclusions, e.Name) >= 0)
				{
					continue;
				}
				DomObject domchild = comp.CreateChild(e);
				comp.AddChild(e, domchild);
				// Every node which defines extra data (and not containers)
				// must have an attribute to specify
				// it's type
				domchild.SetAttribute("type", Utils.GetBaseTypeName(domchild.MetaElement.Type));
				// A member already held in the component's data keeps its value; only missing
				// members get a bag, a list or the schema default.
				if (!com.GetData().ContainsKey(e.Name))
				{
					if (domchild.MetaElement.Type.BaseType == ComponentDataTypeBag.Type)
					{
						AddObjectBag(domchild.MetaElement.Name, com);
					}
					else if (domchild.MetaElement.Type.BaseType == ComponentDataTypeList.Type)
					{
						AddObjectList(domchild.MetaElement.Name, com);
					}
					else if (e.DefaultValue != null)
					{
						com.SetValue(e.Name, e.DefaultValue);	
					}
				}
			}
			
			// Mark the files as dirty
			m_objectFileDirty = true;
			m_odc.Dirty = true;
			
			// Add the metadata
			foreach (string s in com.Annotations.Metadata)
			{
				// Each metadata key the component's annotations name is created with an empty
				// value.
				Metadata.SetData(s, "");
			}
		}

		/// <summary>
		/// Removes a component from the object. The component is checked to see that it is removable
		/// from the object as per the markup.
		/// </summary>
		/// <param name="com"></param>
		public void RemoveComponent(ObjectComponent com)
		{
			// If we don't contain the component, don't try to remove it!
			if (m_components.ContainsValue(com))
			{
				// Required components throw only when the component is actually held; an unknown
				// component is ignored without error.
				if (!CanRemoveComponent(com))
				{
					string message = ApplicationLocalisation.Instance.GetPhrase("AttemptToRemoveRequiredComponent");
					throw new ObjEdRemoveRequireComponentException(message);
				}
				
				m_components.Remove(com.Type);
				// Remove the actual component
				DomObject dom_component = m_objectCollection.RootDomObject.GetChild(com.Type);
				m_objectCollection.RootDomObject.RemoveChild(dom_component);
				m_objectFileDirty = true;
				m_odc.Dirty = true;
			}
		}

		/// <summary>
		/// Adds an object bag to any member that wants it. This will create a definition of the bag
		/// as well as setting the contents of the parent to the new bag.
		/// </summary>
		/// <param name="name">The name of the new bag.</param>
		/// <param name="parent">The container object to set the new bag in.</param>
		/// <returns>A reference to the new ObjectBag instance.</returns>
		public ObjectBag AddObjectBag(string name, IParentable parent)
		{
			// Using the markup, create the bag
			// Try to get the component
			DomObject dom_component = GetComponentDomObject(parent);
			DomMetaElement e = dom_component.MetaElement.Type.GetChild(name);
			// The bag is attached to its parent before its DOM node is looked up, because
			// GetComponentDomObject finds it by walking from the bag through its parents.
			ObjectBag new_bag = new ObjectBag(name, parent, new ObjectAnnotations(e.Type));
			
			if (parent.GetType() == typeof(ObjectComponent))
			{
				((ObjectComponent)parent).SetValue(name, new_bag);
			}
			else if (parent.GetType() == typeof(ObjectList))
			{
				((ObjectList)parent).Add(new_bag);
			}
			else if (parent.GetType() == typeof(ObjectBag))
			{
				((ObjectBag)parent).Add(name, new_bag);
			}
			
			// Create a DomObject representation of this bag, with nodes for each member
			DomObject bag = GetComponentDomObject(new_bag);

			// And create default nodes for this bag
			foreach (DomMetaElement domchild in bag.MetaElement.Type.Children)
			{
				DomObject child = bag.CreateChild(domchild);
				bag.AddChild(domchild, child);
				// Every node which defines extra data (and not containers)
				// must have an attribute to specify
				// it's type
				child.SetAttribute("type", Utils.GetBaseTypeName(child.MetaElement.Type));
				if (child.MetaElement.Type.BaseType == ComponentDataTypeBag.Type)
				{
					// Nested bags and lists are created recursively, so a schema in which a bag
					// contains itself would not end.
					AddObjectBag(child.MetaElement.Name, new_bag);
				}
				else if (child.MetaElement.Type.BaseType == ComponentDataTypeList.Type)
				{
					AddObjectList(child.MetaElement.Name, new_bag);
				}
				else if (domchild.DefaultValue != null)
				{
					new_bag.Add(domchild.Name, domchild.DefaultValue);	
				}
			}
			
			return new_bag;
		}

		/// <summary>
		/// Adds an object list to any member that wants it. This will create a definition of the list
		/// as well as setting the contents of the parent to the new list.
		/// </summary>
		/// <param name="name">The name of the new list.</param>
		/// <param name="parent">The container object to set the new list in.</param>
		/// <returns>A reference to the new ObjectList instance.</returns>
		public ObjectList AddObjectList(string name, IParentable parent)
		{
			DomObject dom_component = GetComponentDomObject(parent);
			DomMetaElement d = dom_component.MetaElement.Type.GetChild(name);
			// A list's element name is taken from the first child of its schema type; the list
			// type is assumed to define exactly one child.
			ObjectList new_list = new ObjectList(name, 
			                              d.Type.Children[0].Name, parent, 
			                              new ObjectAnnotations(d.Type));
			
			if (parent.GetType() == typeof(ObjectComponent))
			{
				((ObjectComponent)parent).SetValue(name, new_list);
			}
			else if (parent.GetType() == typeof(ObjectList))
			{
				((ObjectList)parent).Add(new_list);
			}
			else if (parent.GetType() == typeof(ObjectBag))
			{
				((ObjectBag)parent).Add(name, new_list);
			}

			return new_list;
		}

		/// <summary>
		/// Create a new data item to add to an object list. The type of the data item
		/// will be derived from the annotations.
		/// </summary>
		/// <param name="list">The list to parent the data item.</param>
		/// <returns>The object data created.</returns>
		public object CreateListItem(ObjectList list)
		{
			DomObject dom_list = GetComponentDomObject(list);
			DomMetaElement e = dom_list.MetaElement.Type.Children[0];
			// Bag and list items are attached to the list by AddObjectBag or AddObjectList; a
			// plain value goes in only when the schema has a default, otherwise nothing is added
			// and null is returned.
			if (e.Type.BaseType == ComponentDataTypeBag.Type)
			{
				return AddObjectBag(e.Name, list);
			}
			else if (e.Type.BaseType == ComponentDataTypeList.Type)
			{
				return AddObjectList(e.Name, list);
			}
			else if (e.DefaultValue != null)
			{
				list.Add(e.DefaultValue);
				return e.DefaultValue;
			}
			
			// We haven't found anything!
			return null;
		}
		
		/// <summary>
		/// Gets a collection of all resources.
		/// </summary>
		public List<ObjectResource> Resources
		{
			get
			{
				// A new list is built on each call, with local resources ahead of external ones,
				// so changing it leaves the object unchanged.
				List<ObjectResource> list = new List<ObjectResource>();
				list.AddRange(m_localResources);
				list.AddRange(m_externalResources);
				return list;
			}
		}

		/// <summary>
		/// Gets a list of the local resources.
		/// </summary>
		public List<ObjectResource> LocalResources
		{
			get { return m_localResources; }
		}
		
		/// <summary>
		/// Gets a list of the external resources.
		/// </summary>
		public List<ObjectResource> ExternalResources
		{
			get { return m_externalResources; }
		}
		
		/// <summary>
		/// Gets a collection of the resources of a specified type.
		/// </summary>
		/// <param name="type">The type to retrieve.</param>
		/// <returns>Collection containing any resources of the specified type.</returns>
		public List<ObjectResource> GetResources(string type)
		{
			List<ObjectResource> res = new List<ObjectResource>();
			foreach (ObjectResource ores in Resources)
			{
				if (ores.Type == type)
				{
					res.Add(ores);
				}
			}

			return res;
		}

		/// <summary>
		/// Gets the resource with the specified name.
		/// </summary>
		/// <param name="name">The name of the resource to get.</param>
		/// <returns>An ObjectResource on where the name matches the specified name (case sensitive).</returns>
		public ObjectResource GetResource(string name)
		{
			foreach (ObjectResource res in Resources)
			{
				if (res.Name == name)
				{
					return res;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Create a local resource. A unique name will be generated from the filename which
		/// should be both unique within the object and a valid id. (Creates worst case unique id).
		/// </summary>
		/// <param name="type">The type of the resource.</param>
		/// <param name="file">The file containing the resource.</param>
		/// <returns>An empty ObjectLocalResource with unique name.</returns>
		public ObjectLocalResource CreateLocalResource(string type, string file)
		{
			string fname = Path.GetFileName(file);
			string unique = fname;
			int count = 1;
			// Increment until we can't find the resource
			while (GetResource(unique) != null)
			{
				unique = fname + "_" + count;
				count++;
			}
			
			return new ObjectLocalResource(unique, type, file, false);
		}
		
		/// <summary>
		/// Create an external resource. A unique name will be generated which
		/// should be both unique within the object and a valid id. (Creates worst case unique id).
		/// </summary>
		/// <param name="type">The type of the resource.</param>
		/// <param name="externalName">The name of the resource in the external object.</param>
		/// <param name="uuid">The uuid of the external object.</param>
		/// <returns>An empty ObjectExternalResource with unique name.</returns>
		public ObjectExternalResource CreateExternalResource(string type, string externalName, Uuid uuid)
		{
			string unique = "Untitled";
			int count = 1;
			// Increment until we can't find the resource
			while (GetResource(unique) != null)
			{
				unique = "Untitled" + "_" + count;
				count++;
			}
			
			return new ObjectExternalResource(unique, type, externalName, uuid, false);
		}
		
		/// <summary>
		/// Add a local resource. Can't specify uuid yet, but will create this automatically
		/// when written since there isn't a good way to predict it. Checks for
		/// duplication before adding.
		/// </summary>
		/// <param name="res">The resource to add.</param>
		public void AddLocalResource(ObjectLocalResource res)
		{
			// Check we don't already have a resource of this name
			if (GetResource(res.Name) != null)
			{
				throw new ObjEdMultipleResourceException(res.Name);
			}
			
			m_localResources.Add(res);
			res.Bind(this);
			
			// Create a DomObject to reflect the resource
			DomObject localcollection = m_resourceCollection.RootDomObject.GetChild("local");
			
			try
			{
				DomObject newres = localcollection.CreateChild(res.Type);
				newres.SetAttribute("name", res.Name);
				newres.SetAttribute("file", res.File);
				newres.SetAttribute("deferred_loading", res.DeferredLoading ? "true" : "false");
				localcollection.AddChild(res.Type, newres);
				
				m_resourceFileDirty = true;
			}
			catch (SystemException)
			{
				// Remove the resource
				m_localResources.Remove(res);
				res.Unbind(this);
				throw new ObjEdUnknownResourceType(res.Type);
			}
		}

		/// <summary>
		/// Add an external resource. Checks for duplication before adding.
		/// </summary>
		/// <param name="res">The resource to add.</param>
		public void AddExternalResource(ObjectExternalResource res)
		{
			// Check we don't already have a resource of this name
			if (GetResource(res.Name) != null)
			{
				throw new ObjEdMultipleResourceException(res.Name);
			}
			
			m_externalResources.Add(res);
			res.Bind(this);
			
			// Create a DomObject to reflect the resource
			DomObject localcollection = m_resourceCollection.RootDomObject.GetChild("external");
			
			// Unlike the local case, a failure here leaves the resource in the list and bound.
			DomObject newres = localcollection.CreateChild(res.Type);
			newres.SetAttribute("name", res.Name);
			newres.SetAttribute("external_name", res.ExternalName);
			newres.SetAttribute("object_uuid", res.ObjectUuid);
			localcollection.AddChild(res.Type, newres);
			
			m_resourceFileDirty = true;
		}
		
		/// <summary>
		/// Remove the specified resource.
		/// </summary>
		/// <param name="res">The resource to remove.</param>
		public void RemoveResource(ObjectResource res)
		{
			// Look in list structure
			if (LocalResources.Contains(res))
			{
				m_localResources.Remove(res);
				// Remove the actual node
				DomObject local = m_resourceCollection.FindId(res.Name);
				// Get the parent
				DomObject parent = m_resourceCollection.RootDomObject.GetChild("local");
				parent.RemoveChild(local);
				m_resourceFileDirty = true;
			}
			else if (ExternalResources.Contains(res))
			{
				m_externalResources.Remove(res);
				// Remove the actual node
				DomObject local = m_resourceCollection.FindId(res.Name);
				// Get the parent
				DomObject parent = m_resourceCollection.RootDomObject.GetChild("external");
				parent.RemoveChild(local);
				m_resourceFileDirty = true;
			}
		}
		
		/// <summary>
		/// Gets a collection of all localised items.
		/// </summary>
		public List<ObjectLocalisedItem> LocalisedItems
		{
			get { return m_localisedItems; }
		}
		
		/// <summary>
		/// Get a reference to an existing localised item.
		/// </summary>
		/// <param name="reference">The reference.</param>
		/// <returns>A localised item.</returns>
		public ObjectLocalisedItem GetLocalisedItem(string reference)
		{
			foreach (ObjectLocalisedItem item in m_localisedItems)
			{
				if (item.Reference == reference)
				{
					return item;
				}
			}
			
			// We haven't found it
			return null;
		}

		/// <summary>
		/// Create a new localised item with a unique reference. If no reference is specified
		/// a unique refence will be generated.
		/// </summary>
		/// <returns>A the new localised item.</returns>
		public ObjectLocalisedItem CreateLocalisedItem(string reference)
		{
			string baseString = null;
			if (reference != null)
			{
				baseString = reference;
			}
			else
			{
				baseString = ApplicationLocalisation.Instance.GetPhrase("Untitled");
			}
			string unique = baseString;
			int count = 1;
			// Keep searching for NULL, as this means the string is unique
			while (GetLocalisedItem(unique) != null)
			{
				unique = baseString + "_" + count;
				count++;
			}
			
			return new ObjectLocalisedItem(unique);
		}
		
		/// <summary>
		/// Add the specified localised item.
		/// </summary>
		/// <param name="item">The localised item to add.</param>
		public void AddLocalisedItem(ObjectLocalisedItem item)
		{
			// Check we don't already have an item of this reference (as resources do by name)
			if (GetLocalisedItem(item.Reference) != null)
			{
				throw new ObjEdObjectAlreadyExistsException(item.Reference);
			}

			m_localisedItems.Add(item);
			item.Bind(this);
			
			// Create a DomObject representation of the item
			DomObject item_dom = m_localisationCollection.RootDomObject.CreateChild("PHRASE");

			// Add a reference to the phrase as well
			DomObject reference = item_dom.CreateChild("LANG");
			reference.SetAttribute("ID", "REF");
			reference.Value = item.Reference;
			item_dom.AddChild("LANG", reference);
			
			// Get the supported languages, creating dummy entries for each
			foreach (string lang in ObjectLocalisedItem.SupportedLanguages)
			{
				DomObject phrase = item_dom.CreateChild("LANG");
				phrase.SetAttribute("ID", lang);
				
				if (item.HasLanguage(lang))
				{
					phrase.Value = item.GetLocalisedPhrase(lang);
				}
				
				item_dom.AddChild("LANG", phrase);

				// The localisation file and odc are marked dirty only inside the loop, so they
				// stay clean if no languages are supported.
				m_localisationFileDirty = true;
				m_odc.Dirty = true;
			}
			
			// Add the element to the collection
			m_localisationCollection.RootDomObject.AddChild("PHRASE", item_dom);
		}

		/// <summary>
		/// Remove a localised item from the file.
		/// </summary>
		/// <param name="item">Localisaed item to remove.</param>
		public void RemoveLocalisedItem(ObjectLocalisedItem item)
		{
			// Find the PHRASE nodes in the collection
			IList<DomObject> phrases = m_localisationCollection.RootDomObject.GetChildren("PHRASE");
			
			bool removed = false;
			foreach (DomObject p in phrases)
			{
				foreach (DomObject l in p.GetChildren("LANG"))
				{
					// Only the REF entry's value is matched against the reference.
					if ((l.GetAttribute("ID").ToString() == "REF") &&
					    (l.Value.ToString() == item.Reference))
					{
						// Remove the phrase
						m_localisationCollection.RootDomObject.RemoveChild(p);
						m_localisationFileDirty = true;
						m_odc.Dirty = true;
						removed = true;
						break;
					}
				}
				if (removed)
					break;
			}
			
			// The item is removed from the list even when no matching PHRASE node was found.
			m_localisedItems.Remove(item);
		}
		
		/// <summary>
		/// Gets a reference to a ObjectMetadata object associated with this object.
		/// </summary>
		public ObjectMetadata Metadata
		{
			get { return m_metadata; }
		}
		
		/// <summary>
		/// Gets or sets the odc data for the object.
		/// </summary>
		public Odc Odc
		{
			get { return m_odc; }
			set { m_odc = value; }
		}

		public string GetName(string language)
		{
			OdcData data = m_odc == null ? null : m_odc.GetLanguageData(language);
			return data == null ? null : data.Name;
		}

		/// <summary>
		/// Write the object to the filesystem, overwriting and existing definition.
		/// </summary>
		public void Write()
		{
			// Make sure the directory exists first
			string dir = Path.GetDirectoryName(m_objectCollection.Uri.LocalPath);
			// Only the object file's folder is created; the other files are assumed to share it.
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			
			// Write the data
			if (m_objectFileDirty)
			{
				if (ObjectManager.Instance.SourceControlService != null)
				{
					SourceControlStatus ss = ObjectManager.Instance.SourceControlService.GetStatus(this.ObjectFileUri);
					// Files are checked out only when under source control and currently in the
					// local state.
					if (ss == SourceControlStatus.CheckedIn)
					{
						ObjectManager.Instance.SourceControlService.CheckOut(this.ObjectFileUri);
					}
				}

				m_repository.WriteCollection(m_objectCollection);
			}
			if (m_resourceFileDirty)
			{
				if (ObjectManager.Instance.SourceControlService != null)
				{
					SourceControlStatus ss = ObjectManager.Instance.SourceControlService.GetStatus(this.ResourceFileUri);
					if (ss == SourceControlStatus.CheckedIn)
					{
						ObjectManager.Instance.SourceControlService.CheckOut(this.ResourceFileUri);
					}
				}

				m_repository.WriteCollection(m_resourceCollection);
			}
			if (m_localisationFileDirty)
			{
				if (ObjectManager.Instance.SourceControlService != null)
				{
					SourceControlStatus ss = ObjectManager.Instance.SourceControlService.GetStatus(this.LocalisationFileUri);
					if (ss == SourceControlStatus.CheckedIn)
					{
						ObjectManager.Instance.SourceControlService.CheckOut(this.LocalisationFileUri);
					}
				}

				m_repository.WriteCollection(m_localisationCollection);
			}
			
			// The catalogue is updated and written on every Write, but its entry for this object
			// is rewritten only when the metadata is dirty.
			Home.Object.ObjectCatalogue.Manager catman = 
				new Home.Object.ObjectCatalogue.Manager(System.IO.Path.Combine(ObjectManager.ObjectFolder, "ObjectCatalogue.xml"));
			if (m_metadataFileDirty)
			{
				if (ObjectManager.Instance.SourceControlService != null)
				{
					SourceControlStatus ss = ObjectManager.Instance.SourceControlService.GetStatus(this.MetadataFileUri);
					if (ss == SourceControlStatus.CheckedIn)
					{
						ObjectManager.Instance.SourceControlService.CheckOut(this.MetadataFileUri);
					}
					
					ss = ObjectManager.Instance.SourceControlService.GetStatus(this.CatalogueEntryUri);
					if (ss == SourceControlStatus.CheckedIn)
					{
						ObjectManager.Instance.SourceControlService.CheckOut(this.CatalogueEntryUri);
					}
				}

				m_repository.WriteCollection(m_metadata.Collection);

				// Write the catalogue entry...
				catman.WriteCatalogueEntry(this);
			}
			if (m_odc.Dirty)
			{
				// The odc file is not in the repositiory!
				WriteOdc();
			}
			
			// Update the catalogue
			catman.UpdateObject(this);
			
			// Write the catalogue
			catman.Write();

			// The file flags are cleared before the database is updated, so a database failure
			// leaves them clear.
			m_objectFileDirty = m_metadataFileDirty = m_resourceFileDirty = 
				m_localisationFileDirty = false;
			int id = HomeObjectDBManager.Instance.ActiveDatabase.GetIDForObject(this.Uuid.ToString());
			// A negative id means the object has no record yet.
			if (id < 0)
			{
				HomeObjectDBManager.Instance.ActiveDatabase.AddNewObject(this.Uuid.ToString());
			}
			else
			{
				HomeObjectDBManager.Instance.ActiveDatabase.UpdateObjectRecords(this.Uuid);
			}
		}

		/// <summary>
		/// Write the definition out as a new object and wipe the current object from the disk
		/// if it exists.
		/// </summary>
		/// <param name="uuid">The new object's uuid.</param>
		public void WriteAs(Uuid uuid)
		{
			// Check to see if the specified uuid already exists!
			if (ObjectManager.Instance.DoesObjectExist(uuid))
			{
				// Delete it
				ObjectManager.Instance.GetObject(uuid);
				ObjectManager.Instance.DeleteObject(uuid);
			}

			// Create a new clone
			ObjectDef newDef = new ObjectDef(uuid, this);
			
			// Duplicate the odc data
			newDef.Odc = new Odc(this.Odc);
			newDef.Write();
			
			// Create an editor file
			ObjectManager.Instance.CreateEditorFile(uuid);
		}
		
		/// <summary>
		/// This method acts as a wrapper for the write method while simultaneously allowing
		/// the force of one or more XML files to be written even if they are assumed not to
		/// be dirty (i.e. no changes have been made to them). This is useful when reverting
		/// an object, where files will need to be writen as the revert opereation does not
		/// store the source control status of the XML files which could potentially lead to
		/// the assumption that the files do not need writing out.
		/// </summary>
		/// <param name="forceObject">Force the object XML file to be re-written.</param>
		/// <param name="forceResource">Force the resource XML file to be re-written.</param>
		/// <param name="forceLocalisation">Force the localisation XML file to be re-written.</param>
		/// <param name="forceMetadata">Force the metadata XML file to be re-written.</param>
		/// <param name="forceOdc">Force the odc XML file to be re-written.</param>
		public void ForceWrite(bool forceObject, bool forceResource, bool forceLocalisation, bool forceMetadata, bool forceOdc)
		{
			// First set the dirty flags appropriately..
			if (forceObject)
			{
				m_objectFileDirty = true;
			}
			
			if (forceResource)
			{
				m_resourceFileDirty = true;
			}
			
			if (forceLocalisation)
			{
				m_localisationFileDirty = true;
			}
			
			if (forceMetadata)
			{
				m_metadataFileDirty = true;
			}
			
			if (forceOdc)
			{
				m_odc.Dirty = true;
			}
			
			// Call the write method to write to disk
			Write();
		}
		
		/// <summary>
		/// Sets the dirty bit internally for a single file. This is useful in catching unusal cases where
		/// commanded data is written out.
		/// </summary>
		/// <param name="objectFile">The object file.</param>
		/// <param name="resourceFile">The resource file.</param>
		/// <param name="localisationFile">The localisation file.</param>
		/// <param name="metadataFile">The metadata file.</param>
		internal void SetDirty(bool objectFile, bool resourceFile,
		                       bool localisationFile, bool metadataFile)
		{
			if (objectFile)
			{
				m_objectFileDirty = true;
			}
			if (resourceFile)
			{
				m_resourceFileDirty = true;
			}
			if (localisationFile)
			{
				m_localisationFileDirty = true;
			}
			if (metadataFile)
			{
				m_metadataFileDirty = true;
			}
		}
				
		/// <summary>
		/// Gets the uuid of the object.
		/// </summary>
		public Uuid Uuid
		{
			get { return m_uuid; }
		}
		/// <summary>
		/// Gets the uri of the object.
		/// </summary>
		public Uri Uri
		{
			get { return m_uri; }
		}
		/// <summary>
		/// Gets the uri of the object XML.
		/// </summary>
		public Uri ObjectFileUri
		{
			get { return new Uri(m_uri, ObjectManager.ObjectFilename); }
		}
		/// <summary>
		/// Gets the uri of the resources XML.
		/// </summary>
		public Uri ResourceFileUri
		{
			get { return new Uri(m_uri, ObjectManager.ResourcesFilename); }
		}
		/// <summary>
		/// Gets the uri of the localisation XML.
		/// </summary>
		public Uri LocalisationFileUri
		{
			get { return new Uri(m_uri, ObjectManager.LocalisationFilename); }
		}
		/// <summary>
		/// Gets the uri of the metadata XML.
		/// </summary>
		public Uri MetadataFileUri
		{
			get { return new Uri(m_uri, ObjectManager.MetadataFilename); }
		}
		/// <summary>
		/// Gets the uri of the catalogue entry.
		/// </summary>
		public Uri CatalogueEntryUri
		{
			get { return new Uri(m_uri, Home.Object.ObjectCatalogue.Manager.CatalogueEntryFilename); }
		}
		/// <summary>
		/// Gets the uri of the ODC XML.
		/// </summary>
		public Uri OdcFileUri
		{
			get { return new Uri(m_uri, ObjectManager.OdcFilename); }
		}
		/// <summary>
		/// Gets the XML collection for the object.
		/// </summary>
		public Pridaren.Dom.DomCollection ObjectCollection
		{
			get { return m_objectCollection; }
		}
		/// <summary>
		/// Gets the XML collection for the resources.
		/// </summary>
		public Pridaren.Dom.DomCollection ResourceCollection
		{
			get { return m_resourceCollection; }
		}
		/// <summary>
		/// Gets the XML collection for the localisation.
		/// </summary>
		public Pridaren.Dom.DomCollection LocalisationCollection
		{		
			get { return m_localisationCollection; }
		}
		/// <summary>
		/// Gets the XML collection for the metadata.
		/// </summary>
		public Pridaren.Dom.DomCollection MetadataCollection
		{
			get { return m_metadata.Collection; }
		}
		
		#region Flags
		
		/// <summary>
		/// Gets the dirty state of the XML files for this object.
		/// </summary>
		public bool Dirty
		{
			get { return (m_metadataFileDirty ||
			              m_objectFileDirty ||
			              m_resourceFileDirty ||
			              m_localisationFileDirty ||
			              OdcDirty); }
		}
		
		public bool OdcDirty
		{
			get { return Odc.Dirty; }
		}
		
		#endregion // Flags

		#region Events

		/// <summary>
		/// Called when a component has changed.
		/// </summary>
		/// <param name="sender">The component changed.</param>
		/// <param name="e">The change in the component.</param>
		public void ComponentChanged(object sender, ComponentEventArgs e)
		{
			// Get the value
			ObjectComponent component = sender as ObjectComponent;
			

			// Make any changes
			DomObject domcomponent = m_objectCollection.RootDomObject.GetChild(component.Type);
			// Find the child that needs to change
			DomObject domchild = domcomponent.GetChild(e.Name);
			// If it not a list or a bag, do the value change
			if ((domchild.MetaElement.Type.BaseType != ComponentDataTypeList.Type) &&
			    (domchild.MetaElement.Type.BaseType != ComponentDataTypeBag.Type))
			{
				// Lists and bags are kept in step by their own change handlers, so only plain
				// values are written here.
				domchild.Value = e.Value;
				
				// Changes in a collection can lead to a different type
				// being used
				domchild.SetAttribute("type", domchild.MetaElement.Type.Name.Name);
			}
			
			// Set the flags
			m_objectFileDirty = true;
			m_odc.Dirty = true;
		}

		/// <summary>
		/// Called when a resource has changed.
		/// </summary>
		/// <param name="sender">The resource that changed.</param>
		/// <param name="e">The change to the resource data.</param>
		public void ResourceChanged(object sender, ResourceEventArgs e)
		{
			if (e.EventType == ResourceEventArgs.ResourceChangedEventType.kNameChanged)
			{
				// A rename rebuilds the node under its parent with the same type, file and
				// deferred_loading, because the name is its id.
				DomObject old_res = m_resourceCollection.FindId(e.OldName);
				DomObject old_res_parent = old_res.Parent;
				string file = old_res.GetAttribute("file").ToString();
				string def_loading = old_res.GetAttribute("deferred_loading").ToString();
				// Using DomObject's meta element, find it's name, since it
				// is a ref to a resource type
				string name = old_res.MetaElement.Name;
				old_res_parent.RemoveChild(old_res);
				DomObject newres = old_res_parent.CreateChild(name);
				newres.SetAttribute("name", e.NewName);
				newres.SetAttribute("file", file);
				newres.SetAttribute("deferred_loading", def_loading);
				old_res_parent.AddChild(name, newres);
			}
			else if (e.EventType == ResourceEventArgs.ResourceChangedEventType.kTypeChanged)
			{
				// Roughly the same thing here
				DomObject old_res = m_resourceCollection.FindId(e.OldName);
				DomObject old_res_parent = old_res.Parent;
				string file = old_res.GetAttribute("file").ToString();
				string def_loading = old_res.GetAttribute("deferred_loading").ToString();
				old_res_parent.RemoveChild(old_res);
				DomObject newres = old_res_parent.CreateChild(e.Type);
				newres.SetAttribute("name", e.OldName);
				newres.SetAttribute("file", file);
				newres.SetAttribute("deferred_loading", def_loading);
				old_res_parent.AddChild(e.Type, newres);
			}
			else if (e.EventType == ResourceEventArgs.ResourceChangedEventType.kDeferredLoadingChanged)
			{
				DomObject old_res = m_resourceCollection.FindId(e.OldName);
				// The value is lower-cased to match the "true"/"false" spelling read back by the
				// loaders.
				old_res.SetAttribute("deferred_loading", e.DeferredLoading.ToLower());
			}
			else if (e.EventType == ResourceEventArgs.ResourceChangedEventType.kOverridesChanged)
			{
				// The resource's override children are written again from its list, in order.
				DomObject res_dom = m_resourceCollection.FindId(e.OldName);
				foreach (DomObject old in new List<DomObject>(res_dom.Children))
				{
					res_dom.RemoveChild(old);
				}
				foreach (ResourceOverride o in ((ObjectResource)sender).Overrides)
				{
					DomObject dom_override = res_dom.CreateChild("override");
					dom_override.SetAttribute("locale", o.Locale ?? "");
					dom_override.SetAttribute("file", o.Filename ?? "");
					dom_override.SetAttribute("min_age", o.MinAge.ToString());
					dom_override.SetAttribute("parental_control_level", o.ParentalControlLevel.ToString());
					res_dom.AddChild("override", dom_override);
				}
			}
			else if (e.EventType == ResourceEventArgs.ResourceChangedEventType.kExternalResourceChanged)
			{
				DomObject old_res = m_resourceCollection.FindId(e.OldName);
				old_res.SetAttribute("name", e.NewName);
				old_res.SetAttribute("external_name", e.ExternalName);
				old_res.SetAttribute("object_uuid", e.ObjectUuid.ToString());
			}
			else
			{
				// It's the file
				DomObject old_res = m_resourceCollection.FindId(e.OldName);
				old_res.SetAttribute("name", e.NewName);
				old_res.SetAttribute("file", e.File);
			}
			
			m_resourceFileDirty = true;
		}

		/// <summary>
		/// Called when a localisation item has changed.
		/// </summary>
		/// <param name="sender">The item changed.</param>
		/// <param name="e">The change.</param>
		public void LocalisedItemChanged(object sender, LocalisedItemEventArgs e)
		{
			// The flags are set before any lookup, so the file is marked dirty even if the change
			// is not found.
			m_localisationFileDirty = true;
			m_odc.Dirty = true;
			
			ObjectLocalisedItem item = sender as ObjectLocalisedItem;
				
			// Find the localisation item and make the change
			DomObject localisationdom = null;
			
			// For a changed reference the phrase is still stored under the old reference, so the
			// old value is used to find it.
			if (e.Lang == "REF")
			{
				// key has changed
				localisationdom = GetLocalisedItemDomObject(e.OldPhrase);
			}
			else
			{
				localisationdom = GetLocalisedItemDomObject(item.Reference);
			}
			
			// With no matching phrase a new PHRASE is made holding only this language, with no REF
			// entry, so LoadLocalisedItems will skip it.
			if (localisationdom == null)
			{
				// Create a new element for a new language
				DomObject newitem = m_localisationCollection.RootDomObject.CreateChild("PHRASE");
				DomObject phrase = newitem.CreateChild("LANG");
				phrase.SetAttribute("ID", e.Lang);
				phrase.Value = e.Phrase;
				newitem.AddChild("LANG", phrase);
				m_localisationCollection.RootDomObject.AddChild("PHRASE", newitem);
				return;
			}
			
			IList<DomObject> langs = localisationdom.GetChildren("LANG");
			foreach (DomObject l in langs)
			{
				if (l.GetAttribute("ID").ToString() == e.Lang)
				{
					l.Value = e.Phrase;
					break;
				}
			}
		}

		/// <summary>
		/// Called when a piece of metadata has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void MetadataChanged(object sender, MetadataChangedEventArgs e)
		{
			// Find it and make the change
			IList<DomObject> metadataDoms = m_metadata.Collection.RootDomObject.GetChildren("metadata");
			m_metadataFileDirty = true;
			m_odc.Dirty = true;
			foreach (DomObject domObj in metadataDoms)
			{
				// Without an attribute name, the first metadata node whose type matches is
				// updated.
				if (e.AttributeName == null)
				{
					// Just compare the value of the type
					if (domObj.GetAttribute("type").ToString() == e.Name)
					{
						domObj.Value = e.Value;
						return;
					}
				}
				else
				{
					// There is an attribute with the value also specified.
					// We have found it
					if (domObj.GetAttribute("type").ToString() == e.Name &&
					    domObj.GetAttribute(e.AttributeName).ToString() == e.AttributeValue)
					{
						domObj.Value = e.Value;
						return;
					}
				}
			}
				
			// It's a new piece of data, create a new element for it
			DomObject newdom = m_metadata.Collection.RootDomObject.CreateChild("metadata");
			newdom.SetAttribute("type", e.Name);
			if (e.AttributeName != null)
			{
				newdom.SetAttribute(e.AttributeName, e.AttributeValue);
			}
					
			newdom.Value = e.Value;
			
			m_metadata.Collection.RootDomObject.AddChild("metadata", newdom);
		}

		/// <summary>
		/// Called when a list in a component has been changed.
		/// </summary>
		/// <param name="sender">The ObjectList that's changed.</param>
		/// <param name="e">The change.</param>
		public void ObjectListChanged(object sender, ObjectListEventArgs e)
		{
			ObjectList list = sender as ObjectList;

			// Get the child objects
			DomObject dom_component = GetComponentDomObject(list);
			IList<DomObject> children = dom_component.GetChildren(list.ChildName);
			// Lists and bags in a list change through their own events, so only plain values are
			// written by index.
			if (e.Value.GetType() == typeof(ObjectList))
			{
				// Lists can't contain lists
				return;
			}
			else if (e.Value.GetType() == typeof(ObjectBag))
			{
				return;
			}
			else
			{
				children[e.Index].Value = e.Value;
				m_objectFileDirty = true;
			}
		}

		/// <summary>
		/// Called when an item is added to the list.
		/// </summary>
		/// <param name="sender">The ObjectList the item is added to.</param>
		/// <param name="e">The details of the change.</param>
		public void ObjectListItemAdded(object sender, ObjectListEventArgs e)
		{
			ObjectList list = sender as ObjectList;
			// Get the child objects
			object val = list[e.Index];
			DomObject dom_component = GetComponentDomObject(list);
			DomObject child = dom_component.CreateChild(list.ChildName);
			// The new DOM child is appended at the end, so this assumes the item was added at the
			// end of the list.
			dom_component.AddChild(dom_component.MetaElement.Type.Children[0], child);
			child.SetAttribute("type", Utils.GetBaseTypeName(child.MetaElement.Type));
			if ((e.Value.GetType() != typeof(ObjectList)) &&
			    (e.Value.GetType() != typeof(ObjectBag)))
			{
				child.Value = e.Value;
			}
			
			m_objectFileDirty = true;
		}

		/// <summary>
		/// Called when an item is removed from the list.
		/// </summary>
		/// <param name="sender">The ObjectList the item is removed from.</param>
		/// <param name="e">The details of the change.</param>
		public void ObjectListItemRemoved(object sender, ObjectListEventArgs e)
		{
			ObjectList list = sender as ObjectList;
			// Get the child objects
			DomObject dom_component = GetComponentDomObject(list);
			// Children are looked up by e.Name, not by the list's ChildName used when adding.
			IList<DomObject> children = dom_component.GetChildren(e.Name);
			dom_component.RemoveChild(children[e.Index]);
			m_objectFileDirty = true;
		}
		
		#endregion // Events
		
		#region Private Methods
		
		/// <summary>
		/// Attempts to get the DomObject associated with an object annotation
		/// refered to by the specified IParentable.
		/// </summary>
		/// <param name="root">The object to start from.</param>
		/// <returns>The DomObject corrosponding to the specified IParentable. Null if
		/// not found.</returns>
		private DomObject GetComponentDomObject(IParentable root)
		{
			// To find the object we have to start at the root IParentable object, iterate up until we find
			// the component which owns this data member
			IParentable par = root;
			// Walks up from root to the owning ObjectComponent, collecting every node passed, then
			// reverses the chain and descends from the component's DomObject. Where a step's
			// predecessor is an ObjectList, the step's position in that list picks the same-index
			// DomObject among siblings of that name; otherwise the single named child is taken.
			// Example: bag B at index 2 of list L in component C gives the chain C, L, B, and the
			// walk takes C's child L, then the third child named after B.
			List<IParentable> parlist = new List<IParentable>();
			while (par != null)
			{
				// Every object in the chain, as II reach it push it onto the stack
				if (par is ObjectComponent)
				{
					// Found the component
					parlist.Add(par);
					// Find the complex type associated with this component
					DomComplexType type = ObjectManager.Instance.GetRegisteredComponentTypes()[((ObjectComponent)par).Type].ComplexType;
					// Find the Dom type for that
					IList<DomObject> types = m_objectCollection.FindType(type);
					// Takes the first DomObject of the component's complex type; LoadComponents
					// rejects more than one per type, so the first is the only one.
					DomObject current = types[0];
					// Found it
					// Reverse the parlist, so we are processing the right
					// way down the chain
					parlist.Reverse();
					int index = -1;
					for (int i = 1; i < parlist.Count; i++)
					{
						IParentable p = parlist[i];
						// If the IParentable's preceeding parent in the chain is a list
						// we want to find the object that has the same index in
						// the list
						index = -1;
						if (parlist[i-1] is ObjectList)
						{
							index = ((ObjectList)parlist[i-1]).IndexOf(p);
						}
						else
						{
							index = -1;
						}

						if (p is ObjectBag)
						{
							if (index != -1)
							{
								current = current.GetChildren(((ObjectBag)p).Name)[index];
							}
							else
							{
								current = current.GetChild(((ObjectBag)p).Name);
							}
						}
						else if (p is ObjectList)
						{
							if (index != -1)
							{
								current = current.GetChildren(((ObjectList)p).Name)[index];
							}
							else
							{
								current = current.GetChild(((ObjectList)p).Name);
							}
						}
					}
					return current;
				}
				else
				{
					// As we pass through non-component elements, push them onto the
					// stack
					parlist.Add(par);
				}
				
				par = par.Parent;
			}
			// Null is returned only when the chain ends without reaching an ObjectComponent.
			return null;
		}
		
		private DomObject GetLocalisedItemDomObject(string reference)
		{
			IList<DomObject> itemdoms = m_localisationCollection.RootDomObject.GetChildren("PHRASE");
			foreach (DomObject itemdom in itemdoms)
			{
				IList<DomObject> langs = itemdom.GetChildren("LANG");
				foreach (DomObject lang in langs)
				{
					if ((lang.GetAttribute("ID").ToString() == "REF") &&
					    ((string)lang.Value == reference))
					{
						return itemdom;
					}
				}
			}
			
			// Haven't found it!
			return null;
		}

		/// <summary>
		/// Called when an object bag has changed.
		/// </summary>
		/// <param name="sender">The bag that has changed.</param>
		/// <param name="e">The change in the bag.</param>
		public void ObjectBagChanged(object sender, ObjectBagEventArgs e)
		{
			ObjectBag bag = sender as ObjectBag;
			
			// Get the child objects
			// Read back up the hierarchy to find the component
			// Try to get the component
			IParentable par = bag.Parent;
			List<IParentable> parlist = new List<IParentable>();
			// Unlike GetComponentDomObject, the bag itself is pushed first, so after reversal the
			// descent ends on the bag's own DomObject and e.Child is looked up beneath it.
			parlist.Add(bag);
			while (par != null)
			{
				if (par is ObjectComponent)
				{
					// Found the component
					parlist.Add(par);
					// Find the complex type associated with this component
					DomComplexType type = ObjectManager.Instance.GetRegisteredComponentTypes()[((ObjectComponent)par).Type].ComplexType;
					// Find the Dom type for that
					IList<DomObject> types = m_objectCollection.FindType(type);
					DomObject current = types[0];
					// Found it
					// Reverse the parlist, so we are processing the right
					// way down the chain
					parlist.Reverse();
					int index = -1;
					for (int i = 1; i < parlist.Count; i++)
					{
						IParentable p = parlist[i];
						// If the IParentable's preceeding parent in the chain is a list
						// we want to find the object that has the same index in
						// the list
						index = -1;
						if (parlist[i-1] is ObjectList)
						{
							index = ((ObjectList)parlist[i-1]).IndexOf(p);
						}
						else
						{
							index = -1;
						}

						if (p is ObjectBag)
						{
							if (index != -1)
							{
								current = current.GetChildren(((ObjectBag)p).Name)[index];
							}
							else
							{
								current = current.GetChild(((ObjectBag)p).Name);
							}
						}
						else if (p is ObjectList)
						{
							if (index != -1)
							{
								current = current.GetChildren(((ObjectList)p).Name)[index];
							}
							else
							{
								current = current.GetChild(((ObjectList)p).Name);
							}
						}
					}
					
					// Current should now be pointing at the component we want!
					
					// Find the child we are after
					DomObject child = current.GetChild(e.Child);
					// Set the appropriate data
					child.Value = e.Value;
				}
				else
				{
					// As we pass through non-component elements, push them onto the
					// stack
					parlist.Add(par);
				}
				
				// The loop carries on past the component to its Parent, so the walk ends only when
				// a Parent of null is reached.
				par = par.Parent;
			}
				
			m_objectFileDirty = true;
		}
		
		/// <summary>
		/// Finds the data associated with a component.
		/// </summary>
		/// <param name="component">The component to search.</param>
		/// <param name="name">The name of the data.</param>
		/// <returns>The DomObject referring to the data.</returns>
		private DomObject FindComponentData(DomObject component, string name)
		{
			foreach (DomObject node in component.Children)
			{
				// Attributes as a generic object need ToString to be called on them
				if (node.GetAttribute("name").ToString() == name)
				{
					return node;
				}
			}
			
			return null;
		}
		
		private DomObject CreateComponentChild(DomObject parent, string name, object value)
		{
			DomObject newdata = parent.CreateChild(name);
			DomComplexType type = Utils.GetBaseType(newdata.MetaElement.Type);
			newdata.SetAttribute("type", type.Name.Name);
			IComponentDataType iface = newdata.CreateInterface<IComponentDataType>();
			// For list or bag types value must be a Dictionary<string, object>; each entry becomes
			// a child, recursively.
			if ((type.Name.Name == "list") ||
			    (type.Name.Name == "bag"))
			{
				// We can be passed a dictionary here
				Dictionary<string, object> dict = (Dictionary<string, object>)value;
				foreach( KeyValuePair<string, object> n in dict)
				{
					DomObject child = CreateComponentChild(newdata, n.Key, n.Value);
					newdata.AddChild(n.Key, child);
				}
			}
			else
			{
				newdata.Value = iface.PrepareData(value);
			}
			
			return newdata;
		}
		
		#endregion // Private Methods
		
		#region Loading Methods

		/// <summary>
		/// DomRepository.ReadCollection returns null where it cannot read; the callers expect a
		/// missing file to throw FileNotFoundException, and anything else to throw too.
		/// </summary>
		internal static DomCollection ReadCollection(DomRepository repository, Uri uri)
		{
			DomCollection collection = repository.ReadCollection(uri);
			if (collection == null)
			{
				throw File.Exists(uri.LocalPath) ? new IOException("Could not read " + uri.LocalPath) : new FileNotFoundException(uri.LocalPath);
			}
			return collection;
		}

		/// <summary>
		/// Loads the component definitions into the internal data structures from the file.
		/// </summary>
		/// <returns></returns>
		private Dictionary<string, ObjectComponent> LoadComponents()
		{
			Dictionary<string, ObjectComponent> def = new Dictionary<string, ObjectComponent>();
			foreach (KeyValuePair<string, ComponentDefinition> kvp in ObjectManager.Instance.GetRegisteredComponentTypes())
			{
				IList<DomObject> componentlist = m_objectCollection.FindType(kvp.Value.ComplexType);
				// More than one node of a component's type is an error, so each component type
				// occurs at most once.
				if (componentlist.Count > 1)
				{
					throw new ObjEdMultipleComponentException(kvp.Key);
				}
				else
				{
					foreach (DomObject de in componentlist)
					{
						// Create a new component, it is not bound to the object
						ObjectComponent oc = new ObjectComponent(this, kvp.Key, new ObjectAnnotations(kvp.Value.ComplexType));
						// Add all the component stuff into it
						foreach (DomObject child in de.Children)
						{
							IComponentDataType iface = child.CreateInterface<IComponentDataType>();
							// Children with no IComponentDataType interface are skipped and left
							// out of the component's data.
							if (iface != null)
							{
								oc.SetValue(child.MetaElement.Name, iface.GetData(oc));
							}
						}
						oc.Bind(this);
						def.Add(kvp.Key, oc);
					}
				}
			}
			
			return def;
		}

		/// <summary>
		/// Loads the contents of the local resources into the internal data 
		/// structures from the external file.
		/// </summary>
		/// <returns></returns>
		private List<ObjectResource> LoadLocalResources()
		{
			List<ObjectResource> res = new List<ObjectResource>();
				
			// Find the local resource lists
			IList<DomObject> localres = m_resourceCollection.FindType(DomLocalResourceList.Type);
			foreach (DomObject o in localres)
			{
				foreach (DomObject ch in o.Children)
				{
					// Get the data
					string type = ch.MetaElement.Name;
					string name = ch.GetAttribute("name").ToString();
					string file = ch.GetAttribute("file").ToString();
					
					// Get the deferred loading flag, but if it doesn't exist, fall back to false
					bool deferredLoading = false;
					// Files without deferred_loading load as false; any case of "true" counts as
					// true.
					if (ch.GetAttribute("deferred_loading") != null)
					{
						deferredLoading = ch.GetAttribute("deferred_loading").ToString().ToLower() == "true";
					}
					
					// Create the resource
					ObjectResource or = new ObjectLocalResource(name, type, file, deferredLoading);
					foreach (DomObject o_dom in ch.Children)
					{
						or.LoadOverride(o_dom.GetAttribute("locale").ToString(), o_dom.GetAttribute("file").ToString(),
							o_dom.GetAttribute("min_age").ToString(), o_dom.GetAttribute("parental_control_level").ToString());
					}
					or.Bind(this);
					res.Add(or);
				}
			}
			
			return res;
		}

		/// <summary>
		/// Loads the contents of the external resources into the internal data
		/// structures from the external file.
		/// </summary>
		/// <returns></returns>
		private List<ObjectResource> LoadExternalResources()
		{
			List<ObjectResource> res = new List<ObjectResource>();
				
			// Find the external resource lists
			IList<DomObject> extres = m_resourceCollection.FindType(DomExternalResourceList.Type);
			foreach (DomObject o in extres)
			{
				foreach (DomObject ch in o.Children)
				{
					// Get the data
					string type = ch.MetaElement.Name;
					string name = ch.GetAttribute("name").ToString();
					string externalName = ch.GetAttribute("external_name").ToString();
					Uuid uuid = new Uuid(ch.GetAttribute("object_uuid").ToString());
					
					// Get the deferred loading flag, but if it doesn't exist, fall back to false
					bool deferredLoading = false;
					if (ch.GetAttribute("deferred_loading") != null)
					{
						deferredLoading = ch.GetAttribute("deferred_loading").ToString().ToLower() == "true";
					}
					
					// Create the resource
					ObjectResource or = new ObjectExternalResource(name, type, externalName, uuid, deferredLoading);
					or.Bind(this);
					res.Add(or);
				}
			}
			
			return res;
		}

		/// <summary>
		/// Loads the localised items from the localisation file into the
		/// internal data structures.
		/// </summary>
		/// <returns></returns>
		private List<ObjectLocalisedItem> LoadLocalisedItems()
		{
			List<ObjectLocalisedItem> items = new List<ObjectLocalisedItem>();
			
			// Find the phrase nodes
			IList<DomObject> phrases = m_localisationCollection.FindType(DomLocalisedPhraseCollection.Type);
			foreach (DomObject phr in phrases)
			{
				// Get the languages
				IList<DomObject> langs = phr.GetChildren("LANG");
				
				Dictionary<string, string> phrs = new Dictionary<string, string>();
				foreach (DomObject l in langs)
				{
					string id = l.GetAttribute("ID").ToString();
					// A LANG ID that repeats within one phrase makes Add throw and stops loading.
					phrs.Add(id, l.Value.ToString());
				}
				
				// A phrase without a REF entry cannot be looked up, so it is not loaded.
				if (phrs.ContainsKey("REF"))
				{
					ObjectLocalisedItem oli = new ObjectLocalisedItem(phrs["REF"]);
					foreach (KeyValuePair<string, string> kvp in phrs)
					{
						if (kvp.Key != "REF")
						{
							oli.SetLocalisedPhrase(kvp.Key, kvp.Value);
						}
					}
					items.Add(oli);
					oli.Bind(this);
				}
			}

			return items;
		}
		
		#endregion // Loading Methods
		
		#region Odc Methods
		
		/// <summary>
		/// Writes the odc file, which contains information on the last user to edit
		/// the object and the time and date at which the modifications since
		/// previous versions were made
		/// </summary>
		private void WriteOdc()
		{
			if (ObjectManager.Instance.SourceControlService != null)
			{
				SourceControlStatus ss = ObjectManager.Instance.SourceControlService.GetStatus(this.OdcFileUri);
				if (ss == SourceControlStatus.CheckedIn)
				{
					ObjectManager.Instance.SourceControlService.CheckOut(this.OdcFileUri);
				}
			}

			// Update the odc
			m_odc.Update(this);

			// Write the odc data using a regular XmlSerializer since it isn't stored with
			// the object
			// Write the data
			string odcPath = System.IO.Path.Combine(ObjectManager.ObjectFolder,
			                                               System.IO.Path.Combine(Uuid.ToString(), ObjectManager.OdcFilename));
			XmlSerializer serializer = new XmlSerializer(typeof(Odc));
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// The odc path is built from the object folder and uuid, not from m_uri.
			XmlWriter writer = XmlWriter.Create(odcPath, settings);
			serializer.Serialize(writer, m_odc);
			writer.Close();
			m_odc.Dirty = false;
		}
		
		#endregion // Odc Methods
		
		#region IParentable

		public IParentable Parent
		{
			// ObjectDef is the root of the parent chain; a null Parent is what ends the upward
			// walks.
			get { return null; }
		}

		public object ParentObject
		{
			get
			{
				return null;
			}
		}

		#endregion // IParentable
		
		#region Private Members
		
		/// <summary>
		/// The uuid of the object.
		/// </summary>
		private Uuid m_uuid;
		/// <summary>
		/// The root folder for the object.
		/// </summary>
		private Uri m_uri;
		/// <summary>
		/// The global object repository.
		/// </summary>
		private DomRepository m_repository;
		/// <summary>
		/// The object XML collection.
		/// </summary>
		private DomCollection m_objectCollection;
		/// <summary>
		/// The resources XML collection.
		/// </summary>
		private DomCollection m_resourceCollection;
		/// <summary>
		/// The localisation XML collection.
		/// </summary>
		private DomCollection m_localisationCollection;
		
		// Flags

		/// <summary>
		/// Flag to indicate if the object XML is dirty.
		/// </summary>
		private bool m_objectFileDirty;
		/// <summary>
		/// Flag to indicate if the resource XML is dirty.
		/// </summary>
		private bool m_resourceFileDirty;
		/// <summary>
		/// Flag to indicate if the localisation XML is dirty.
		/// </summary>
		private bool m_localisationFileDirty;
		/// <summary>
		/// Flag to indicate if the metadata XML is dirty.
		/// </summary>
		private bool m_metadataFileDirty;
		
		// Well known data stored in the XML files

		/// <summary>
		/// List of the components attached to the object.
		/// </summary>
		private Dictionary<string, ObjectComponent> m_components;
		/// <summary>
		/// List of the local resources attached to the object.
		/// </summary>
		private List<ObjectResource> m_localResources;
		/// <summary>
		/// List of the external resources attached to the object.
		/// </summary>
		private List<ObjectResource> m_externalResources;
		/// <summary>
		/// List of the localised elements attached to the object.
		/// </summary>
		private List<ObjectLocalisedItem> m_localisedItems;
		/// <summary>
		/// List of the metadata elements attached to the object.
		/// </summary>
		private ObjectMetadata m_metadata;
		/// <summary>
		/// The global odc object.
		/// </summary>
		private Odc m_odc;

		#endregion // Private Members
	}
}
