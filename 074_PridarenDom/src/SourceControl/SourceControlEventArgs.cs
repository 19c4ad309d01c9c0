using System;

namespace Pridaren.Dom.Editors
{
	/// <summary>
	/// Arguments used when an ISourceControlService's collection's SourceControlStatus changes.
	/// </summary>
	public class SourceControlEventArgs : EventArgs
	{
		/// <summary>
		/// The URI that has changed.
		/// </summary>
		public readonly Uri Uri;

		/// <summary>
		/// The new SourceControlStatus.
		/// </summary>
		public readonly SourceControlStatus Status;

		/// <summary>
		/// Create the event arguments.
		/// </summary>
		/// <param name="uri">URI that has changed status.</param>
		/// <param name="status">New status of URI.</param>
		public SourceControlEventArgs(Uri uri, SourceControlStatus status)
		{
			// Both fields are readonly, so handlers receive a fixed snapshot of the URI and the
			// status that was reported.
			Uri = uri;
			Status = status;
		}
	}
}
