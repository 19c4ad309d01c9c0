namespace Pridaren.Dom
{
	/// <summary>
	/// A DomObject namer.
	/// Simplifies the interface on how DomObjects get named when they are allocated,
	/// possibly sourced from a pool of IDs.
	/// It can be used to assign a unique name to multiple DomObjects.
	/// </summary>
	public interface IDomNamer
	{
		/// <summary>
		/// Allocate a new name for a DomObject out of the pool of names.
		/// </summary>
		/// <param name="domObject"></param>
		void Name(DomObject domObject);
		/// <summary>
		/// Make an existing DomObject unique in the name heirarchy.
		/// </summary>
		/// <param name="domObject"></param>
		/// <param name="desiredName"></param>
		string MakeUnique(DomObject domObject, string desiredName);
		/// <summary>
		/// Retire the name of a DomObject.
		/// </summary>
		/// <param name="domObject"></param>
		void Retire(DomObject domObject);
	}
}
