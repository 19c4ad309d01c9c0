using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Home.Core.Tasks
{
	/// <summary>
	/// Keeps the undo/redo history of tasks and runs them synchronously or in the background.
	/// </summary>
	public class TaskManager
	{
		#region Members

		// Used to synchronize access 
		private static readonly object ms_addWorkerLock = new Object();
		private static readonly object ms_undoLock = new Object();
		private static readonly object ms_redoLock = new Object();
		private static readonly object ms_pendingLock = new Object();
		private static readonly object ms_controlLock = new Object();
		private static readonly object ms_toolstripLock = new Object();

		#region Classes

		/// <summary>
		/// Used to track historic items
		/// </summary>
		private class HistoryItem
		{
			/// <summary>
			/// Task Property
			/// </summary>
			private Task m_task;
			/// <summary>
			/// Task Property
			/// </summary>
			/// <value>The task.</value>
			public Task Task
			{
				get { return m_task; }
			}

			/// <summary>
			/// Async Property
			/// </summary>
			private bool m_async;
			/// <summary>
			/// Async Property
			/// </summary>
			/// <value>The async.</value>
			public bool Async
			{
				get { return m_async; }
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="HistoryItem"/> class.
			/// </summary>
			/// <param name="task">The task.</param>
			/// <param name="async">if set to <c>true</c> [async].</param>
			public HistoryItem(Task task, bool async)
			{
				m_task = task;
				m_async = async;
			}
		}

		/// <summary>
		/// Binds a task to its UI directly
		/// </summary>
		internal class TaskBinder
		{
			#region Members

			/// <summary>
			/// Owner Property
			/// </summary>
			private Task m_owner;
			/// <summary>
			/// ControlsToDisableUntilDone Property
			/// </summary>
			private List<Control> m_controlsToDisableUntilDone;
			public List<Control> Controls
			{
				get { return m_controlsToDisableUntilDone; }
			}

			/// <summary>
			/// ToolStripItemsToDisableUntilDone Property
			/// </summary>
			private List<ToolStripItem> m_menuItemsToDisableUntilDone;
			public List<ToolStripItem> ToolStripItems
			{
				get { return m_menuItemsToDisableUntilDone; }
			}

			/// <summary>
			/// Delegates bound to this binder's own overloads, which also lock and unlock the
			/// control for the owning task.
			/// </summary>
			private ChangeControlInvokerProperty OnDisableControlInvoker;
			private ChangeControlInvokerProperty OnEnableControlInvoker;

			private ChangeMenuInvokerProperty OnDisableMenuInvoker;
			private ChangeMenuInvokerProperty OnEnableMenuInvoker;

			#endregion

			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="TaskBinder"/> class.
			/// </summary>
			/// <param name="task">The task object that created this binder instance.</param>
			public TaskBinder(Task task)
			{
				m_owner = task;
				m_controlsToDisableUntilDone = new List<Control>();
				m_menuItemsToDisableUntilDone = new List<ToolStripItem>();
				OnDisableControlInvoker += DoDisableInvoker;
				OnEnableControlInvoker += DoEnableInvoker;
				OnDisableMenuInvoker += DoDisableInvoker;
				OnEnableMenuInvoker += DoEnableInvoker;
			}

			#endregion

			#region Methods

			public void DisableControls()
			{
				// Nothing to do when no controls or menu items are bound, and this also skips the
				// thread check.
				if (m_controlsToDisableUntilDone.Count + m_menuItemsToDisableUntilDone.Count > 0)
				{
					if (TaskManager.Instance.Synchronizer.InvokeRequired)
					{
						foreach (Control control in m_controlsToDisableUntilDone)
						{
							TaskManager.Instance.Synchronizer.Invoke(OnDisableControlInvoker, new object[] { control });
						}
						foreach (ToolStripItem menuItem in m_menuItemsToDisableUntilDone)
						{
							TaskManager.Instance.Synchronizer.Invoke(OnDisableMenuInvoker, new object[] { menuItem });
						}
					}
					else
					{
						foreach (Control control in m_controlsToDisableUntilDone)
						{
							DoDisableInvoker(control);
						}
						foreach (ToolStripItem menuItem in m_menuItemsToDisableUntilDone)
						{
							DoDisableInvoker(menuItem);
						}
					}
				}
			}

			private void DoDisableInvoker(Control invoker)
			{
				// The lock is recorded before disabling, so another task's enable cannot re-enable
				// a control this task still holds.
				TaskManager.Instance.LockInvoker(invoker, m_owner);
				invoker.Enabled = false;
				invoker.Refresh();
			}

			private void DoDisableInvoker(ToolStripItem invoker)
			{
				TaskManager.Instance.LockInvoker(invoker, m_owner);
				invoker.Enabled = false;
				// A menu item is not a control, so its parent strip is repainted instead; an item
				// not currently shown has no parent.
				ToolStrip parent = invoker.GetCurrentParent();
				if (parent != null)
				{
					parent.Refresh();
				}
			}

			public void EnableControls()
			{
				if (m_controlsToDisableUntilDone.Count + m_menuItemsToDisableUntilDone.Count > 0)
				{
					if (TaskManager.Instance.Synchronizer.InvokeRequired)
					{
						foreach (Control control in m_controlsToDisableUntilDone)
						{
							TaskManager.Instance.Synchronizer.Invoke(OnEnableControlInvoker, new object[] { control });
						}
						foreach (ToolStripItem menuItem in m_menuItemsToDisableUntilDone)
						{
							TaskManager.Instance.Synchronizer.Invoke(OnEnableMenuInvoker, new object[] { menuItem });
						}
					}
					else
					{
						foreach (Control control in m_controlsToDisableUntilDone)
						{
							DoEnableInvoker(control);
						}
						foreach (ToolStripItem menuItem in m_menuItemsToDisableUntilDone)
						{
							DoEnableInvoker(menuItem);
						}
					}
				}
			}

			private void DoEnableInvoker(Control invoker)
			{
				if (TaskManager.Instance.UnlockInvoker(invoker, m_owner))
				{
					invoker.Enabled = true;
					invoker.Refresh();
				}
			}

			private void DoEnableInvoker(ToolStripItem invoker)
			{
				if (TaskManager.Instance.UnlockInvoker(invoker, m_owner))
				{
					invoker.Enabled = true;
					ToolStrip parent = invoker.GetCurrentParent();
					if (parent != null)
					{
						parent.Refresh();
					}
				}
			}

			#endregion
		}

		/// <summary>
		/// Extends the background worker to enable simple immediate cancellation of
		/// the background thread.
		/// </summary>
		private class TaskWorker: ExtendedBackgroundWorker
		{
			#region Members

			/// <summary>
			/// Task Property
			/// </summary>
			private Task m_task;
			/// <summary>
			/// Task Property
			/// </summary>
			/// <value>The task.</value>
			public Task Task
			{
				get { return m_task; }
			}

			#endregion

			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="TaskWorker"/> class.
			/// </summary>
			/// <param name="task">The task.</param>
			/// <param name="workHandler">The work handler.</param>
			public TaskWorker(Task task, DoWorkEventHandler workHandler)
			{
				m_task = task;
				DoWork += workHandler;
				// Completion is routed to the shared manager, which removes the worker and
				// restores the undo and redo buttons.
				RunWorkerCompleted += TaskManager.Instance.WorkerCompleted;
				// Cancellation is turned on so StopImmediately and cancel requests are accepted.
				WorkerSupportsCancellation = true;
			}

			#endregion

			#region ExtendedBackgroundWorker Members

			/// <summary>
			/// Stops the worker immediately.
			/// </summary>
			public override void StopImmediately()
			{
				try
				{
					base.StopImmediately();
				}
				catch { }
				// The task's controls are re-enabled after the worker is stopped, even if stopping
				// throws, because WorkerCompleted is not relied on here.
				m_task.Binder.EnableControls();
			}

			#endregion
		}

		#endregion

		#endregion

		#region Constructor

		public TaskManager()
		{
			m_undoStack = new Stack<HistoryItem>();
			m_redoStack = new Stack<HistoryItem>();
			m_workerThreads = new List<TaskWorker>();
			m_undoControls = new List<Control>();
			m_redoControls = new List<Control>();
			m_undoToolStripItems = new List<ToolStripItem>();
			m_redoToolStripItems = new List<ToolStripItem>();
			m_pendingTasks = new Dictionary<Task, bool>();
			m_lockedControls = new Dictionary<Control, List<Task>>();
			m_lockedToolStripItems = new Dictionary<ToolStripItem, List<Task>>();
			OnDisableControlInvoker += DoDisableInvoker;
			OnEnableControlInvoker += DoEnableInvoker;
			OnDisableMenuInvoker += DoDisableInvoker;
			OnEnableMenuInvoker += DoEnableInvoker;
		}

		#endregion

		#region Singleton

		/// <summary>
		/// Instance Property
		/// </summary>
		/// <value>The instance.</value>
		public static TaskManager Instance
		{
			get { return Singleton<TaskManager>.Instance; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initializes the manager with the specified synchronizer.
		/// </summary>
		/// <param name="synchronizer">The synchronizer.</param>
		/// <returns></returns>
		public bool Initialize(ISynchronizeInvoke synchronizer)
		{
			// This must be called before any task is added, because every invoker helper
			// dereferences Synchronizer.
			m_synchronizer = synchronizer;
			return true;
		}

		/// <summary>
		/// Cancels all async tasks.
		/// </summary>
		public void Shutdown()
		{
			CancelAllAsyncTasks();
		}

		/// <summary>
		/// Adds the task.
		/// </summary>
		/// <param name="task">The task.</param>
		/// <param name="async">if set to <c>true</c> [async].</param>
		public void AddTask(Task task, bool async)
		{
			// A redo re-enters AddTask, and m_taskFromRedo keeps that replay from clearing the
			// rest of the redo stack.
			if (!m_taskFromRedo)
			{
				if (task.ClearRedoStackOnExecute)
				{
					lock (ms_redoLock)
					{
						if (m_redoStack.Count > 0)
						{
							m_redoStack.Clear();
							DisableRedoInvokers();
						}
					}
				}
			}
			else
			{
				// set result to false so next task redo status will be updated correctly
				m_taskFromRedo = false;
			}
			if (async)
			{
				TaskWorker worker = new TaskWorker(task, task.ExecuteAsync);
				lock (ms_addWorkerLock)
				{
					m_workerThreads.Add(worker);
				}
				lock (ms_pendingLock)
				{
					// Dictionary.Add throws if the same task is already pending, for example when
					// a task is added again before TaskSucceeded or TaskFailed has run for it.
					m_pendingTasks.Add(task, async);
				}
				// Both history buttons stay off while a background task runs; WorkerCompleted
				// turns them back on once it finishes.
				DisableUndoInvokers();
				DisableRedoInvokers();
				// The worker is registered and its task marked pending before it starts, so
				// AreTasksInProgress and CancelAllAsyncTasks see it at once.
				worker.RunWorkerAsync();
			}
			else
			{
				lock (ms_pendingLock)
				{
					m_pendingTasks.Add(task, async);
				}

				// Only the undo stack records this task, and only when Task calls TaskSuccedded.
				// Until Task calls TaskSuccedded or TaskFailed, the task stays pending and keeps
				// the undo and redo invokers disabled.
				task.Execute();
			}
		}

		/// <summary>
		/// Clears the history.
		/// </summary>
		public void ClearHistory()
		{
			// The stacks are cleared without their locks, and running workers are left alone; the
			// buttons are turned off only if they were on.
			m_undoStack.Clear();
			m_redoStack.Clear();
			DisableRedoInvokers();
			DisableUndoInvokers();
		}

		/// <summary>
		/// Cancels all async tasks.
		/// </summary>
		public void CancelAllAsyncTasks()
		{
			lock (ms_addWorkerLock)
			{
				foreach (TaskWorker worker in m_workerThreads)
				{
					try
					{
						// Each worker is stopped separately, so one failure does not stop the
						// others from being cancelled.
						worker.StopImmediately();
					}
					catch { }
				}
				m_workerThreads.Clear();
			}
		}

		/// <summary>
		/// Adds the undo invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		public void AddUndoInvoker(object invoker)
		{
			if (invoker is Control)
			{
				m_undoControls.Add(invoker as Control);
			}
			else if (invoker is ToolStripItem)
			{
				m_undoToolStripItems.Add(invoker as ToolStripItem);
			}
			else
			{
				// Only WinForms controls and tool strip items can be toggled; any other type is
				// rejected at registration.
				throw new Exception("Invoker not supported");
			}
		}

		/// <summary>
		/// Adds the redo invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		public void AddRedoInvoker(object invoker)
		{
			if (invoker is Control)
			{
				m_redoControls.Add(invoker as Control);
			}
			else if (invoker is ToolStripItem)
			{
				m_redoToolStripItems.Add(invoker as ToolStripItem);
			}
			else
			{
				throw new Exception("Invoker not supported");
			}
		}

		/// <summary>
		/// Undoes the last task.
		/// </summary>
		public void Undo()
		{
			HistoryItem item = null;

			lock (ms_undoLock)
			{
				if (m_undoStack.Count > 0)
				{
					item = m_undoStack.Peek();
					// Peek comes first so an item still running stays on the stack when the undo
					// is refused.
					if (item.Task.InProgress)
					{
						// The dialog is shown while the undo lock is held, so other undo-stack
						// users wait until it is closed.
						MessageBox.Show("Cannot undo task in progress", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					item = m_undoStack.Pop();
					if (m_undoStack.Count == 0)
						DisableUndoInvokers();
				}
			}
			if (item != null)
			{
				if (item.Async)
				{
					TaskWorker worker = new TaskWorker(item.Task, item.Task.UndoAsync);
					lock (ms_addWorkerLock)
					{
						m_workerThreads.Add(worker);
					}
					lock (ms_redoLock)
					{
						// The item moves to the redo stack before the background undo starts, so
						// redo is possible as soon as the worker finishes.
						m_redoStack.Push(item);
						EnableRedoInvokers();
					}
					worker.RunWorkerAsync();
				}
				else
				{
					lock (ms_redoLock)
					{
						m_redoStack.Push(item);
						EnableRedoInvokers();
					}
					item.Task.Undo();
				}
			}
		}

		/// <summary>
		/// Redoes the last undone task.
		/// </summary>
		public void Redo()
		{
			HistoryItem item = null;

			lock (ms_redoLock)
			{
				if (m_redoStack.Count > 0)
				{
					item = m_redoStack.Peek();
					if (item.Task.InProgress)
					{
						MessageBox.Show("Another task is in progress. Please wait");
						return;
					}
					item = m_redoStack.Pop();
					if (m_redoStack.Count == 0)
						DisableRedoInvokers();
				}
			}
			if (item != null)
			{
				// The flag is set just before AddTask, which reads it and resets it, so it affects
				// only this one replay.
				m_taskFromRedo = true;
				AddTask(item.Task, item.Async);
			}
		}

		/// <summary>
		/// Determines whether any undoable tasks are in progress.
		/// </summary>
		/// <returns></returns>
		public bool AreTasksInProgress()
		{
			lock (ms_addWorkerLock)
			{
				foreach (TaskWorker worker in m_workerThreads)
				{
					// Only tasks whose command supports undo count, so non-undoable work never
					// blocks the undo or redo buttons.
					if (worker.Task.Command.SupportsUndo)
						return true;
				}
			}
			lock (ms_pendingLock)
			{
				foreach (Task task in m_pendingTasks.Keys)
				{
					if (task.Command.SupportsUndo)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified invoker is locked.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		/// <returns>
		/// 	<c>true</c> if the specified invoker is locked; otherwise, <c>false</c>.
		/// </returns>
		public bool IsInvokerLocked(object invoker)
		{
			if (invoker is Control)
			{
				Control control = (Control)invoker;
				lock (ms_controlLock)
				{
					if (m_lockedControls.ContainsKey(control))
					{
						return true;
					}
				}
			}
			else if (invoker is ToolStripItem)
			{
				ToolStripItem tool = (ToolStripItem)invoker;
				lock (ms_toolstripLock)
				{
					if (m_lockedToolStripItems.ContainsKey(tool))
					{
						return true;
					}
				}
			}
			else
			{
				throw new Exception("Invalid invoker in LockInvoker");
			}
			return false;
		}

		/// <summary>
		/// Called when a task has succeeded.
		/// </summary>
		internal void TaskSuccedded(Task t)
		{
			bool pushed = false;
			lock (ms_pendingLock)
			{
				// A task that does not support undo stays in the pending set here, so it must be
				// removed through TaskFailed or it will keep blocking the buttons.
				if (m_pendingTasks.ContainsKey(t) && t.Command.SupportsUndo)
				{
					lock (ms_undoLock)
					{
						m_undoStack.Push(new HistoryItem(t, m_pendingTasks[t]));
						// remove from tasks in progress
						m_pendingTasks.Remove(t);
						pushed = true;
					}
				}
			}
			if (pushed)
			{
				EnableUndoInvokers();
			}
		}

		/// <summary>
		/// Called when a task has failed.
		/// </summary>
		/// <param name="t">The task.</param>
		internal void TaskFailed(Task t)
		{
			lock (ms_pendingLock)
			{
				// remove from tasks in progress
				if (m_pendingTasks.ContainsKey(t))
				{
					m_pendingTasks.Remove(t);
				}
			}
		}

		/// <summary>
		/// Locks the invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		internal void LockInvoker(object invoker, Task task)
		{
			if (invoker is Control)
			{
				Control control = (Control)invoker;
				lock (ms_controlLock)
				{
					if (m_lockedControls.ContainsKey(control))
					{
						// The list allows duplicates. A task that locks the same control twice
						// must unlock it twice.
						m_lockedControls[control].Add(task);
					}
					else
					{
						List<Task> list = new List<Task>();
						list.Add(task);
						m_lockedControls.Add(control, list);
					}
				}
			}
			else if (invoker is ToolStripItem)
			{
				ToolStripItem tool = (ToolStripItem)invoker;
				lock (ms_toolstripLock)
				{
					if (m_lockedToolStripItems.ContainsKey(tool))
					{
						m_lockedToolStripItems[tool].Add(task);
					}
					else
					{
						List<Task> list = new List<Task>();
						list.Add(task);
						m_lockedToolStripItems.Add(tool, list);
					}
				}
			}
			else
			{
				throw new Exception("Invalid invoker in LockInvoker");
			}
		}

		/// <summary>
		/// Unlocks the invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		/// <returns></returns>
		internal bool UnlockInvoker(object invoker, Task task)
		{
			if (invoker is Control)
			{
				Control control = (Control)invoker;
				lock (ms_controlLock)
				{
					if (m_lockedControls.ContainsKey(control))
					{
						List<Task> list = m_lockedControls[control];
						// The control is enabled again only when this removal leaves no task
						// holding it; otherwise false is returned and it stays disabled.
						list.Remove(task);
						if (list.Count == 0)
						{
							m_lockedControls.Remove(control);
							return true;
						}
					}
				}
			}
			else if (invoker is ToolStripItem)
			{
				ToolStripItem tool = (ToolStripItem)invoker;
				lock (ms_toolstripLock)
				{
					if (m_lockedToolStripItems.ContainsKey(tool))
					{
						List<Task> list = m_lockedToolStripItems[tool];
						list.Remove(task);
						if (list.Count == 0)
						{
							m_lockedToolStripItems.Remove(tool);
							return true;
						}
					}
				}
			}
			else
			{
				throw new Exception("Invalid invoker in LockInvoker");
			}
			return false;
		}

		#endregion

		#region Controller

		/// <summary>
		/// Called when a worker has completed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
		private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			TaskWorker thread = sender as TaskWorker;
			lock (ms_addWorkerLock)
			{
				// Removing the finished worker first means AreTasksInProgress no longer counts it
				// when the buttons are re-enabled below.
				m_workerThreads.Remove(thread);
			}
			lock (ms_redoLock)
			{
				// Each button set is re-enabled only if its stack has entries, so an empty history
				// leaves them off.
				if (m_redoStack.Count > 0)
				{
					EnableRedoInvokers();
				}
			}
			bool hasUndo;
			lock (ms_undoLock)
			{
				hasUndo = m_undoStack.Count > 0;
			}
			if (hasUndo)
			{
				EnableUndoInvokers();
			}
		}

		#endregion

		#region Invoker helpers

		/// <summary>
		/// Loops through all the undo invokers and disables them.
		/// </summary>
		private void DisableUndoInvokers()
		{
			// The flags skip repeated toggles. All invokers start disabled in this bookkeeping,
			// because the fields default to false.
			if (m_undoInvokersEnabled)
			{
				// Control and menu item properties must be set on the UI thread, so calls from a
				// worker thread are marshalled through the synchronizer.
				if (TaskManager.Instance.Synchronizer.InvokeRequired)
				{
					foreach (Control control in m_undoControls)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnDisableControlInvoker, new object[] { control });
					}
					foreach (ToolStripItem menuItem in m_undoToolStripItems)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnDisableMenuInvoker, new object[] { menuItem });
					}
				}
				else
				{
					foreach (Control control in m_undoControls)
					{
						DoDisableInvoker(control);
					}
					foreach (ToolStripItem menuItem in m_undoToolStripItems)
					{
						DoDisableInvoker(menuItem);
					}
				}
				m_undoInvokersEnabled = false;
			}
		}
		/// <summary>
		/// Loops through all the redo invokers and disables them.
		/// </summary>
		private void DisableRedoInvokers()
		{
			if (m_redoInvokersEnabled)
			{
				if (TaskManager.Instance.Synchronizer.InvokeRequired)
				{
					foreach (Control control in m_redoControls)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnDisableControlInvoker, new object[] { control });
					}
					foreach (ToolStripItem menuItem in m_redoToolStripItems)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnDisableMenuInvoker, new object[] { menuItem });
					}
				}
				else
				{
					foreach (Control control in m_redoControls)
					{
						DoDisableInvoker(control);
					}
					foreach (ToolStripItem menuItem in m_redoToolStripItems)
					{
						DoDisableInvoker(menuItem);
					}
				}
				m_redoInvokersEnabled = false;
			}
		}

		/// <summary>
		/// Disables the specified invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		private void DoDisableInvoker(Control invoker)
		{
			invoker.Enabled = false;
		}

		/// <summary>
		/// Disables the specified invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		private void DoDisableInvoker(ToolStripItem invoker)
		{
			invoker.Enabled = false;
		}

		/// <summary>
		/// Loops through all the undo invokers and enables them.
		/// </summary>
		private void EnableUndoInvokers()
		{
			// Even with items on the stack, undo stays off while any undoable task is still
			// pending or running.
			if (!m_undoInvokersEnabled && !AreTasksInProgress())
			{
				if (TaskManager.Instance.Synchronizer.InvokeRequired)
				{
					foreach (Control control in m_undoControls)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnEnableControlInvoker, new object[] { control });
					}
					foreach (ToolStripItem menuItem in m_undoToolStripItems)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnEnableMenuInvoker, new object[] { menuItem });
					}
				}
				else
				{
					foreach (Control control in m_undoControls)
					{
						DoEnableInvoker(control);
					}
					foreach (ToolStripItem menuItem in m_undoToolStripItems)
					{
						DoEnableInvoker(menuItem);
					}
				}
				m_undoInvokersEnabled = true;
			}
		}

		/// <summary>
		/// Loops through all the redo invokers and enables them.
		/// </summary>
		private void EnableRedoInvokers()
		{
			if (!m_redoInvokersEnabled && !AreTasksInProgress())
			{
				if (TaskManager.Instance.Synchronizer.InvokeRequired)
				{
					foreach (Control control in m_redoControls)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnEnableControlInvoker, new object[] { control });
					}
					foreach (ToolStripItem menuItem in m_redoToolStripItems)
					{
						TaskManager.Instance.Synchronizer.Invoke(OnEnableMenuInvoker, new object[] { menuItem });
					}
				}
				else
				{
					foreach (Control control in m_redoControls)
					{
						DoEnableInvoker(control);
					}
					foreach (ToolStripItem menuItem in m_redoToolStripItems)
					{
						DoEnableInvoker(menuItem);
					}
				}
				m_redoInvokersEnabled = true;
			}
		}

		/// <summary>
		/// Enables the specified invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		private void DoEnableInvoker(Control invoker)
		{
			invoker.Enabled = true;
		}

		/// <summary>
		/// Enables the specified invoker.
		/// </summary>
		/// <param name="invoker">The invoker.</param>
		private void DoEnableInvoker(ToolStripItem invoker)
		{
			invoker.Enabled = true;
		}

		#endregion

		#region Members

		/// <summary>
		/// UndoCount Property
		/// </summary>
		/// <value>The undo count.</value>
		public int UndoCount
		{
			get { return m_undoStack.Count; }
		}
		/// <summary>
		/// RedoCount Property
		/// </summary>
		/// <value>The redo count.</value>
		public int RedoCount
		{
			get { return m_redoStack.Count; }
		}

		/// <summary>
		/// Synchronizer Property
		/// </summary>
		/// <value>The synchronizer.</value>
		public ISynchronizeInvoke Synchronizer
		{
			get { return m_synchronizer; }
			set
			{
				m_synchronizer = value;
			}
		}


		/// <summary>
		/// UndoStack Property
		/// </summary>
		private Stack<HistoryItem> m_undoStack;
		/// <summary>
		/// RedoStack Property
		/// </summary>
		private Stack<HistoryItem> m_redoStack;
		/// <summary>
		/// WorkerThreads Property
		/// </summary>
		private List<TaskWorker> m_workerThreads;
		/// <summary>
		/// _taskFromRedo Property
		/// </summary>
		private bool m_taskFromRedo;

		/// <summary>
		/// _undoInvokersenabled Property
		/// </summary>
		private bool m_undoInvokersEnabled;
		/// <summary>
		/// _redoInvokersEnabled Property
		/// </summary>
		private bool m_redoInvokersEnabled;
		/// <summary>
		/// _synchronizer Property
		/// </summary>
		private ISynchronizeInvoke m_synchronizer;

		internal delegate void ChangeControlInvokerProperty(Control invoker);
		private ChangeControlInvokerProperty OnDisableControlInvoker;
		internal delegate void ChangeMenuInvokerProperty(ToolStripItem invoker);
		private ChangeMenuInvokerProperty OnDisableMenuInvoker;
		private ChangeControlInvokerProperty OnEnableControlInvoker;
		private ChangeMenuInvokerProperty OnEnableMenuInvoker;

		/// <summary>
		/// UndoControls Property
		/// </summary>
		private List<Control> m_undoControls;
		/// <summary>
		/// UndoToolStripItems Property
		/// </summary>
		private List<ToolStripItem> m_undoToolStripItems;
		/// <summary>
		/// RedoControls Property
		/// </summary>
		private List<Control> m_redoControls;
		/// <summary>
		/// RedoToolStripItems Property
		/// </summary>
		private List<ToolStripItem> m_redoToolStripItems;
		/// <summary>
		/// _pendingTasks Property
		/// </summary>
		private Dictionary<Task, bool> m_pendingTasks;
		/// <summary>
		/// LockedControls Property
		/// </summary>
		private Dictionary<Control, List<Task>> m_lockedControls;
		/// <summary>
		/// LockedToolStripItems Property
		/// </summary>
		private Dictionary<ToolStripItem, List<Task>> m_lockedToolStripItems;

		#endregion
	}
}
