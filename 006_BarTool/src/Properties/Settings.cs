/*
 * Stores the user's list of recently opened archives in the per-user settings, through one shared
 * instance wrapped by Synchronized.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace BarTool.Properties
{
	/// <summary>The user's settings: the archives opened last, newest first.</summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings ms_Default = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return ms_Default; }
		}

		[UserScopedSetting]
		public StringCollection RecentFiles
		{
			get
			{
				// Created on first read, so callers can add to the list without checking for null.
				if (this["RecentFiles"] == null)
					this["RecentFiles"] = new StringCollection();
				return (StringCollection)this["RecentFiles"];
			}
			set { this["RecentFiles"] = value; }
		}
	}
}
