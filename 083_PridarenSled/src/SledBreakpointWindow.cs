/*
 * Shows project breakpoints as rows in a details ListView that the control host service hosts,
 * with a right-click context menu and double-click navigation. The constructor gets the host,
 * command and settings services from the plugin dictionary, sets up the list, and registers the
 * control, seven commands and a column-width setting. AddBreakpoint, RemoveBreakpoint and
 * UpdateBreakpoint link each breakpoint and its row in both directions. A right-click stores the
 * clicked breakpoint and the current selection, and DoCommand later reads them when a menu entry
 * runs. So a right-click must come before any command, and each handled command is forwarded to
 * the IDE and followed by a settings save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using Pridaren.Sled;
using Pridaren.Sled.Resources;
using Pridaren.Sled.Shared;
using Pridaren.Collections;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Services;
using Pridaren.Sled.Util;

namespace Pridaren.Sled {
	class SledBreakpointWindow : ICommandClient, IControlHostClient {
		/// <summary>
		/// The breakpoint under the cursor at the last right-click; null until the first
		/// right-click, and passed unchecked to every single-breakpoint command.
		/// </summary>
		private ISledProjectFilesBreakpointType m_selection;
		/// <summary>
		/// Snapshot of the selected rows taken at the last right-click, which Remove All consumes.
		/// </summary>
		private IList<ISledProjectFilesBreakpointType> m_multiSelection =
			new List<ISledProjectFilesBreakpointType>();
		private ICommandService m_commandService;
		private ISettingsService m_settingsService;
		private StandardControlGroup m_controlGroup;
		private ListView m_lstView = new ListView();
		private ISledIDE m_mainApp; 

		public SledBreakpointWindow(string[] columnNames, 
			StandardControlGroup controlGroup, ISledIDE mainApp) {
			
			IControlHostService hostService = Singleton<PluginDictionary>
				.Instance.GetPlugin<IControlHostService>();
			m_commandService = Singleton<PluginDictionary>
				.Instance.GetPlugin<ICommandService>();
			m_settingsService = Singleton<PluginDictionary>
				.Instance.GetPlugin<ISettingsService>();

			m_mainApp = mainApp;
			m_lstView.Name = Localization.BreakpointWindowName;
			m_lstView.Sorting = SortOrder.None;
			m_lstView.View = View.Details;
			m_lstView.FullRowSelect = true;
			m_controlGroup = controlGroup;

			// Column order must match the cell order in AddBreakpoint and UpdateBreakpoint:
			// enabled, file name, line, condition, condition enabled.
			foreach(string columnName in columnNames) {
				m_lstView.Columns.Add(columnName);
			}

			m_lstView.MouseClick += 
				new MouseEventHandler(m_lstView_MouseClick);
			m_lstView.MouseDoubleClick += 
				new MouseEventHandler(m_lstView_MouseDoubleClick);

			// Registered with this object as client, so the host's Activate, Close and Deactivate
			// calls come back here.
			hostService.RegisterControl(Control, ControlGroup, this);
			
			m_commandService.RegisterCommand(SledCommand.BreakpointWindowRemove,
				null, null, Localization.BreakpointWindowRemove,
				Localization.BreakpointWindowRemoveComment,
				this);
			m_commandService.RegisterCommand(SledCommand.BreakpointWindowEnable,
				null, null, Localization.BreakpointWindowEnable,
				Localization.BreakpointWindowEnableComment,
				this);
			m_commandService.RegisterCommand(
				SledCommand.BreakpointWindowDisable,
				null, null, Localization.BreakpointWindowDisable,
				Localization.BreakpointWindowDisableComment,
				this);
			m_commandService.RegisterCommand(
				SledCommand.BreakpointWindowCondition,
				null, null, Localization.BreakpointWindowCondition,
				Localization.BreakpointWindowConditionComment,
				this);
			m_commandService.RegisterCommand(
				SledCommand.BreakpointWindowConditionEnable,
				null, null, Localization.BreakpointWindowConditionEnable,
				Localization.BreakpointWindowConditionEnableComment,
				this);
			m_commandService.RegisterCommand(
				SledCommand.BreakpointWindowConditionDisable,
				null, null, Localization.BreakpointWindowConditionDisable,
				Localization.BreakpointWindowConditionDisableComment,
				this);
			m_commandService.RegisterCommand(SledCommand.BreakpointWindowRemoveAll,
				null, null, Localization.BreakpointWindowRemoveAll,
				Localization.BreakpointWindowRemoveAllComment,
				this);
	
			// The settings key is a GUID derived from the list name plus " ColumnWidths", and the
			// value is read and written through the ColumnWidths property's XML string.
			m_settingsService.RegisterSettings(SledUtil.GuidFromString(
				m_lstView.Name + " ColumnWidths"),
				new PropertyDescriptorCollection(new PropertyDescriptor[] {
				new BoundPropertyDescriptor(this, "ColumnWidths",
				m_lstView.Name + " ColumnWidths", null,
				m_lstView.Name + "'s Column Widths")}));
				
		}
		
		#region IControlHostClient Members
		public Control Control { get { return m_lstView; } }
		public StandardControlGroup ControlGroup {
			get { return m_controlGroup; }
			set { m_controlGroup = value; }
		}
		
		#endregion

		public void AddBreakpoint(ISledProjectFilesBreakpointType bp) {
			// One cell per column, in the same order as the column names.
			ListViewItem lstViewItem = new ListViewItem	(new string[] {
				bp.Enabled.ToString(),
				bp.File.Name,
				bp.Line.ToString(),
				bp.Condition,
				bp.ConditionEnabled.ToString()
			});
			
			// Two-way link: Remove and Update find the row through LstItem, and the mouse handlers
			// find the breakpoint through Tag.
			bp.LstItem = lstViewItem;
			lstViewItem.Tag = bp;
			this.m_lstView.Items.Add(lstViewItem);
		}
		
		public void RemoveBreakpoint(ISledProjectFilesBreakpointType bp) {
			// After this LstItem is null, so UpdateBreakpoint may only be called for a breakpoint
			// that is currently listed.
			this.m_lstView.Items.Remove(bp.LstItem);			
			bp.LstItem = null;
		}
		
		public void UpdateBreakpoint(ISledProjectFilesBreakpointType bp) {
			ListViewItem item = bp.LstItem;

			// Index counts up in the same order as AddBreakpoint's array, so for example the line
			// number lands in subitem 2.
			int index = 0;
			item.SubItems[index++].Text = bp.Enabled.ToString();
			item.SubItems[index++].Text = bp.File.Name;
			item.SubItems[index++].Text = bp.Line.ToString();
			item.SubItems[index++].Text = bp.Condition;
			item.SubItems[index++].Text = bp.ConditionEnabled.ToString();

		}
		
		void m_lstView_MouseClick(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Right) { // Show Context Menu.
				ListView lstView = (ListView)sender;
				if(lstView == null) {
					return;
				}
				
				ListViewItem item = lstView.GetItemAt(e.X, e.Y);
				if(item == null) {
					return;
				}
				
				ISledProjectFilesBreakpointType bp = 
					item.Tag as ISledProjectFilesBreakpointType;
				if(bp == null) {
					return;
				}
				
				// Rebuilt on every right-click, so Remove All acts on the selection as it stood
				// when the menu opened.
				m_multiSelection.Clear();
				foreach(ListViewItem currItem in m_lstView.SelectedItems) {
					m_multiSelection.Add(
						currItem.Tag as SledProjectFilesBreakpointType);
				}
				m_selection = bp;
				
				IList<object> popupCommands = new List<object>();
				popupCommands.Add(SledCommand.BreakpointWindowRemove);
				
				// Remove All is offered only for more than one selected row; with three rows
				// selected the menu holds Remove, Remove All, one enable toggle, Condition and
				// possibly a condition toggle.
				if(m_multiSelection.Count > 1) {
					popupCommands.Add(
						SledCommand.BreakpointWindowRemoveAll);
				}
				
				// Only the toggle that changes the current state is offered.
				if(bp.Enabled) {
					popupCommands.Add(SledCommand.BreakpointWindowDisable);
				}
				else {
					popupCommands.Add(SledCommand.BreakpointWindowEnable);
				}
				
				popupCommands.Add(SledCommand.BreakpointWindowCondition);
				// The condition toggle appears only when condition text exists.
				if(!string.IsNullOrEmpty(bp.Condition)) {
					if(bp.ConditionEnabled) {
						popupCommands.Add(
							SledCommand.BreakpointWindowConditionDisable);
					}
					else {
						popupCommands.Add(
							SledCommand.BreakpointWindowConditionEnable);
					}
				}
				
				// The click point is in list coordinates and is converted to screen coordinates
				// for the menu.
				m_commandService.RunContextMenu(popupCommands,
					lstView.PointToScreen(e.Location));
			}
		}
		
		void m_lstView_MouseDoubleClick(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) { // Goto Breakpoint
				ListView lstView = (ListView)sender;
				if(lstView == null) {
					return;
				}
				
				ListViewItem item = lstView.GetItemAt(e.X, e.Y);
				if(item == null) {
					return;
				}
				
				ISledProjectFilesBreakpointType bp = 
					item.Tag as ISledProjectFilesBreakpointType;
				if(bp == null) {
					return;
				}

				// The breakpoint's file path is resolved against the asset directory before the
				// IDE opens it at the breakpoint line.
				string absolutePath = SledUtil.GetAbsolutePath(bp.File.Path,
					SledShared.AssetDirectory);
				m_mainApp.GotoLine(absolutePath, bp.Line, false);
			}
		}
		
		public string ColumnWidths {
			get {
				// Builds a ColumnWidths root with one ColumnWidths child per column, each with a
				// width attribute; widths 60 and 120 give two children, width="60" and
				// width="120".
				XmlDataDocument xData = new XmlDataDocument();

				XmlDeclaration xDclr = xData.CreateXmlDeclaration("1.0", "utf-8", "yes");
				xData.AppendChild(xDclr);

				XmlElement root = xData.CreateElement("ColumnWidths");
				xData.AppendChild(root);

				try {
					foreach(ColumnHeader column in m_lstView.Columns) {
						XmlElement node = xData.CreateElement("ColumnWidths");
						node.SetAttribute("width", column.Width.ToString());
						root.AppendChild(node);
					}

					// Remove empty element
					if(xData.DocumentElement.ChildNodes.Count == 0) {
						// With no columns, RemoveAll also drops the declaration, so the getter
						// returns an empty string.
						xData.RemoveAll();
					}
				}
				catch {
					// If problem occurs generating XML, there is no data, remove any existing
					xData.RemoveAll();
				}

				return xData.InnerXml.Trim();
			}
			set {
				try {
					XmlDocument xData = new XmlDocument();
					// A null resolver stops external resources from being fetched while the stored
					// string is parsed.
					xData.XmlResolver = null;

					xData.LoadXml(value);
					// Selects the child elements the getter wrote under the root.
					XmlNodeList paneNodes = xData.DocumentElement.SelectNodes("ColumnWidths");
					if(paneNodes == null || paneNodes.Count == 0) {
						return;
					}

					// Widths are applied by position, so entries beyond the column count throw,
					// and the catch below leaves the widths set so far in place.
					int i = 0;
					foreach(XmlElement node in paneNodes) {
						// A missing or non-numeric width throws here, and the remaining columns
						// keep their widths.
						int width = Int32.Parse(node.GetAttribute("width"));
						this.m_lstView.Columns[i++].Width = width;
					}
				}
				catch {
					// If problem occurs reading XML, ignore values, the columns keep their current widths
				}
			}
		}

		#region ICommandClient Members

		/// <summary>
		/// Every command is always enabled.
		/// </summary>
		public bool CanDoCommand(object commandTag) {
			return true;
		}

		public void DoCommand(object commandTag) {
			// Tags that are not SledCommand values are ignored and trigger no save.
			if(commandTag is SledCommand) {
				switch((SledCommand)commandTag) {
				case SledCommand.BreakpointWindowEnable:
					m_mainApp.Project_BreakpointEnable(m_selection);
					break;
				case SledCommand.BreakpointWindowDisable:
					m_mainApp.Project_BreakpointDisable(m_selection);
					break;
				case SledCommand.BreakpointWindowRemove:
					m_mainApp.Project_BreakpointRemove(m_selection);
					break;
				case SledCommand.BreakpointWindowCondition:
					m_mainApp.Project_BreakpointCondition(m_selection);
					break;
				case SledCommand.BreakpointWindowConditionEnable:
					m_mainApp.Project_BreakpointConditionEnable(m_selection);
					break;
				case SledCommand.BreakpointWindowConditionDisable:
					m_mainApp.Project_BreakpointConditionDisable(m_selection);
					break;
				case SledCommand.BreakpointWindowRemoveAll:
					// Removing from the front empties the snapshot, so a second Remove All without
					// a new right-click does nothing.
					while(m_multiSelection.Count > 0) {
						m_mainApp.Project_BreakpointRemove(m_multiSelection[0]);
						m_multiSelection.RemoveAt(0);
					}
					break;
				}
				
				// Runs for any SledCommand tag, including ones the switch does not match.
				m_mainApp.Project_SaveSettings();
			}
		}

		public void UpdateCommand(object commandTag, CommandState state) {}

		#endregion
		#region IControlHostClient Members

		public void Activate(Control control) {}
		/// <summary>
		/// Always lets the host close the control.
		/// </summary>
		public bool Close(Control control) { return true; }
		public void Deactivate(Control control) {}

		#endregion
	}
}
