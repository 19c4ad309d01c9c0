using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;

using Path = System.IO.Path;

using ICSharpCode.SharpZipLib.Zip;
using ProcessUtils;
using Home.BAR;
using System.Xml;

namespace AssetPackager
{
	/// <summary>
	/// Base for packagers: derived classes fill m_Assets in FindAssets and may add extra files in
	/// HandleNonBarAssets; this class stages, archives and zips them.
	/// </summary>
	public abstract class AssetPackager
	{

		#region public interface

		#region Events

		public event OnAssetFindCompletedDelegate OnAssetFindCompleted;
		public event OnAssetFindProgressDelegate  OnAssetFindProgress;

		public event OnAssetFindCompletedDelegate OnArchiveCompleted;
		public event OnAssetFindProgressDelegate  OnArchiveProgress;

		protected virtual void FireAssetFindComplete(object state)
		{
			if (OnAssetFindCompleted != null)
			{
				OnAssetFindCompleted();
			}
		}

		protected virtual void FireAssetFindProgress(object state)
		{
			if (OnAssetFindProgress != null)
			{
				string msg = (string)state;
				OnAssetFindProgress(msg);
			}
		}

		protected virtual void FireArchiveWriteComplete(object state)
		{
			if (OnArchiveCompleted != null)
			{
				OnArchiveCompleted();
			}
		}

		protected virtual void FireArchiveWriteProgress(object state)
		{
			if (OnArchiveProgress != null)
			{
				OnArchiveProgress((string)state);
			}
		}

		#endregion

		#region Properties

		public Options Options { get { return m_Options; } set { m_Options = value; } }
		public List<Asset> Assets { get { return m_Assets; } }
		public List<string> SourceAssets { get { return m_SourceAssets; } }
		public string InputPath { get { return m_InPath; } }

		public List<AssetProcessor> Processors
		{
			get { return m_Processors; }
			set { m_Processors = value; }
		}

		#endregion

		#region Constructors

		public AssetPackager(string sourceAsset, string resourceRoot)
		{
			m_InPath = sourceAsset;
			m_DescriptionFile = null;
			m_Options = new Options();
			m_Assets = new List<Asset>();
			Options.ResourceRoot = resourceRoot;
			Options.PackageMethod = PackageMethod.Single;
			m_Processors = new List<AssetProcessor>();
			// The texture converter sits beside this program, as the archiver does.
			DDSToGTFAssetProcessor gtfProcessor = new DDSToGTFAssetProcessor();
			gtfProcessor.AddOption("toolpath", Path.Combine(Path.GetDirectoryName(typeof(AssetPackager).Assembly.Location), "ddstogtf.exe"));
			m_Processors.Add(gtfProcessor);
		}
		#endregion

		#region Methods

		public virtual void FindAssetsAsync()
		{
			// create async operations for progress and completion events
			m_AsyncOpWorkFind = AsyncOperationManager.CreateOperation(null);
			m_AsyncOpProgressFind = AsyncOperationManager.CreateOperation(null);

			// Start the asynchronous operation.
			FindAssetsAsyncDelegate FindDelegate = new FindAssetsAsyncDelegate(FindAssets);
			// FindAssets runs on a thread-pool thread; the delegate itself is passed as state so
			// the callback can call EndInvoke on it.
			FindDelegate.BeginInvoke(new AsyncCallback(OnFindAssetsComplete), FindDelegate);
		}

		#region Callbacks

		private void OnFindAssetsComplete(IAsyncResult ar)
		{
			FindAssetsAsyncDelegate theDelegate = (FindAssetsAsyncDelegate)ar.AsyncState;
			// EndInvoke rethrows any exception thrown by FindAssets; it is reported as a progress
			// message and the completion events below are still posted.
			try
			{
				theDelegate.EndInvoke(ar);
			}
			catch (Exception e)
			{
				OnFindAssetsProgress("Error: " + e.Message);
			}

			// PostOperationCompleted marshals onto the synchronization context captured when the
			// operation was created. After it, the operation accepts no more posts, so the fields
			// are cleared.
			m_AsyncOpWorkFind.PostOperationCompleted(FireAssetFindComplete, null);
			m_AsyncOpProgressFind.PostOperationCompleted(FireAssetFindProgress, string.Empty);

			m_AsyncOpWorkFind = null;
			m_AsyncOpProgressFind = null;
		}

