using System;
using System.Collections.Generic;

namespace Home.Object
{
	/// <summary>
	/// Contract for one object definition being edited. Components, resources, localised items and
	/// metadata are each written to their own file, and each has its own change handler.
	/// </summary>
	public interface IObjectDef
	{
		#region Properties
		/// <summary>
		/// The object file's uri.
		/// </summary>
		Uri Uri
		{ get; }

		/// <summary>
		/// Uri to object file actual.
		/// In pak files this is the .odp loader file, in loose files this is the Uri to the "Object" file (default.00.lua).
		/// </summary>
		Uri ObjectFileUri
		{ get; }

		/// <summary>
		/// Uri to the resources file.
		/// If there is no resource file, the Uri is the same as the object file's Uri.
		/// </summary>
		Uri ResourceFileUri
		{ get; }

		/// <summary>
		/// Uri to the localisation file.
		/// If there is no localisation file, the Uri is the same as the object file's Uri.
		/// </summary>
		Uri LocalisationFileUri
		{ get; }

		/// <summary>
		/// Uri to the metadata file (just the Uri of this object def's metadata).
		/// </summary>
		Uri MetadataFileUri
		{ get; }

		/// <summary>
		/// Identity of the object. WriteAs takes a different Uuid, so this is the value that saving
		/// as another object replaces.
		/// </summary>
		Uuid Uuid
		{ get; }

		/// <summary>
		/// Whether the objdef has been modified since last write.
		/// </summary>
		bool Dirty
		{ get; }

		/// <summary>
		/// Whether the ODC has been modified since last write.
		/// </summary>
		bool OdcDirty
		{ get; }

		#endregion Properties


		#region Object Data
		/// <summary>
		/// Directory of ObjectComponents to edit.
		/// The first string is the ObjectComponent type, i.e. "Class", "Common", etc.
		/// No two string entries can be the same.
		/// </summary>
		Dictionary<string, ObjectComponent> Components
		{ get; }

		/// <summary>
		/// A List of ObjectResource that belongs to this object.
		/// </summary>
		List<ObjectResource> Resources
		{ get; }

		/// <summary>
		/// A List of ObjectResource that are local to this object.
		/// This list includes bundles, loose files, and loose directives.
		/// </summary>
		List<ObjectResource> LocalResources
		{ get; }

		/// <summary>
		/// A List of ObjectResource that are external to this object.
		/// This list does not include bundles, loose files or loose directives.
		/// </summary>
		List<ObjectResource> ExternalResources
		{ get; }

		/// <summary>
		/// A List of ObjectLocalisedItem that belongs to this object.
		/// Currently there is no ExternalLocalisedItem.
		/// </summary>
		List<ObjectLocalisedItem> LocalisedItems
		{ get; }

		/// <summary>
		/// Associated Metadata for this object.
		/// If there is no metadata file, a default ObjectMetadata is created for it.
		/// </summary>
		ObjectMetadata Metadata
		{ get; }

		/// <summary>
		/// The ODC has its own dirty flag (OdcDirty) and its own force flag in ForceWrite, so it
		/// can be saved apart from the other files.
		/// </summary>
		Odc Odc
		{ get; }

		/// <summary>
		/// The object's name in the given language (from its ODC data), or null.
		/// </summary>
		string GetName(string language);
		#endregion Object Data


		#region Methods
		#region Component Methods
		/// <summary>
		/// Return an ObjectComponent object given a specified type.
		/// If the type cannot be found, null is returned.
		/// </summary>
		/// <param name="type">Component type.</param>
		/// <returns></returns>
		ObjectComponent GetComponent(string type);

		/// <summary>
		/// Create a new ObjectComponent with the specified type.
		/// If the specified type already exists, the existing one is returned instead.
		/// 
		/// *** This does not add the created component to the ObjectDef. ***
		/// </summary>
		/// <param name="type">Component type</param>
		/// <returns></returns>
		ObjectComponent CreateComponent(string type);

		/// <summary>
		/// Add the specified component to the objdef.
		/// Do not add a component twice.
		/// This will not add duplicate components even if you specify a different type.
		/// </summary>
		/// <param name="com"></param>
		void AddComponent(ObjectComponent com);

		void AddComponentWithExclusions(ObjectComponent com, string[] exclusions);

		void AddExistingComponent(ObjectComponent com);

		ObjectBag AddExistingObjectBag(ObjectBag bag, IParentable parent);

		/// <summary>
		/// Create a new ObjectListItem that can be added to an ObjectList.
		/// Calling this does not automatically add the new item to the list provided in the args.
		/// </summary>
		/// <param name="list">ObjectList to create item for</param>
		/// <returns>A new ObjectListItem</returns>
		object CreateListItem(ObjectList list);

		/// <summary>
		/// Create an Object Bag with given name and add it to the parent.
		/// If the bag already exists, it is not added to the parent; instead it is returned.
		/// </summary>
		/// <param name="name">Name of new ObjectBag</param>
		/// <param name="parent">Parent to add to</param>
		/// <returns></returns>
		ObjectBag AddObjectBag(string name, IParentable parent);

		/// <summary>
		/// Create an Object List with given name and add it to the parent.
		/// If the list already exists, it is not added to the parent; instead it is returned.
		/// </summary>
		/// <param name="name">Name of new ObjectList</param>
		/// <param name="parent">Parent to add to</param>
		/// <returns></returns>
		ObjectList AddObjectList(string name, IParentable parent);

