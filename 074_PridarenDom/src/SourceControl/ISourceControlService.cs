using System;
using System.Collections.Generic;
using Pridaren.Editors.Plugins;

namespace Pridaren.Dom.Editors
{
	/// <summary>
	/// Service used for the observation and modification of source controlled files.
	/// This service must observe the states of different files.
	/// Use ISourceControlled to expose the source controlled interface whenever someone
	/// needs to add, remove or modify source controlled files.
	/// Use the IDomObjectInterface to work with ISourceControl in a DomCollection.
	/// </summary>
	public interface ISourceControlService : IPlugin
	{
		/// <summary>
		/// Event raised anytime the SourceControstatus of any object in the current collection changes.
		/// </summary>
		event EventHandler<SourceControlEventArgs> CollectionStatusChanged;

		/// <summary>
		/// Event raised when the status of any file the service watches changes.
		/// </summary>
		event EventHandler<SourceControlEventArgs> StatusChanged;

		/// <summary>
		/// Synonymous to "Add to Source Control".
		/// Use this to bring a file being observed outside of source control into source control.
		/// Use this to make a new file part of a source control database.
		/// </summary>
		/// <param name="uri">The uri to a file on disk.</param>
		void Add(Uri uri);

		/// <summary>
		/// Synonymous to "Delete from Source Control".
		/// Use this to remove this file from the source control database.
		/// If the file was checked out the file itself is deleted, otherwise it becomes a local file.
		/// </summary>
		/// <param name="uri"></param>
		void Delete(Uri uri);

		/// <summary>
		/// Check a collection of files into the source control database.
		/// </summary>
		/// <param name="uris">Collection of files to check in.</param>
		/// <param name="description">Description of what has been modified, or is new.</param>
		void CheckIn(IEnumerable<Uri> uris, string description);

		/// <summary>
		/// Check out a file from the source control database.
		/// </summary>
		/// <param name="uri"></param>
		void CheckOut(Uri uri);

		/// <summary>
		/// Get the latest version of a file from the source control database.
		/// In cases where the local file has been modified the user is prompted whether
		/// they wish to overwrite local modifications with the latest version.
		/// </summary>
		/// <param name="uri"></param>
		void GetLatestVersion(Uri uri);

		/// <summary>
		/// Revert a file to the last synched version with the source control database.
		/// Any modifications made locally will be lost.
		/// </summary>
		/// <param name="uri"></param>
		void Revert(Uri uri);

		/// <summary>
		/// Get the status of a file in relationship to the source control database.
		/// </summary>
		/// <param name="uri"></param>
		/// <returns></returns>
		SourceControlStatus GetStatus(Uri uri);

		/// <summary>
		/// Get the status of several files, in the order given.
		/// </summary>
		SourceControlStatus[] GetStatus(IEnumerable<Uri> uris);

		/// <summary>
		/// Check whether a local file already exists in the source control database.
		/// </summary>
		/// <param name="uri"></param>
		/// <returns>True or false.</returns>
		bool IsSynched(Uri uri);

		/// <summary>
		/// Check whether a file is locked in the source control database.
		/// This can be used to check whether the user has already checked out this file.
		/// </summary>
		/// <param name="uri"></param>
		/// <returns>True or false.</returns>
		bool IsLocked(Uri uri);

		/// <summary>
		/// A file may have changed locally when the state does not match what the calling
		/// code expects it to be.
		/// Use this function to make the source control service re-examine the state of the
		/// file and report the new status.
		/// </summary>
		/// <param name="uri"></param>
		void RefreshStatus(Uri uri);

		/// <summary>
		/// Refreshes the status of several files at once.
		/// </summary>
		void RefreshStatus(IEnumerable<Uri> uris);

		/// <summary>
		/// Gets whether files may be checked in through this service.
		/// </summary>
		bool AllowCheckIn { get; }
	}

	/// <summary>
	/// The states files can be observed in with a source control software.
	/// </summary>
	public enum SourceControlStatus
	{
		/// <summary>
		/// The current default state; or unset state.
		/// </summary>
		None,
		/// <summary>
		/// A stand-alone file that is not controlled by a source control software.
		/// </summary>
		NotControlled,
		/// <summary>
		/// A file that has been checked in as part of a repository.
		/// </summary>
		CheckedIn,
		/// <summary>
		/// A file have been checked out of a repository in become edit-able.
		/// </summary>
		Edit,
		/// <summary>
		/// A file that is about to be added to the repository's version.
		/// </summary>
		Add,
		/// <summary>
		/// A file that is about to be deleted from the repository's version.
		/// </summary>
		Delete,
		CheckedOut,
		Added,
		Deleted,
		Unknown,
		// the states the object editor (065) asks for: not in the depot, in the depot and not
		// opened, older than the depot's head, not on disk
		NotChecked,
		Tracked,
		OutOfDate,
		DoesNotExist,
		NotManaged,
		Locked,
		ModifyConflict,
		/// <summary>
		/// A file that another user has checked out.
		/// </summary>
		CheckedOutOther,
		/// <summary>
		/// A file that another user has checked in since it was synced (checked in by someone else).
		/// </summary>
		CheckedInOther,
	}
}
