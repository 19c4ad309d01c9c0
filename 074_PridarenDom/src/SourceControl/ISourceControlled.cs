using System;

namespace Pridaren.Dom.Editors
{
	/// <summary>
	/// An interface for a DomObject to be observed and controlled by source control systems.
	/// This allows the user to add or remove this object to and from source control by using
	/// regular DomOperations or menu items.
	/// </summary>
	public interface ISourceControlled : IDomObjectInterface
	{
		/// <summary>
		/// The DomCollection this object refers to.
		/// </summary>
		DomCollection Collection { get; }
		/// <summary>
		/// The filepath to the DomCollection this object refers to.
		/// </summary>
		Uri FilePath { get; }

		/// <summary>
		/// Add this file object to source control.
		/// </summary>
		/// <param name="service"></param>
		void Add(ISourceControlService service);
		/// <summary>
		/// Delete this file object from source control.
		/// </summary>
		/// <param name="service"></param>
		void Delete(ISourceControlService service);
		/// <summary>
		/// Check this file into source control.
		/// </summary>
		/// <param name="service"></param>
		/// <param name="description">Description of changes.</param>
		void CheckIn(ISourceControlService service, string description);
		/// <summary>
		/// Check out this file from source control.
		/// </summary>
		/// <param name="service"></param>
		void CheckOut(ISourceControlService service);
		/// <summary>
		/// Get the latest version of this file from source control.
		/// </summary>
		/// <param name="service"></param>
		void GetLatestVersion(ISourceControlService service);
		/// <summary>
		/// Revert this file to the last synched version from source control.
		/// </summary>
		/// <param name="service"></param>
		void Revert(ISourceControlService service);
		/// <summary>
		/// Get this file's status from source control.
		/// </summary>
		/// <param name="service"></param>
		/// <returns></returns>
		SourceControlStatus GetStatus(ISourceControlService service);
	}
}
