/*
 * Loads a BAR archive into m_TheBAR, shows its table of contents in listViewFiles, and lets the
 * user add, delete, extract, recompress and view entries. Menu, keyboard and drag handlers call
 * into m_TheBAR, and then RefreshFileView rebuilds the whole list from TableOfContents. Each row's
 * first column holds the entry's hash as eight hex digits, and handlers parse that text back into
 * a HashedFileName to address the entry. Load events from the archive are marshalled onto the UI
 * thread when needed. Recent file paths live in the application settings, which are saved when the
 * form closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Home.BAR;

namespace BarTool
{
	public partial class MainForm : Form
	{
		public MainForm()
		{
			InitializeComponent();
			m_TheBAR = null;
			// Nothing else in this class reads or writes m_FolderHash.
			m_FolderHash = new Hashtable();
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog fd = new OpenFileDialog();
			
			fd.Filter = "BAR Files (*.bar)|*.bar";
			fd.Multiselect = false;
			
			// Only an OK result loads a file, so cancelling the dialog keeps the current archive.
			if ( DialogResult.OK == fd.ShowDialog())
			{
				LoadBar(fd.FileName);
			}			
		}

		/// <summary>
		/// Shared by every handler. It stays null until an archive is loaded or created, and only
		/// the add, map and close paths check for null first.
		/// </summary>
		private BARArchive m_TheBAR;
		
		/// <summary>
		/// The three event handlers are subscribed before LoadAsync so that no early event is
		/// missed. The path goes into the recent list right away, before loading has finished.
		/// </summary>
		private void LoadBar(string fileName)
		{
			m_TheBAR = new BARArchive(fileName, Path.GetDirectoryName(fileName));
			m_TheBAR.OnLoadHeader += OnLoadHeader;
			m_TheBAR.OnLoadComplete += OnLoadComplete;
			m_TheBAR.OnLoadProgress += OnLoadProgress;
			m_TheBAR.LoadAsync();
			AddRecentFile(fileName);
		}

		private void AddRecentFile(string fileName)
		{
			// Removing and then inserting at index 0 moves a path that is already listed to the
			// front instead of listing it twice. For example, [a, b, c] with b added becomes [b,
			// a, c].
			var recent = Properties.Settings.Default.RecentFiles;
			recent.Remove(fileName);
			recent.Insert(0, fileName);
			FillRecentFiles();
		}

		/// <summary>
		/// Rebuilds the submenu from scratch. Each item's text is the full path, which
		/// recentFileItem_Click passes straight to LoadBar.
		/// </summary>
		private void FillRecentFiles()
		{
			recentFilesToolStripMenuItem.DropDownItems.Clear();
			foreach (string fileName in Properties.Settings.Default.RecentFiles)
				recentFilesToolStripMenuItem.DropDownItems.Add(fileName, null, recentFileItem_Click);
		}

		/// <summary>
		/// Sizes the progress bar to the file count from the header, so each later OnLoadProgress
		/// step stands for one file. When called off the UI thread, it queues the same updates with
		/// BeginInvoke, because controls may only be touched on the thread that made them.
		/// </summary>
		private void OnLoadHeader(object sender, BARLoadHeaderEventArgs args)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => {
				                              	toolStripProgressBar.Visible = true;
				                              	toolStripProgressBar.Value = 0;
			                                    toolStripProgressBar.Style = ProgressBarStyle.Continuous;
			                                    toolStripProgressBar.Maximum = args.FileCount;
				}));
			}
			else
			{
				toolStripProgressBar.Visible = true;
				toolStripProgressBar.Value = 0;
				toolStripProgressBar.Maximum = args.FileCount;
			}
		}

		/// <summary>
		/// Shows the message and advances the bar by one Step (1, set in the designer). Refresh
		/// repaints the strip at once.
		/// </summary>
		private void OnLoadProgress(object sender, BARLoadProgressEventArgs args)
		{			
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(() => {
				                              	toolStripStatusMsg.Text = args.Message;
				                              	toolStripProgressBar.PerformStep();
				                              	statusStrip.Refresh();
			}));
			else
			{	
				toolStripStatusMsg.Text = args.Message;
		        toolStripProgressBar.PerformStep();
		        statusStrip.Refresh();	        
			}
		}

		/// <summary>
		/// When loading finishes, it hides the bar, fills the list and enables the output menus.
		/// The work is marshalled with BeginInvoke when needed, because RefreshFileView touches
		/// controls.
		/// </summary>
		private void OnLoadComplete(object sender, BAREventArgs args)
		{			
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => {
				                              	this.Text += " " + args.FileName;
				        toolStripProgressBar.Visible = false;
				        statusStrip.Refresh();
				        RefreshFileView();
				        EnableOutputMenus(true);
				        toolStripStatusMsg.Text = "Ready";
				}));
			}
			else
			{
				this.Text += " " + args.FileName;
		        toolStripProgressBar.Visible = false;
		        statusStrip.Refresh();
		        RefreshFileView();
		        EnableOutputMenus(true);
		        toolStripStatusMsg.Text = "Ready";
			}

		}

		/// <summary>
		/// Clears and refills the list from m_TheBAR.TableOfContents, so it must not run while
		/// m_TheBAR is null.
		/// </summary>
		private void RefreshFileView()
		{
			listViewFiles.Enabled = true;

			toolStripProgressBar.Visible = true;
			toolStripProgressBar.Value = 0;
			toolStripProgressBar.Style = ProgressBarStyle.Blocks;
			// There is one bar step per 100 rows. With 250 entries, Maximum is 2 and steps come at
			// rows 100 and 200. Integer division makes any count under 100 give 0.
			toolStripProgressBar.Maximum = (int)m_TheBAR.TableOfContents.Count / 100;
			
			this.listViewFiles.Items.Clear();
			int count = 0;
		
			foreach( TOCEntry entry in m_TheBAR.TableOfContents)
			{
				listViewFiles.BeginUpdate();
				// The hash is written as eight upper-case hex digits. Every handler that parses
				// item.Text with HexNumber depends on this format.
				var item = new ListViewItem(entry.FileName.Value.ToString("X8"));
				item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Path));
				item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.FileType.ToString()));
				item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Size.ToString()));
				item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Compression.ToString()));
				item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.CompressedSize.ToString()));
				// This gives the compressed size as a percentage of the original. For example, 300
				// of 1200 bytes gives 25. The division is done in float, so a Size of 0 yields NaN
				// or Infinity rather than an exception.
				float ratio = (entry.CompressedSize/(float)entry.Size) * 100;
				item.SubItems.Add(new ListViewItem.ListViewSubItem(item, ratio.ToString()));
				listViewFiles.Items.Add(item);
				
				listViewFiles.EndUpdate();
				count++;
				// The list, status text and bar are refreshed only every 100 rows, which limits
				// repainting on large archives.
				if ( count % 100 == 0)
				{
					listViewFiles.Refresh();
		        	toolStripStatusMsg.Text = string.Format("Updating View ({0}/{1})", count, m_TheBAR.TableOfContents.Count);
				    toolStripProgressBar.PerformStep();
		        	statusStrip.Refresh();
				}
			}
			toolStripProgressBar.Visible = false;
		}

		private Hashtable m_FolderHash;
		private void extractFilesToolStripMenuItem_Click(object sender, EventArgs e)
		{			
			var fd = new FolderBrowserDialog();
			
			if (fd.ShowDialog() == DialogResult.OK)
			{
				// ExtractAll is called without checking m_TheBAR. The menu item is only enabled
				// once an archive exists.
				m_TheBAR.ExtractAll(fd.SelectedPath);
				MessageBox.Show("All files extracted OK");
			}
		}

		private void recentFileItem_Click(object sender, EventArgs e)
		{
			LoadBar(((ToolStripItem)sender).Text);
		}

		/// <summary>
		/// The output menus start disabled until an archive is loaded, created or given files.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			EnableOutputMenus(false);
			FillRecentFiles();
		}

		/// <summary>
		/// Returns the chosen folder in lower case, or an empty string if the user cancels. The
		/// rootDir argument, when not null, sets the folder the dialog starts in.
		/// </summary>
		private string SetResourceRoot(string rootDir)
		{
			var resourceRoot = string.Empty;
			
			FolderBrowserDialog fd = new FolderBrowserDialog();
			
			if (rootDir != null)
				fd.SelectedPath = rootDir;
			
			fd.Description = "Select the root resource folder ( i.e d:\\online\\hub )";
			
			if (DialogResult.OK == fd.ShowDialog())
			{
				resourceRoot = fd.SelectedPath.ToLower();
			}
			
			return resourceRoot;
		}

		private void MainForm_DragEnter(object sender, DragEventArgs e)
		{
			 if(e.Data.GetDataPresent(DataFormats.FileDrop))
			        e.Effect = DragDropEffects.All;
			    else
			        e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Each dropped path is handled in turn. A directory asks whether to include
		/// subdirectories, and Cancel skips only that directory. A .bar or .map file is loaded and
		/// the method returns, so any later dropped paths are ignored. Other files are added one at
		/// a time, with a refresh after each.
		/// </summary>
		private void MainForm_DragDrop(object sender, DragEventArgs e)
		{
			
			string[] files;
			files = (string[])e.Data.GetData(DataFormats.FileDrop);
			foreach(string fileName in files)
			{
				if (Directory.Exists(fileName))
				{
					var res = MessageBox.Show("Add all sub-directories too?", 
					                          "Add directory to BAR",
					                          MessageBoxButtons.YesNoCancel,
					                          MessageBoxIcon.Question
					                          );
					if (res == DialogResult.Yes)
					{
						AddDirectoryToBAR(fileName, true);
					}
					else if (res == DialogResult.No)
					{
						AddDirectoryToBAR(fileName, false);
					}
					else
					{
						e.Effect = DragDropEffects.None;
					}
				}
				else if (File.Exists(fileName))
				{
					// The extension is lowered so that "A.BAR" and "a.bar" are treated alike.
					if (Path.GetExtension(fileName).ToLower() == ".bar")
					{
						LoadBar(fileName);
						return;
					}
					else if (Path.GetExtension(fileName).ToLower() == ".map")
					{
						LoadMap(fileName);
						return;
					}
					else
					{
						AddFileToBAR(fileName, false);
					}
				}
			}

		}

		/// <summary>
		/// Does nothing without an open archive. After LoadMap, the list is rebuilt so that changes
		/// to the entries show up.
		/// </summary>
		private void LoadMap(string mapFile)
		{
			if (m_TheBAR == null)
				return;
			m_TheBAR.LoadMap(mapFile);
			RefreshFileView();
		}
		
		/// <summary>
		/// Adds every file in dirPath without a per-file refresh. Recursion passes true, so once
		/// subdirectories are chosen the whole tree is added. Each recursive call refreshes the
		/// view when it returns, so a tree of three folders rebuilds the list three times.
		/// </summary>
		private void AddDirectoryToBAR(string dirPath, bool AddSubDirectories)
		{
			if (m_TheBAR == null)
				return;
			DirectoryInfo di = new DirectoryInfo(dirPath);
			foreach(FileInfo fi in di.GetFiles())
			{
				AddFileToBAR(fi.FullName, true);
			}

			if (AddSubDirectories)
			{
				foreach(DirectoryInfo subDi in di.GetDirectories())
				{
					AddDirectoryToBAR(subDi.FullName, true);
				}
			}
			EnableOutputMenus(true);
			RefreshFileView();
		}
		
		/// <summary>
		/// These six items are switched together. They are false on start and for a new empty
		/// archive, and true after loading or adding files.
		/// </summary>
		private void EnableOutputMenus(bool Enable)
		{
			extractFilesToolStripMenuItem.Enabled = Enable;
			saveToolStripMenuItem.Enabled = Enable;
			saveAsToolStripMenuItem.Enabled = Enable;
			addFilesToolStripMenuItem.Enabled = Enable;
			addDirectoryToolStripMenuItem.Enabled = Enable;
			loadMapToolStripMenuItem.Enabled = Enable;

		}
		
		/// <summary>
		/// Each single add is wrapped in its own BeginUpdate and EndUpdate. NoRefresh set to true
		/// lets batch callers skip the per-file view rebuild and refresh once at the end.
		/// </summary>
		private void AddFileToBAR(string fileToAdd, bool NoRefresh)
		{
			if (m_TheBAR == null)
				return;
				
				m_TheBAR.BeginUpdate();
				m_TheBAR.AddFile(fileToAdd);
				m_TheBAR.EndUpdate();
				if (!NoRefresh)
				{
					EnableOutputMenus(true);
					RefreshFileView();
				}
		}
		private void extractToolStripMenuItem_Click(object sender, EventArgs e)
		{			
			var fd = new FolderBrowserDialog();
			
			if (fd.ShowDialog() == DialogResult.OK)
			{
				foreach(ListViewItem item in listViewFiles.SelectedItems)
				{
					// The hex text is parsed back into the hash. For example, "0000ABCD" gives
					// 43981. Text above 7FFFFFFF, such as "FFFFFFFF", parses to the negative int
					// -1, which matches the bits that ToString("X8") wrote.
					m_TheBAR.ExtractToFile(
						(HashedFileName)int.Parse(item.Text,System.Globalization.NumberStyles.HexNumber),
						fd.SelectedPath);
				}
				MessageBox.Show("All files extracted OK");
			}
		}

		private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e)
		{		
			// The context menu is attached only once the selection has first changed, so
			// right-clicking before then shows no menu.
			listViewFiles.ContextMenuStrip = contextMenuStripFile;
		}

		private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveAs();
		}
		
		/// <summary>
		/// Returns the chosen path, or an empty string on cancel. SaveBAR uses the empty string to
		/// know that nothing was saved.
		/// </summary>
		private string SaveAs()
		{
			string fileName = string.Empty;
			
			var df = new SaveFileDialog();
			df.Filter = "BAR Files (*.bar)|*.bar";
			if (df.ShowDialog() == DialogResult.OK)
			{
				m_TheBAR.SaveAs(df.FileName);
				fileName = df.FileName;
			}
			return fileName;
		}

		/// <summary>
		/// Writes the entry's data to a temp path whose extension comes from the entry's stored
		/// path, or from FileTypeAnalyser when it has none. The extension lets the shell pick a
		/// matching viewer.
		/// </summary>
		private string ExtractToTempFile(HashedFileName hfn)
		{
			byte[] fileData = m_TheBAR.GetFileData(hfn);
			TOCEntry toc = m_TheBAR.TableOfContents[hfn];
			string tempFileName = Path.GetTempFileName();
			if (toc.Path != string.Empty)
			{
				tempFileName = Path.ChangeExtension(tempFileName, Path.GetExtension(toc.Path));
			}
			else
			{
				tempFileName = Path.ChangeExtension(tempFileName, FileTypeAnalyser.Instance.GetRegisteredExtension(toc.FileType));
			}

            FileStream os = File.Open(tempFileName, FileMode.Create);
            os.Write(fileData, 0, fileData.Length);
            os.Close();
			return tempFileName;
		}
		
		private void listViewFiles_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (listViewFiles.SelectedItems.Count == 0)
				return;
			// Only the first selected item is opened. The data is read here so that the internal
			// viewer can be shown if the shell cannot open the file.
			HashedFileName fname = (HashedFileName)int.Parse(listViewFiles.SelectedItems[0].Text, System.Globalization.NumberStyles.HexNumber);
            byte[] fileData = m_TheBAR.GetFileData(fname);
			string tempFileName = ExtractToTempFile(fname);
			
			// The internal viewer is used only when OpenWithRegisteredViewer returns false.
			if (!ShellUtils.OpenWithRegisteredViewer(tempFileName))
			{
				var viewFile = new ViewFileContents();
				viewFile.FileData = fileData;
				viewFile.ShowDialog();
			}
		}
		
		/// <summary>
		/// Does the same as the HashedFileName overload but takes the raw int parsed from the list
		/// text, which is the form listViewFiles_DragLeave has at hand.
		/// </summary>
		private string ExtractToTempFile(int FileName)
		{
			byte[] fileData = m_TheBAR.GetFileData((HashedFileName)FileName);
			TOCEntry toc = m_TheBAR.TableOfContents[FileName];
			string tempFileName = Path.GetTempFileName();
			if (toc.Path != string.Empty)
			{
				tempFileName = Path.ChangeExtension(tempFileName, Path.GetExtension(toc.Path));
			}
			else
			{
				tempFileName = Path.ChangeExtension(tempFileName, FileTypeAnalyser.Instance.GetRegisteredExtension(toc.FileType));
			}
			FileStream os = File.Open(tempFileName, FileMode.Create);
			os.Write(fileData, 0, fileData.Length);
			os.Close();
			return tempFileName;
		}

		private void listViewFiles_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Each column click flips the order, whichever column was clicked. Clicking Name and
			// then Size gives ascending and then descending.
			if(listViewFiles.Sorting == SortOrder.Ascending)
			{
				listViewFiles.Sorting = SortOrder.Descending;
			}
			else
			{
				listViewFiles.Sorting = SortOrder.Ascending;
			}


			// The comparer receives the column's header text, its index and the new order. Setting
			// ListViewItemSorter and then calling Sort reorders the rows in place.
			LVIComparer comparer = new LVIComparer();
			comparer.ColumnName = listViewFiles.Columns[e.Column].Text;
			comparer.Index = e.Column;
			comparer.Order = listViewFiles.Sorting;
			listViewFiles.ListViewItemSorter = comparer;
			listViewFiles.Sort();
		}
		
		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var about = new AboutBox();
			about.ShowDialog();
		}

		private void listViewFiles_KeyDown(object sender, KeyEventArgs e)
		{
			// The confirmation box is shown only for Delete with no modifier keys, because &&
			// evaluates left to right and stops early.
			if (e.KeyCode == Keys.Delete &&
			    e.Modifiers == Keys.None &&
			    DialogResult.Yes == MessageBox.Show("Are you sure you want to deleted the selected files",
			                                   		"Delete files", MessageBoxButtons.YesNo,
			                                   		MessageBoxIcon.Exclamation))
			{
				foreach(ListViewItem item in listViewFiles.SelectedItems)
				{
					HashedFileName fileNameHash = (HashedFileName)int.Parse(item.Text,System.Globalization.NumberStyles.HexNumber);
					// RefreshFileView runs after each deletion, not once after the loop.
					m_TheBAR.DeleteFile(fileNameHash);
					RefreshFileView();
				}
			}
		}
		
		/// <summary>
		/// Creates an empty archive rooted at the chosen folder. A cancelled folder dialog passes
		/// an empty string to CreateEmpty. The output menus stay disabled until files are added.
		/// </summary>
		private void newToolStripMenuItem_Click(object sender, EventArgs e)
		{
			EnableOutputMenus(false);
			string resPath = SetResourceRoot(null);
			m_TheBAR = BARArchive.CreateEmpty(resPath);
			RefreshFileView();
		}

		private void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveBAR();
		}
		
		/// <summary>
		/// An archive that has never been saved has an empty FileName, so it goes through Save As.
		/// A cancelled dialog leaves FileName empty, and the next save asks again.
		/// </summary>
		private void SaveBAR()
		{
			if (m_TheBAR.FileName == string.Empty)
			{
				string fileName = SaveAs();
				
				if (fileName != string.Empty)
				{
					m_TheBAR.FileName = fileName;
					this.Text += " " + fileName;
				}
			}
			else
			{
				m_TheBAR.Save();
			}
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The prompt appears only when an archive exists and reports itself Dirty. The
			// settings, including the recent files, are saved whatever the answer.
			if (m_TheBAR != null && m_TheBAR.Dirty && DialogResult.Yes == MessageBox.Show("Save changes?", "Save", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					SaveBAR();
				}
			Properties.Settings.Default.Save();
		}

		private void addFilesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			System.Windows.Forms.OpenFileDialog fod = new OpenFileDialog();
			fod.Multiselect = true;
			if (DialogResult.OK == fod.ShowDialog())
			{
				// Files are added without per-file refresh, then the view is rebuilt once after
				// the loop.
				foreach(string fileName in fod.FileNames)
				{
					AddFileToBAR(fileName, true);
				}
				EnableOutputMenus(true);
				RefreshFileView();
			}
		}

		private void loadMapToolStripMenuItem_Click(object sender, EventArgs e)
		{
			System.Windows.Forms.OpenFileDialog fod = new OpenFileDialog();
			fod.Filter = "MAP Files (*.map)|*.map";
			if (DialogResult.OK == fod.ShowDialog())
			{
				LoadMap(fod.FileName);
			}
		}

		private void addDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fb = new FolderBrowserDialog();
			// The folder browser starts in the archive's own directory, once it has one.
			if (m_TheBAR.FileName != string.Empty)
				fb.SelectedPath = Path.GetDirectoryName(m_TheBAR.FileName);
			if (DialogResult.OK == fb.ShowDialog())
			{
				var res = MessageBox.Show("Add all sub-directories too?", 
				                          "Add directory to BAR",
				                          MessageBoxButtons.YesNoCancel,
				                          MessageBoxIcon.Question
				                          );
				// Choosing Cancel in this box adds nothing.
				if (res == DialogResult.Yes)
				{
					AddDirectoryToBAR(fb.SelectedPath, true);
				}
				else if (res == DialogResult.No)
				{
					AddDirectoryToBAR(fb.SelectedPath, false);
				}
			}
		}

		/// <summary>
		/// When a drag leaves the list, every selected entry is written to a temp file and the
		/// paths are put on the clipboard as a file drop list.
		/// </summary>
		private void listViewFiles_DragLeave(object sender, EventArgs e)
		{
			var files = new System.Collections.Specialized.StringCollection();
			foreach(ListViewItem item in listViewFiles.SelectedItems)
			{
				string tempFileName = ExtractToTempFile(int.Parse(item.Text,System.Globalization.NumberStyles.HexNumber));
				files.Add(tempFileName);
			}
			Clipboard.SetFileDropList(files);
		}

		private void listViewFiles_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			e.Action = DragAction.Continue;
		}

		private void listViewFiles_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			e.UseDefaultCursors = true;
		}

		private void listViewFiles_DragOver(object sender, DragEventArgs e)
		{
			// Whatever is dragged over the list shows as a copy.
			e.Effect = DragDropEffects.Copy;
		}

		private void createFromFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog fd = new OpenFileDialog();
			fd.Filter = "Text files (*.txt)|*.txt";
			
			if (DialogResult.OK == fd.ShowDialog())
			{
				CreateBARFromInputFile(fd.FileName);
			}
		}
		
		/// <summary>
		/// Reads a text file with one path per line, relative to the chosen resource root, and
		/// builds a new archive from those paths. Path.Combine ignores the root for a line that is
		/// already an absolute path.
		/// </summary>
		private void CreateBARFromInputFile(string inputFilePath)
		{
			string resourceRoot = SetResourceRoot(Path.GetDirectoryName(inputFilePath));
			m_TheBAR = BARArchive.CreateEmpty(resourceRoot);
			
			using (StreamReader sr = new StreamReader(inputFilePath))
			{
				m_TheBAR.BeginUpdate();
				string fileToAdd;
				while((fileToAdd =sr.ReadLine()) != null)
				{
					string fileToAddFullPath = Path.Combine(resourceRoot, fileToAdd);
					if (!File.Exists(fileToAddFullPath))
					{
						string message = string.Format("file {0} does not exist. Skip file?\n"+
						                               " Warning skipping files may result in unexpected behaviour in Home",
						                               fileToAddFullPath);
						                               
						DialogResult decision = MessageBox.Show(message,
						                        "Missing file", 
						                        MessageBoxButtons.YesNoCancel,
						                        MessageBoxIcon.Exclamation);
						// No aborts the build and returns before EndUpdate, the view refresh and
						// menu enabling. The using block still closes the reader. Yes and Cancel
						// both skip the missing file and go on.
						if (DialogResult.No == decision)
						{
							return;
						}
					}
					else
					{
						m_TheBAR.AddFile(fileToAddFullPath);
					}
				}
				m_TheBAR.EndUpdate();
				RefreshFileView();
				EnableOutputMenus(true);
			}

			
		}

		/// <summary>
		/// Every selected entry is recompressed to CompressionMethod.Expanded, whatever its current
		/// method.
		/// </summary>
		private void changeFileCompressionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			foreach(ListViewItem item in listViewFiles.SelectedItems)
			{
				HashedFileName fileNameHash = (HashedFileName)int.Parse(item.Text,System.Globalization.NumberStyles.HexNumber);
				m_TheBAR.Recompress(fileNameHash, CompressionMethod.Expanded);
			}
			RefreshFileView();
		}

		/// <summary>
		/// The Recompress submenu is enabled only when the selection is not empty and all selected
		/// entries share one compression method. The first entry seeds seenCompressionMethods, and
		/// any later entry with a method not in it clears sameCompression and stops the loop.
		/// </summary>
		private void contextMenuStripFile_Opening(object sender, CancelEventArgs e)
		{
			
			bool sameCompression = true;
			recompressToToolStripMenuItem.Enabled = false;
			List<CompressionMethod> seenCompressionMethods = new List<CompressionMethod>();
			foreach(ListViewItem item in listViewFiles.SelectedItems)
			{
				HashedFileName fileNameHash = (HashedFileName)int.Parse(item.Text,System.Globalization.NumberStyles.HexNumber);
				TOCEntry toc = m_TheBAR.TableOfContents[fileNameHash];
				if (seenCompressionMethods.Count > 0 )
				{
					if (!seenCompressionMethods.Contains(toc.Compression))
					{
						sameCompression = false;
						break;
					}
				}
				seenCompressionMethods.Add(toc.Compression);
			}
			
			if (sameCompression && seenCompressionMethods.Count > 0)
			{
				recompressToToolStripMenuItem.DropDownItems.Clear();
				string[] compressionModes = Enum.GetNames(typeof(CompressionMethod));
				foreach(string mode in compressionModes)
				{
					// The submenu lists every CompressionMethod name except the one the selection
					// already uses.
					if (mode != seenCompressionMethods[0].ToString())
					{
						ToolStripMenuItem item = new ToolStripMenuItem(mode, null, OnRecompressMethod_Click);
						recompressToToolStripMenuItem.DropDownItems.Add(item);
					}
				}
				recompressToToolStripMenuItem.Enabled = true;
				
			}
		}

		private void OnRecompressMethod_Click(object sender, EventArgs e)
		{
			// The ToString of a ToolStripItem returns its Text, which is the enum name given in
			// contextMenuStripFile_Opening, so it parses straight back to the method.
			var method = (CompressionMethod)Enum.Parse(typeof(CompressionMethod), sender.ToString());
			foreach(ListViewItem item1 in listViewFiles.SelectedItems)
			{
				HashedFileName fileNameHash = (HashedFileName)int.Parse(item1.Text, System.Globalization.NumberStyles.HexNumber);
				m_TheBAR.Recompress(fileNameHash, method);
			}
			RefreshFileView();
		}

		private void chooseToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (listViewFiles.SelectedItems.Count == 0)
				return;
			// Only the first selected entry is extracted and handed to the shell's open-with
			// choice.
			HashedFileName fname = (HashedFileName)int.Parse(listViewFiles.SelectedItems[0].Text, System.Globalization.NumberStyles.HexNumber);
			string tempFileName = ExtractToTempFile(fname);
			ShellUtils.OpenWith(tempFileName);
		}

		/// <summary>
		/// This behaves the same as a double-click: it tries the registered viewer first and falls
		/// back to ViewFileContents.
		/// </summary>
		private void withDefaultToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (listViewFiles.SelectedItems.Count == 0)
				return;
			HashedFileName fname = (HashedFileName)int.Parse(listViewFiles.SelectedItems[0].Text, System.Globalization.NumberStyles.HexNumber);
            byte[] fileData = m_TheBAR.GetFileData(fname);
			string tempFileName = ExtractToTempFile(fname);
			if (!ShellUtils.OpenWithRegisteredViewer(tempFileName))
			{
				var viewFile = new ViewFileContents();
				viewFile.FileData = fileData;
				viewFile.ShowDialog();
			}
		}

		/// <summary>
		/// The data goes straight to ViewFileContents without writing a temp file.
		/// </summary>
		private void withInternalViewerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (listViewFiles.SelectedItems.Count == 0)
				return;
			HashedFileName fname = (HashedFileName)int.Parse(listViewFiles.SelectedItems[0].Text, System.Globalization.NumberStyles.HexNumber);
            byte[] fileData = m_TheBAR.GetFileData(fname);
			var viewFile = new ViewFileContents();
			viewFile.FileData = fileData;
			viewFile.ShowDialog();

		}
	}
}
