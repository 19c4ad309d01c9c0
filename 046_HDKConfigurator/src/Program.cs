/*
 * Sets the invariant culture, initialises the file utilities and English localisation, then loads
 * HomeToolsConfig.xml from the tools root's config folder into an HDKConfiguration. HdkRoot is set
 * to the tools root, and the configuration and its file path are handed to ConfigurationForm,
 * which runs as the main window.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Home.Core;
using Home.Core.FileUtils;
using Localisation;

namespace HDKConfigurator
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main( string[] args )
		{
			Home.Core.Config.SetInvariantCulture();
			Home.Core.FileUtils.Primer.Initialise();
			string hdkconfigLocFile = Path.Combine( PathUtils.GetToolsRoot(), "config/HDKConfigurator_Localisation.xml" );
			Localisation.Localiser.Init( hdkconfigLocFile, "en-GB" );
			
			string tempDest = null;

			tempDest = CopyUtils.CombinePaths( PathUtils.GetToolsRoot(), "/config/HomeToolsConfig.xml" );
			tempDest = PathUtils.GetNormalizedPath( tempDest );

			// load the config file from disk
			FileStream fs = new FileStream( tempDest, FileMode.Open, FileAccess.Read );

			HDKConfiguration cfg = new HDKConfiguration( fs );
			// The stream can be closed here because the constructor has already loaded the whole
			// document.
			fs.Close();

			cfg.HdkRoot = PathUtils.GetToolsRoot();

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );
			ConfigurationForm cf = new ConfigurationForm();
			cf.HdkCfg = cfg;
			cf.HdkSource = tempDest;
			Application.Run( cf );
		}
	}
}
