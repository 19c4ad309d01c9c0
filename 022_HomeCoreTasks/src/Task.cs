/*
 * Runs a Command's execute, undo or redo while disabling the UI elements registered as its
 * invokers, then reports the outcome. Each entry point calls PreTaskOperation, then the command,
 * then PostTaskOperation. PostTaskOperation re-enables the elements, tells TaskManager.Instance
 * about non-undo runs and raises OnSuccess or OnFailure according to Command.Succeeded. The Async
 * variants fit the DoWorkEventHandler signature so a BackgroundWorker can run them. Command must
 * be set before any of them is called.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Home.Core.Tasks
{
    public class Task
    {
        public delegate void TaskSucceded(object result);
        public delegate void TaskFailed(object result);

        private Command m_command;
        private TaskManager.TaskBinder m_binder;
        /// <summary>
        /// Defaults to true, so redo history is cleared on execute unless a caller opts out.
        /// </summary>
        private bool m_clearRedoWhenExecuted = true;
        /// <summary>
        /// Set true by PreTaskOperation and reset only at the very end of PostTaskOperation.
        /// </summary>
        private bool m_inProgress;

        public Command Command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        internal TaskManager.TaskBinder Binder
        {
            get { return m_binder; }
        }

        public bool InProgress
        {
            get { return m_inProgress; }
            set { m_inProgress = value; }
        }

        public bool ClearRedoStackOnExecute
        {
            get { return m_clearRedoWhenExecuted; }
            set { m_clearRedoWhenExecuted = value; }
        }

        public event TaskSucceded OnSuccess;
        public event TaskFailed OnFailure;

        public Task( )
        {
            // The binder keeps the Control and ToolStripItem lists that DisableControls and
            // EnableControls switch off and on.
            m_binder = new TaskManager.TaskBinder( this );
        }

        /// <summary>
        /// Only Control and ToolStripItem are accepted, and anything else throws. Register invokers
        /// before execution, because the binder disables only what it already holds.
        /// </summary>
        public void AddInvokerToDisableUntilDone( object invoker )
        {
            if (invoker is Control)
            {
                m_binder.Controls.Add((Control)invoker);
            }
            else if (invoker is ToolStripItem)
            {
                m_binder.ToolStripItems.Add((ToolStripItem)invoker);
            }
            else
                throw new Exception("Invoker not supported");
        }
       
        public void Execute( )
        {
            PreTaskOperation( );

            object result = m_command.Execute( );

            PostTaskOperation( result, false );
        }
        public void ExecuteAsync( object sender, DoWorkEventArgs args )
        {
            Execute( );
        }
        
        public void Undo(  )
        {
			PreTaskOperation( );

            object result = m_command.Undo( );

            PostTaskOperation( result, true );
        }

        public void UndoAsync( object sender, DoWorkEventArgs args )
        {
            Undo( );
        }


        /// <summary>
        /// Redo reruns Execute and reports with undoing false, so TaskManager is notified just as
        /// for a first execution.
        /// </summary>
        public void Redo( )
        {
			PreTaskOperation( );

            object result = m_command.Execute( );

            PostTaskOperation( result, false );
        }

        public void RedoAsync( object sender, DoWorkEventArgs args )
        {
            Redo( );
        }



        private void PreTaskOperation( )
        {
            m_inProgress = true;
            m_binder.DisableControls( );
        }

        private void PostTaskOperation( object result , bool undoing)
        {

            m_binder.EnableControls( );

            //cache reference for threadsafety
            var successEvent = OnSuccess;
            var failEvent = OnFailure;

            if ( m_command.Succeeded )
            {
                // Undo outcomes are not reported to TaskManager, only raised as events.
                if ( undoing == false )
                    TaskManager.Instance.TaskSuccedded( this );

                if ( successEvent != null )
                {
                    // For a multicast delegate, Target is the target of the last handler.
                    // BeginInvoke queues the call on that control's thread and returns without
                    // waiting.
                    if ( successEvent.Target is Control )
                    {

                        Control control = successEvent.Target as Control;

                        control.BeginInvoke( successEvent, result );
                    }
                    else
                        successEvent( result );
                }
            }
            else
            {
                if ( undoing == false )
                    TaskManager.Instance.TaskFailed( this );

                if ( failEvent != null )
                {
                    if ( failEvent.Target is Control )
                    {
                        Control control = failEvent.Target as Control;

                        control.BeginInvoke( failEvent, result );
                    }
                    else
                        failEvent( result );
                }
            }


            // Because BeginInvoke is asynchronous, handlers may run after InProgress is already
            // false.
            m_inProgress = false;
        }
    }
}