		internal void OnFindAssetsProgress(string msg)
		{
			if (msg != null)
			{
				try
				{
					// A synchronous FindAssets (no operation) tells the handlers directly.
					if (m_AsyncOpProgressFind == null) FireAssetFindProgress(msg); else m_AsyncOpProgressFind.Post(FireAssetFindProgress, msg);
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
		}

		#endregion

		private void OnArchiveComplete(IAsyncResult ar)
		{
			WriteArchiveAsyncDelegate theDelegate = (WriteArchiveAsyncDelegate)ar.AsyncState;
			try
			{
				theDelegate.EndInvoke(ar);
			}
			catch (Exception e)
			{
				OnArchiveWriteProgress("Error: " + e.Message);
			}

			m_AsyncOpWorkWrite.PostOperationCompleted(FireArchiveWriteComplete, null);
			m_AsyncOpProgressWrite.PostOperationCompleted(FireArchiveWriteProgress, string.Empty);

			m_AsyncOpWorkWrite = null;
			m_AsyncOpProgressWrite = null;
		}

		/// <summary>
		/// Passes in progress messages from the write operation to event handlers
		/// </summary>
		/// <param name="msg">message to pass</param>
		internal void OnArchiveWriteProgress(string msg)
		{
			if (msg != null)
			{
				try
				{
					if (m_AsyncOpProgressWrite == null) FireArchiveWriteProgress(msg); else m_AsyncOpProgressWrite.Post(FireArchiveWriteProgress, msg);
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
		}

		public virtual void WriteArchiveAsync(string archivePath)
		{
			m_AsyncOpWorkWrite = AsyncOperationManager.CreateOperation(null);
			m_AsyncOpProgressWrite = AsyncOperationManager.CreateOperation(null);

			WriteArchiveAsyncDelegate WriteArchiveDelegate = new WriteArchiveAsyncDelegate(WriteArchive);
			WriteArchiveDelegate.BeginInvoke(archivePath, new AsyncCallback(OnArchiveComplete), WriteArchiveDelegate);
		}

		// these operations are to be customized by the derived classes of this abstract base
		public virtual void FindAssets() { }

		public virtual void HandleNonBarAssets(string archiveDir, Manifest manifest, ZipFile zip) { }

		/// <summary>
		/// Packs the found assets into BAR files, writes the manifest and optionally a zip file
		/// </summary>
		/// <param name="destPath">Destination directory for the generated files</param>
		public virtual void WriteArchive(string destPath)
		{
			if (!Directory.Exists(destPath))
			{
				throw new DirectoryNotFoundException("Destination directory doesn't exist. " + destPath);
			}

			// The zip is named after the input script, e.g. destination C:\out and input
			// scripts\level1.txt give C:\out\level1.zip.
			string zipDir = string.IsNullOrEmpty(Options.ZipOutputDirectory) ? destPath : Options.ZipOutputDirectory;
			string zipPath = string.Format(@"{0}\{1}.zip", zipDir, Path.GetFileNameWithoutExtension(m_InPath));
			ZipFile zip = null;

			if (Options.CreateZip)
			{
				Directory.CreateDirectory(zipDir);
				// Any earlier zip is deleted so the new one starts with no stale entries.
				if (File.Exists(zipPath))
				{
					File.Delete(zipPath);
				}
				zip = ZipFile.Create(zipPath);
			}

			try
			{
				Manifest manifest = new Manifest(Utils.GetBuildRelativePath(m_InPath, Options.ResourceRoot));
				manifest.ResourceRoot = Options.ResourceRoot;

				// Update resource id in each asset
				// Wrap in try/catch block to allow continuation of this operation in the event that a
				// resource id cannot be found for one or more referenced assets.
				try
				{
					// A missing file aborts the whole write through the outer catch. Any other
					// failure is only reported as a warning, and packing continues.
					manifest.AddAllAssets(m_Assets);
				}
				catch (FileNotFoundException e)
				{
					throw e;
				}
				catch (Exception exception)
				{
					OnArchiveWriteProgress(string.Format("Warning: {0}", exception.Message));
				}

				List<Asset> bundledAssets = new List<Asset>();
				bundledAssets.AddRange(m_Assets);

				string mainBar = null;
				string barMap = null;

				if (Options.CreateZip)
				{
					zip.BeginUpdate();

					// clear the zip file
					foreach (ZipEntry entry in zip)
					{
						zip.Delete(entry);
					}
				}

				// find the source assets
				if (Options.AddSource)
				{
					try
					{
						FindSourceAssetPaths();
					}
					catch (PackagerFileNotFoundException e)
					{
						// Converted so a missing source file is treated like a missing asset: the
						// outer catch reports it and removes the partial zip.
						throw new FileNotFoundException(e.Message);
					}
					catch (Exception e)
					{
						OnArchiveWriteProgress(string.Format("Warning: {0}", e.Message));
					}
				}

				// the assets chosen for BARs of their own leave the main one
				List<Asset> individualAssets = bundledAssets.FindAll(a => Options.PackageMethod == PackageMethod.eIndividualBars && Options.IndividualBarSource.Contains(Path.GetFileName(a.Path).ToLower()));
				bundledAssets.RemoveAll(individualAssets.Contains);

				AssetSorter assetSorter = new AssetSorter();
				// Sorting happens on the original names, before processors may rename files. That
				// is why the renames below wait until every processor has run.
				assetSorter.Sort(bundledAssets);

				string assetTempFolder = Path.Combine(destPath, "Temp");
				// Empties and refills the Temp staging folder. Every BAR below reads its files
				// relative to this folder.
				PrepareAssets(assetTempFolder, m_Assets);
				if (Options.PackageMethod == PackageMethod.Single || Options.PackageMethod == PackageMethod.eIndividualBars)
				{
					// By foregoing the names within the archive the BAR we can find a file quickly
					// given the hash and it's faster to compare hashes than actual filenames.

					List<string> allAssets = assetSorter.GetAllAssets();
					List<AssetProcessor.Record> assetPairings = new List<AssetProcessor.Record>();

					if (Options.RunProcessors)
					{
						// run through the registered post processors; the asset names are
						// relative to the staging folder, so they run in it
						string currentDir = Environment.CurrentDirectory;
						Environment.CurrentDirectory = assetTempFolder;
						foreach (AssetProcessor processor in m_Processors)
						{
							processor.DoIt(allAssets);
							assetPairings.AddRange(processor.Records);
						}
						Environment.CurrentDirectory = currentDir;

						// rename any asset in the bundle if needed (audio mostly).
						// MUST be done after all processors have completed so that we're ensured
						// the name doesn't change during the process.  This is needed for the
						// sorting done above that happens BEFORE the processors are applied.
						foreach (AssetProcessor.Record record in assetPairings)
						{
							// Each record's input name must be in allAssets. The manifest entry is
							// renamed too, so it matches the file that ends up in the BAR.
							int index = allAssets.IndexOf(record.In);
							allAssets[index] = record.Out;
							ManifestFileEntry entry = manifest.FindEntry(record.In);
							if (entry != null)
							{
								entry.Name = record.Out;
							}
						}
					}

					// The map is expected beside the BAR, with the same base name and a .map
					// extension.
					barMap = destPath + @"\" + Path.GetFileNameWithoutExtension(m_InPath) + ".map";

					if (Options.UseJavaArchiver)
					{
						mainBar = CreateBarWithNameOldStyle(destPath, Path.GetFileNameWithoutExtension(m_InPath), allAssets, assetTempFolder);
					}
					else
					{
						mainBar = CreateBarWithName(destPath, Path.GetFileNameWithoutExtension(m_InPath), allAssets, assetTempFolder);
					}

					if (Options.CreateZip)
					{
						OnArchiveWriteProgress("Adding BAR to zip");
						zip.Add(new FileDataSource(mainBar), Path.GetFileName(mainBar));
						zip.Add(new FileDataSource(barMap),  Path.GetFileName(barMap));
						// The description file is handled only in single-BAR mode, and it records
						// this one BAR's name and size.
						HandleDescriptionFile(destPath, manifest, zip, mainBar);
					}
					else
					{
						HandleDescriptionFile(destPath, manifest, null, mainBar);
					}

					foreach (Asset asset in individualAssets)
					{
						AssetSorter individualSorter = new AssetSorter();
						individualSorter.Sort(new List<Asset> { asset });
						string individualBar = CreateBarWithName(destPath, Path.GetFileNameWithoutExtension(asset.Path), individualSorter.GetAllAssets(), assetTempFolder);
						if (Options.CreateZip)
						{
							zip.Add(new FileDataSource(individualBar), Path.GetFileName(individualBar));
							zip.Add(new FileDataSource(individualBar.Replace(".BAR", ".map")), Path.GetFileName(individualBar.Replace(".BAR", ".map")));
						}
					}
				}
				else
				{
					if (Options.PackageMethod == PackageMethod.Multiple)
					{
						// Create a BAR for each registered asset type
						foreach (string type in assetSorter.RegisteredTypes)
						{
							mainBar = CreateBarWithName(destPath, Path.GetFileNameWithoutExtension(m_InPath) + "_" + type,  assetSorter.GetAssets(type), assetTempFolder);
							// Replace is case-sensitive; it matches because CreateBarWithName
							// always names its file with an upper-case .BAR extension.
							barMap = mainBar.Replace(".BAR", ".map");

							OnArchiveWriteProgress("Adding " + type + " BAR to zip");
							if (Options.CreateZip)
							{
								zip.Add(new FileDataSource(mainBar), Path.GetFileName(mainBar));
								zip.Add(new FileDataSource(barMap),  Path.GetFileName(barMap));
							}
						}
					}
					else if (Options.PackageMethod == PackageMethod.Dual)
					{
						List<string> nonBinaryAssets = new List<string>();
						List<string> binaryAssets = new List<string>();
						foreach (string type in assetSorter.RegisteredTypes)
						{
							// Only the "misc" type counts as non-binary. Every other registered
							// type goes into the binary BAR.
							if (type == "misc")
							{
								nonBinaryAssets.AddRange(assetSorter.GetAssets(type));
							}
							else
							{
								binaryAssets.AddRange(assetSorter.GetAssets(type));
							}
						}

						// pack up the non-binary assets
						mainBar = CreateBarWithName(destPath, Path.GetFileNameWithoutExtension(m_InPath) + "_nonbinary", nonBinaryAssets, assetTempFolder);
						barMap = mainBar.Replace(".BAR", ".map");
						if (Options.CreateZip)
						{
							OnArchiveWriteProgress("Adding non-binary BAR to zip");
							zip.Add(new FileDataSource(mainBar), Path.GetFileName(mainBar));
							zip.Add(new FileDataSource(barMap), Path.GetFileName(barMap));
						}

						// pack up the binary assets
						mainBar = CreateBarWithName(destPath, Path.GetFileNameWithoutExtension(m_InPath) + "_binary", binaryAssets, assetTempFolder);
						barMap = mainBar.Replace(".BAR", ".map");
						if (Options.CreateZip)
						{
							OnArchiveWriteProgress("Adding binary BAR to zip");
							zip.Add(new FileDataSource(mainBar), Path.GetFileName(mainBar));
							zip.Add(new FileDataSource(barMap), Path.GetFileName(barMap));
						}
					}
				}

				// Clean up the surviving bar file name for the manifest
				if (mainBar != null)
				{
					// In Multiple and Dual mode mainBar holds only the last BAR created (the
					// binary one in Dual), so the manifest names that one.
					manifest.BARFile = mainBar;
				}

				if (Options.AddSource)
				{
					foreach (string asset in m_SourceAssets)
					{
						manifest.AddNonAsset(asset);
					}
				}


				manifest.AddNonAsset(mainBar);
				manifest.AddNonAsset(barMap);

				HandleNonBarAssets(destPath, manifest, zip);

				OnArchiveWriteProgress("Creating manifest file");

				string manifestPath = string.Format(@"{0}\{1}.manifest", destPath, Path.GetFileNameWithoutExtension(m_InPath));
				manifest.Write(manifestPath);

				OnArchiveWriteProgress("Adding manifest file to archive");

				if (Options.CreateZip)
				{
					zip.Add(new FileDataSource(manifestPath), Path.GetFileName(manifestPath));

					if (Options.AddSource)
					{
						foreach (string s in m_SourceAssets)
						{
							zip.Add(new FileDataSource(s), Path.GetFileName(s));
						}
					}

					OnArchiveWriteProgress("Writing zip contents");

					// CommitUpdate is when SharpZipLib reads every added FileDataSource, so all
					// those files must still exist at this point.
					zip.CommitUpdate();
					zip.Close();

					if (!string.IsNullOrEmpty(Options.ZipCopyDirectory))
					{
						Directory.CreateDirectory(Options.ZipCopyDirectory);
						File.Copy(zipPath, Path.Combine(Options.ZipCopyDirectory, Path.GetFileName(zipPath)), true);
					}
				}

				// remove the temp directory
				if (Options.CleanUpFiles)
				{
					if (Directory.Exists(assetTempFolder))
					{
						Directory.Delete(assetTempFolder, true);
					}

					// remove the original script file
					string fileName = Path.GetFileNameWithoutExtension(m_InPath);

					// In old-style mode, CreateBarWithNameOldStyle writes its file list as
					// dest\name.txt, so this also removes that list.
					string scriptFileToRemove = Path.Combine(destPath, fileName + ".txt");
					if (File.Exists(scriptFileToRemove))
					{
						File.Delete(scriptFileToRemove);
					}
				}

				OnArchiveWriteProgress("done!");
			}
			catch (Exception exception)
			{
				// Errors are reported only as progress messages and are not rethrown. The
				// completion event still fires, and a partial zip is deleted.
				OnArchiveWriteProgress("Error: " + exception.Message + "\n");
				if (Options.CreateZip)
				{
					zip.Close();
					File.Delete(zipPath);
				}
			}
		}

		private void FindSourceAssetPaths()
		{
			// Rebuilt on every write, so repeated calls do not pile up paths.
			if (m_SourceAssets == null)
			{
				m_SourceAssets = new List<string>();
			}
			else
			{
				m_SourceAssets.Clear();
			}

			foreach (Asset asset in m_Assets)
			{
				string path = asset.SourceFile;
				if (path != null)
				{
					if (!File.Exists(path))
					{
						throw new PackagerFileNotFoundException(path);
					}
					
					// Several assets may share one source file; each path is kept once so it is
					// zipped once.
					if (!m_SourceAssets.Contains(path))
					{
						m_SourceAssets.Add(path);
					}
				}
			}
		}

		private void HandleDescriptionFile(string archiveDir, Manifest manifest, ZipFile zipFile, string barFile)
		{
			if (m_DescriptionFile != null && File.Exists(m_DescriptionFile))
			{
				// The rewritten description file goes into the destination folder under its
				// original file name.
				string sdcDest = Path.Combine(archiveDir, Path.GetFileName(m_DescriptionFile));

				XmlDocument doc = new XmlDocument();
				doc.Load(m_DescriptionFile);

				// Load the description file, process it based on the resource root, and save it
				// to the destination lico folder. Then iterate over the newly created textures list
				// and copy the textures to the lico folder. The textures list contains a key
				// mapping of the source path to the destination relative path based on the szc format.
				Dictionary<string, string> textures = ProcessDescriptionFile(doc, sdcDest, barFile);
				doc.Save(sdcDest);

				// Clean out the lico folder of any japanese / chinese variances in the textures before
				// copying over the new versions.
				string[] files = Directory.GetFiles(archiveDir);
				// Every .jpg and .png directly in the destination folder is deleted, not only old
				// thumbnails. The extension check is case-sensitive.
				foreach (string filePath in files)
				{
					if (Path.GetExtension(filePath) == ".jpg" || Path.GetExtension(filePath) == ".png")
					{
						// filePath is already absolute, so Path.Combine returns it unchanged.
						File.Delete(Path.Combine(archiveDir, filePath));
					}
				}

				string buildDir = Path.Combine(Options.ResourceRoot, @"build\");
				foreach (KeyValuePair<string, string> pair in textures)
				{
					// Make sure we're ONLY copying assets out of the build dir and not out of globals
					if (pair.Key.StartsWith("[BUILD_ROOT]"))
					{
						// "[BUILD_ROOT]" is swapped for the build folder under the resource root
						// to get the real source file.
						string sourcePath = pair.Key.Replace("[BUILD_ROOT]", buildDir);
						string destPath = Path.Combine(archiveDir, pair.Value);

						File.Copy(sourcePath, destPath, true);
						// Clears read-only and other attributes copied from the source, so the
						// next run can overwrite or delete the file.
						File.SetAttributes(destPath, FileAttributes.Normal);
						if (zipFile != null)
						{
							zipFile.Add(new FileDataSource(destPath), Path.GetFileName(destPath));
							manifest.AddNonAsset(destPath);
						}
					}
				}

				// If a zip file exists, add the sdc path above to the zip so that it will be included
				// in the final distribution image, and add it as a new non asset path for the manifest
				if (zipFile != null)
				{
					zipFile.Add(new FileDataSource(sdcDest), Path.GetFileName(sdcDest));
					manifest.AddNonAsset(sdcDest);
				}
			}
		}

		private Dictionary<string, string> ProcessDescriptionFile(XmlDocument doc, string dest, string barFile)
		{
			Dictionary<string, string> tags = new Dictionary<string, string>();
			Dictionary<string, string> textures = new Dictionary<string, string>();

			// Two layouts are accepted: an upper-case root "XML" with a REGION attribute on each
			// language, or lower-case tags with a "type" attribute.
			if (doc.DocumentElement.Name == "XML")
			{
				if (doc.DocumentElement.SelectSingleNode("VERSION") != null)
				{
					// A VERSION child marks the old format, which is rejected outright.
					throw new Exception("This packager does not support old style SDC files. Please re-created the SDC file with the latest Scene Editor");
				}

				tags.Add("language", "LANGUAGE");
				tags.Add("version", "SDC_VERSION");
				tags.Add("maker_image", "MAKER_IMAGE");
				tags.Add("small_image", "SMALL_IMAGE");
				tags.Add("large_image", "LARGE_IMAGE");

				foreach (XmlNode languageNode in doc.DocumentElement.GetElementsByTagName(tags["language"]))
				{
					string region = languageNode.Attributes["REGION"].Value;
					XmlElement languageElement = languageNode as XmlElement;

					// add the archive entry with its size if the language has none yet
					if (languageElement.SelectSingleNode("ARCHIVES") == null)
					{
						XmlElement archives = doc.CreateElement("ARCHIVES");
						XmlElement archive = doc.CreateElement("ARCHIVE");
						// Size in bytes of the BAR on disk, so the BAR must already be written.
						long length = new FileInfo(barFile).Length;
						XmlAttribute sizeAttribute = doc.CreateAttribute("size");
						sizeAttribute.Value = length.ToString();
						XmlText nameText = doc.CreateTextNode(Path.GetFileName(barFile));
						archive.Attributes.Append(sizeAttribute);
						archive.AppendChild(nameText);
						archives.AppendChild(archive);
						languageElement.AppendChild(archives);
					}

					ProcessImages(languageElement, tags, region, textures);
				}

				doc.Save(dest);
				return textures;
			}

			tags.Add("language", "language");
			tags.Add("version", "version");
			tags.Add("maker_image", "maker_image");
			tags.Add("small_image", "small_image");
			tags.Add("large_image", "large_image");

			foreach (XmlNode languageNode in doc.DocumentElement.GetElementsByTagName(tags["language"]))
			{
				string region = languageNode.Attributes["type"].Value;
				XmlElement languageElement = languageNode as XmlElement;

				ProcessImages(languageElement, tags, region, textures);
			}

			return textures;
		}

		private void ProcessImages(XmlElement languageElement, Dictionary<string, string> tags, string region, Dictionary<string, string> textures)
		{
			ProcessImage(languageElement, tags["maker_image"], "maker", region, textures);
			ProcessImage(languageElement, tags["small_image"], "small", region, textures);
			ProcessImage(languageElement, tags["large_image"], "large", region, textures);
		}

		/// <summary>
		/// Maps an image that lives in the build root to a thumbnail name and rewrites the
		/// element to point at the thumbnail root.
		/// </summary>
		private void ProcessImage(XmlElement languageElement, string tagName, string imageName, string region, Dictionary<string, string> textures)
		{
			XmlNodeList images = languageElement.GetElementsByTagName(tagName);
			if (images.Count > 0)
			{
				string imagePath = "";
				if (images[0].FirstChild != null)
				{
					imagePath = images[0].FirstChild.Value;
				}

				// Only images under the build root are mapped; other paths stay untouched.
				if (imagePath.StartsWith(BuildRootTag))
				{
					if (!textures.ContainsKey(imagePath))
					{
						// The first image of a kind gets a plain name such as "small.png". If a
						// different path already took that name, the region is prefixed, e.g.
						// "jp_small.png". The same source path always reuses its first name.
						string thumbnailName = imageName + Path.GetExtension(imagePath);
						if (textures.ContainsValue(thumbnailName))
						{
							thumbnailName = region + "_" + imageName + Path.GetExtension(imagePath);
						}
						textures.Add(imagePath, thumbnailName);
						images[0].FirstChild.Value = ThumbnailRootTag + thumbnailName;
					}
					else
					{
						images[0].FirstChild.Value = ThumbnailRootTag + textures[imagePath];
					}
				}
			}
		}

		private void PrepareAssets(string dir, List<Asset> assets)
		{
			// The staging folder is recreated from scratch so files from a previous run cannot end
			// up in a BAR.
			if (Directory.Exists(dir))
			{
				Directory.Delete(dir, true);
			}
			Directory.CreateDirectory(dir);

			string resRoot = Path.Combine(Options.ResourceRoot, "build/");
			string src = string.Empty;
			string dst = string.Empty;

			// copy each registered asset to a temporary location that will then be packed into a 
			// sensible location in the distribution file. Accounts for archivedAssets containing 
			// multiple registered assets.
			foreach (Asset topAsset in assets)
			{
				src = Path.Combine(resRoot, topAsset.Path);
				// Files are staged under their in-game path, which becomes their path inside the
				// BAR.
				dst = Path.Combine(dir, topAsset.InGamePath);
				CopyAsset(src, dst);

				// check for children
				if (topAsset.HasChildren())
				{
					foreach (Asset asset in topAsset.Children)
					{
						src = Path.Combine(resRoot, asset.Path);
						dst = Path.Combine(dir, asset.InGamePath);
						CopyAsset(src, dst);
					}
				}
			}
		}

		/// <summary>
		/// Copy statement wrapped with logic to make sure that the directories exist before the
		/// copy, and, remove the read only flag assuming it's set, after copying
		/// </summary>
		/// <param name="src">Source file</param>
		/// <param name="dst">Destination file</param>
		private void CopyAsset(string src, string dst)
		{
			if (!Directory.Exists(Path.GetDirectoryName(dst)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(dst));
			}

			try
			{
				File.Copy(src, dst, true);
				FileAttributes attr = File.GetAttributes(dst);
				// Read-only is cleared so the recursive delete of the staging folder during
				// cleanup can remove the copy.
				File.SetAttributes(dst, attr & ~FileAttributes.ReadOnly);
			}
			catch (FileNotFoundException)
			{

			}
		}

		private string CreateBarWithName(string outPath, string BARname, List<string> fileList)
		{
			string resRoot = Path.Combine(Options.ResourceRoot, "build\\");
			return CreateBarWithName(outPath, BARname, fileList, resRoot);
		}

		/// <summary>
		/// Create a BAR with the given BARname from the files in fileList using the java archiver.
		/// The created BAR file will be in outPath.
		/// </summary>
		/// <param name="outPath"></param>
		/// <param name="BARname"></param>
		/// <param name="fileList"></param>
		/// <param name="workingDir"></param>
		/// <returns></returns>
		private string CreateBarWithNameOldStyle(string outPath, string BARname, List<string> fileList, string workingDir)
		{
			string txtFilename = String.Format(@"{0}\{1}.txt", outPath, BARname);
			string barFilename = String.Format(@"{0}\{1}.BAR", outPath, BARname);

			// Create list of filenames as a .txt file
			TextWriter sw = File.CreateText(txtFilename);
			foreach (string file in fileList)
			{
				sw.WriteLine(file);
			}
			sw.Close();

			//  Run the java program with arguments that says ok to bla bla and give script filename
			OnArchiveWriteProgress("Creating BAR " + barFilename);

			// Determine where the jaba archiver is located, though it should be sitting in the same dir as this program.
			string barCreationProgLoc = Options.ArchiverPath;

			StringBuilder argBuilder = new StringBuilder();
			argBuilder.AppendFormat("-jar \"{0}\" -v -p2", barCreationProgLoc);
			// The id comes from the runtime string hash of the script's file name. It can differ
			// between 32-bit and 64-bit processes.
			argBuilder.AppendFormat(" -i{0}", Path.GetFileName(m_InPath).GetHashCode());
			argBuilder.AppendFormat(" -m\"{0}\\{1}.map\"", outPath, BARname);
			argBuilder.AppendFormat(" \"{0}\"", txtFilename);
			argBuilder.AppendFormat(" \"{0}\"", barFilename);

			ProcessRunner procRunner = new ProcessRunner("java.exe", argBuilder.ToString());
			procRunner.OnStandardOutMsgReceived += new ProcessRunner.ProcessOutputMessageDelegate(procRunner_OnStandardOutMsgReceived);
			procRunner.OnStandardErrMsgReceived += new ProcessRunner.ProcessOutputMessageDelegate(procRunner_OnStandardErrMsgReceived);

			// change args to include correct paths and loop through here
			string currentDir = Environment.CurrentDirectory;
			// The archiver resolves the relative names in the list file against the working
			// directory. CurrentDirectory is process-wide and is restored afterwards.
			Environment.CurrentDirectory = workingDir;

			try
			{
				procRunner.Run();
			}
			catch (Exception e)
			{
				// A failed archiver run is only logged. The BAR path is returned even if no file
				// was written.
				Console.WriteLine(e.Message);
			}

			Environment.CurrentDirectory = currentDir;

			return barFilename;
		}

		/// <summary>
		/// Create a BAR with the given BARname from the files in fileList.
		/// The created BAR file will be in outPath.
		/// </summary>
		/// <param name="outPath"></param>
		/// <param name="BARname"></param>
		/// <param name="fileList"></param>
		/// <param name="workingDir"></param>
		/// <returns></returns>
		private string CreateBarWithName(string outPath, string BARname, List<string> fileList, string workingDir)
		{
			string barFilename = String.Format(@"{0}\{1}.BAR", outPath, BARname);
			// workingDir is the archive root, so entries are stored relative to the staging
			// folder.
			BARArchive archive = new BARArchive(barFilename, workingDir);
			archive.OnMessage += new BARArchive.BARMessageDelegate(OnBARMsgReceived);
			archive.BeginUpdate();

			// for each file path in the file list, normalize the path to the given workingDir
			// (the temporary folder containing all the files we want to add), and add the new
			// local path to the archive.
			foreach (string file in fileList)
			{
				string path = Path.Combine(workingDir, file);
				try
				{
					archive.AddFile(path);
				}
				catch (Exception e)
				{
					throw e;
				}
			}

			// EndUpdate comes before Save so all added files are in the archive when it is
			// written.
			archive.EndUpdate();
			archive.Save();

			return barFilename;
		}

		private void OnBARMsgReceived(object sender, BARMessageEventArgs args)
		{
			OnArchiveWriteProgress(args.Message);
		}

		private void procRunner_OnStandardErrMsgReceived(string msg)
		{
			OnArchiveWriteProgress(msg);
		}

		private void procRunner_OnStandardOutMsgReceived(string msg)
		{
			OnArchiveWriteProgress(msg);
		}

		private string CreateMainBar(string outPath, List<string> fileList)
		{
			return CreateBarWithName(outPath, Path.GetFileNameWithoutExtension(m_InPath), fileList);
		}

		#endregion

		#endregion

		#region data

		#region m_Assets

		private const string BuildRootTag = "[BUILD_ROOT]";

		private const string ThumbnailRootTag = "[THUMBNAIL_ROOT]";

		protected string m_InPath;

		protected string m_DescriptionFile;

		protected List<Asset> m_Assets;

		protected List<string> m_SourceAssets;

		protected delegate void FindAssetsAsyncDelegate();

		/// <summary>
		/// This object relates events to this class back with the app main thread
		/// </summary>
		protected AsyncOperation m_AsyncOpWorkFind;

		/// <summary>
		/// This object relates events to this class back with the app main thread
		/// </summary>
		protected AsyncOperation m_AsyncOpProgressFind;


		protected delegate void WriteArchiveAsyncDelegate(string outDir);
		/// <summary>
		/// This object relates events to this class back with the app main thread
		/// </summary>
		protected AsyncOperation m_AsyncOpWorkWrite;

		/// <summary>
		/// This object relates events to this class back with the app main thread
		/// </summary>
		protected AsyncOperation m_AsyncOpProgressWrite;

		private List<AssetProcessor> m_Processors;

		private Options m_Options;

		#endregion

		#endregion
	}
}
