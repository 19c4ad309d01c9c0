/*
 * Event data for BARArchive's events: every form carries the archive's file name, the header form
 * adds the entry count and the message forms add text.
 */
using System;

namespace Home.BAR
{
	public class BAREventArgs : EventArgs
	{
		public BAREventArgs(string fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; private set; }
	}

	public class BARLoadHeaderEventArgs : BAREventArgs
	{
		public BARLoadHeaderEventArgs(string fileName, int fileCount)
			: base(fileName)
		{
			FileCount = fileCount;
		}

		public int FileCount { get; private set; }
	}

	public class BARMessageEventArgs : BAREventArgs
	{
		public BARMessageEventArgs(string fileName, string message)
			: base(fileName)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}

	/// <summary>
	/// Same content as its base; BARArchive raises it for each loaded entry, and LoadAsync raises
	/// it with a failed load's error message.
	/// </summary>
	public class BARLoadProgressEventArgs : BARMessageEventArgs
	{
		public BARLoadProgressEventArgs(string fileName, string message)
			: base(fileName, message)
		{
		}
	}
}