		/// <summary>
		/// Determine whether a component can be removed.
		/// This is needed for classes specifying a parent and specific subclasses.
		/// </summary>
		/// <param name="com">themeinfo, parenttype</param>
		/// <returns></returns>
		bool CanRemoveComponent(ObjectComponent com);

		/// <summary>
		/// Remove the specified component from the components directory.
		/// If for some reason component cannot be found, check by type.
		/// If still not found, there is no component, thus nothing is removed.
		/// </summary>
		/// <param name="com">Component to remove</param>
		void RemoveComponent(ObjectComponent com);

		/// <summary>
		/// Component changed event handler.
		/// Marks the objdef object as dirty.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ComponentChanged(object sender, ComponentEventArgs e);
		#endregion Component Methods


		#region Resource Methods
		/// <summary>
		/// Return the ObjectResources of the specified type.
		/// </summary>
		/// <param name="type">Resource type</param>
		/// <returns></returns>
		List<ObjectResource> GetResources(string type);

		/// <summary>
		/// Return the ObjectResource with the specified name.
		/// </summary>
		/// <param name="name">Resource name</param>
		/// <returns></returns>
		ObjectResource GetResource(string name);

		/// <summary>
		/// Create a new local ObjectResource of the specified type and filename.
		/// This will not add the ObjectResource to the ObjectDef.
		/// </summary>
		/// <param name="type">Type of resource to create</param>
		/// <param name="file">File the resource should refer to</param>
		/// <returns></returns>
		ObjectLocalResource CreateLocalResource(string type, string file);

		/// <summary>
		/// Create a new external ObjectResource of the specified type and filename.
		/// This will not add the ObjectResource to the ObjectDef.
		/// </summary>
		/// <param name="type">Type of resource to create</param>
		/// <returns></returns>
		ObjectExternalResource CreateExternalResource(string type, string externalName, Uuid uuid);

		/// <summary>
		/// Add the specified ObjectLocalResource to the local list.
		/// </summary>
		/// <param name="res"></param>
		void AddLocalResource(ObjectLocalResource res);

		/// <summary>
		/// Add the specified ObjectExternalResource to the external list.
		/// </summary>
		/// <param name="res"></param>
		void AddExternalResource(ObjectExternalResource res);

		/// <summary>
		/// Remove the specified ObjectResource.
		/// If the resource is not found, no action is taken.
		/// </summary>
		/// <param name="res"></param>
		void RemoveResource(ObjectResource res);

		/// <summary>
		/// Resource change handler. It is the counterpart of ComponentChanged, so changing a
		/// resource should leave the objdef dirty and ready to be written.
		/// </summary>
		void ResourceChanged(object sender, ResourceEventArgs e);
		#endregion Resource Methods


		#region Localisation Methods
		/// <summary>
		/// Return the ObjectLocalisedItem with the specified reference.
		/// </summary>
		/// <param name="reference"></param>
		/// <returns></returns>
		ObjectLocalisedItem GetLocalisedItem(string reference);

		/// <summary>
		/// Create a new ObjectLocalisedItem.
		/// </summary>
		/// <param name="reference"></param>
		/// <returns></returns>
		ObjectLocalisedItem CreateLocalisedItem(string reference);

		/// <summary>
		/// Add the specified ObjectLocalisedItem to the localised items list.
		/// </summary>
		/// <param name="item"></param>
		void AddLocalisedItem(ObjectLocalisedItem item);

		/// <summary>
		/// Remove the specified ObjectLocalisedItem.
		/// If the item is not found, no action is taken.
		/// </summary>
		/// <param name="item"></param>
		void RemoveLocalisedItem(ObjectLocalisedItem item);

		/// <summary>
		/// Localised item change handler. The localised items share one list, written to the
		/// localisation file.
		/// </summary>
		void LocalisedItemChanged(object sender, LocalisedItemEventArgs e);
		#endregion Localisation Methods
		#endregion Methods

		/// <summary>
		/// Metadata change handler. Metadata is written to MetadataFileUri, which belongs to this
		/// object def alone.
		/// </summary>
		void MetadataChanged(object sender, MetadataChangedEventArgs e);


		// Write objectdef to files
		void Write();

		// Write as a different object
		void WriteAs(Uuid uuid);

		// Write all files even if not dirty
		void ForceWrite(bool forceObject, bool forceResource, bool forceLocalisation, bool forceMetadata, bool forceOdc);
	}


	/// <summary>
	/// Lets a bag, list or item walk up its chain of owners. AddObjectBag and AddObjectList take an
	/// IParentable as the owner of what they create.
	/// </summary>
	public interface IParentable
	{
		/// <summary>
		/// Parent of this object.
		/// If the object is a top-level ObjectList, the parent is null.
		/// Note that ObjectList can have a parent within the ObjectDef as an ObjectList as well.
		/// </summary>
		IParentable Parent
		{ get; }

		/// <summary>
		/// The parent of this object.
		/// Differs from Parent by trying to return non-interface parents, and actual ObjectDef from top-level ObjectLists.
		/// </summary>
		object ParentObject
		{ get; }
	}
}
