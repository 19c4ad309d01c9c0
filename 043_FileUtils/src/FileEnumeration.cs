/*
 * Walks directories with caller-supplied callbacks, stopping as soon as a callback returns false
 * and reporting whether a file or a directory callback stopped it. WalkDirectory goes depth-first:
 * the directory callback runs first, then the callback for each of its files, then each
 * subdirectory is walked the same way. BackOut visits the start directory and its files, then each
 * ancestor in turn through Parent. Overloads that omit a callback substitute a shared no-op that
 * always returns true.
 */
using System.IO;

namespace Home.Core.FileUtils
{
	/// <summary>
	/// Encapsulate a file enumeration walker.
	/// </summary>
	public class FileEnumeration
	{
		/// <summary>
		/// Outcome of a walk; AllProcessed means no callback returned false.
		/// </summary>
		public enum EndTerm
		{
			FileProcessSignalledFalse,
			DirectoryProcessSignalledFalse,
			AllProcessed,
		};

		/// <summary>
		/// Returning false stops the whole walk, not just the current branch.
		/// </summary>
		public delegate bool ProcessDirectory(DirectoryInfo fileinfo);

		/// <summary>
		/// Define a delegate type for processing each file.
		/// </summary>
		public delegate bool ProcessFile(FileInfo fileinfo);

		/// <summary>
		/// Shared no-op callbacks used by overloads, so the full methods never need a null check on
		/// fnFl or fnDir.
		/// </summary>
		private static ProcessDirectory noDirectoryProcessor = new ProcessDirectory(NullDirectoryProcess);
		private static ProcessFile noFileProcessor = new ProcessFile(NullFileProcess);

		protected static bool NullDirectoryProcess(DirectoryInfo di) { return true; }
		protected static bool NullFileProcess(FileInfo fi) { return true; }

		#region Walk the directory structure
		public static EndTerm WalkDirectory(string directory, ProcessFile fnFl)
		{
			return WalkDirectory(directory, fnFl, noDirectoryProcessor);
		}

		public static EndTerm WalkDirectory(DirectoryInfo directory, ProcessFile fnFl)
		{
			return WalkDirectory(directory, fnFl, noDirectoryProcessor);
		}

		public static EndTerm WalkDirectory(string directory,
													ProcessFile fnFl,
													ProcessDirectory fnDir)
		{
			return WalkDirectory(new DirectoryInfo(directory), fnFl, fnDir);
		}

		public static EndTerm WalkDirectory(DirectoryInfo directory,
													ProcessDirectory fnDir)
		{
			return WalkDirectory(directory, noFileProcessor, fnDir);
		}

		public static EndTerm WalkDirectory(string directory,
													ProcessDirectory fnDir)
		{
			return WalkDirectory(new DirectoryInfo(directory), noFileProcessor, fnDir);
		}
		/// <summary>
		/// Top level of the entire directory structure search:
		/// note how we recursively call within the routine. We
		/// will invoke the delegate callback as we find each file
		/// </summary>
		public static EndTerm WalkDirectory(DirectoryInfo directory,
													ProcessFile fnFl,
													ProcessDirectory fnDir)
		{
			// A false result here skips this directory's files and its entire subtree.
			bool keepgoing = fnDir(directory);

			if (!keepgoing)
				return EndTerm.DirectoryProcessSignalledFalse;

			foreach (FileInfo fileinfo in directory.GetFiles())
			{
				keepgoing = fnFl(fileinfo);

				if (!keepgoing)
					return EndTerm.FileProcessSignalledFalse;
			}

			// Subdirectories are walked only after every file in this directory has been
			// processed.
			foreach (DirectoryInfo dirInfo in directory.GetDirectories())
			{
				EndTerm t = WalkDirectory(dirInfo, fnFl, fnDir);
				// Any stop signal from a subtree ends the whole walk. For example, if fnFl returns
				// false inside the second of three subdirectories, FileProcessSignalledFalse is
				// returned at every level and the third subdirectory is never visited.
				if (t != EndTerm.AllProcessed)
					return (t);
			}
			return EndTerm.AllProcessed;
		}

		
#endregion

		#region Back out along current path

		public static EndTerm BackOut(string directory, ProcessFile fnFl)
		{
			return BackOut(directory, fnFl, noDirectoryProcessor);
		}

		public static EndTerm BackOut(string directory, ProcessFile fnFl, ProcessDirectory fnDir)
		{
			return BackOut(new DirectoryInfo(directory), fnFl, fnDir);
		}

		public static EndTerm BackOut(DirectoryInfo directory, ProcessFile fnFl)
		{
			return BackOut(directory, fnFl, noDirectoryProcessor);
		}

		public static EndTerm BackOut(DirectoryInfo directory, ProcessDirectory fnDir)
		{
			return BackOut(directory, noFileProcessor,fnDir);
		}

		public static EndTerm BackOut(string directory, ProcessDirectory fnDir)
		{
			return BackOut(new DirectoryInfo(directory), noFileProcessor, fnDir);
		}

		
		/// <summary>
		/// Move upwards until we hit the top of the drive spec
		/// </summary>
		public static EndTerm BackOut(DirectoryInfo directory,
			ProcessFile fnFl, ProcessDirectory fnDir)
		{
			bool keepgoing = fnDir(directory);

			if (!keepgoing)
				return EndTerm.DirectoryProcessSignalledFalse;

			foreach (FileInfo fileinfo in directory.GetFiles())
			{
				keepgoing = fnFl(fileinfo);

				if (!keepgoing)
					return EndTerm.FileProcessSignalledFalse;
			}

			// Exceptions thrown for the starting directory propagate to the caller; only the
			// ancestor chain is guarded.
			try
			{
				return BackOut(directory.Parent, fnFl, fnDir);
			}
			catch
			{
				// Past the root, Parent is null, so fnDir receives null and the following GetFiles
				// throws. That exception, and any other raised while walking ancestors, ends the
				// walk as AllProcessed.
				return EndTerm.AllProcessed;
			}
		}
#endregion

	}


}
