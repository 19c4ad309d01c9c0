/*
 * Drives the shared TaskManager singleton with Counter commands. The tests cover a synchronous run
 * with undo and redo, a failed run, and a background run that completes or is cancelled. Each test
 * reinitialises the manager, clears its history and registers a new undo button, whose Enabled
 * shows whether anything can be undone. Order attributes fix the sequence, because the last test
 * leaves a stopped task pending.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Home.Core.Tasks.Tests
{
    [TestFixture]
    public class TaskManagerTests
    {
        /// <summary>
        /// Execute adds one to Value and returns it, and Undo takes one away. Gate holds Execute
        /// until it is set, and Button records its own Enabled state during Execute.
        /// </summary>
        private class Counter : Command
        {
            public int Value;
            public bool ButtonWasEnabled = true;
            public Button Button;
            public bool Fail;
            public ManualResetEvent Gate;

            public override object Execute()
            {
                if (Gate != null)
                    Gate.WaitOne();
                if (Button != null)
                    ButtonWasEnabled = Button.Enabled;
                // A failed run still increments Value, which AFailedTaskIsNotUndoable relies on.
                Succeeded = !Fail;
                return ++Value;
            }

            public override object Undo()
            {
                Succeeded = true;
                return --Value;
            }
        }

        private Button m_undo;

        [SetUp]
        public void Init()
        {
            TaskManager.Instance.Initialize(new Control());
            TaskManager.Instance.ClearHistory();
            m_undo = new Button();
            TaskManager.Instance.AddUndoInvoker(m_undo);
        }

        [Test, Order(1)]
        public void TasksRunUndoAndRedoWithInvokersDisabledMeanwhile()
        {
            Button invoker = new Button();
            Counter counter = new Counter { Button = invoker };
            Task task = new Task { Command = counter };
            task.AddInvokerToDisableUntilDone(invoker);
            object result = null;
            task.OnSuccess += r => result = r;

            TaskManager.Instance.AddTask(task, false);
            // Passing false runs the task at once, so OnSuccess has already fired with 1.
            Assert.AreEqual(1, result);
            // The invoker was disabled while Execute ran and is enabled again afterward.
            Assert.IsFalse(counter.ButtonWasEnabled);
            Assert.IsTrue(invoker.Enabled);
            Assert.IsTrue(m_undo.Enabled);

            TaskManager.Instance.Undo();
            Assert.AreEqual(0, counter.Value);
            // With the only task undone, the undo button is disabled.
            Assert.IsFalse(m_undo.Enabled);
            TaskManager.Instance.Redo();
            Assert.AreEqual(1, counter.Value);
            Assert.IsTrue(m_undo.Enabled);
        }

        [Test, Order(2)]
        public void AFailedTaskIsNotUndoable()
        {
            Task task = new Task { Command = new Counter { Fail = true } };
            bool failed = false;
            task.OnFailure += r => failed = true;
            TaskManager.Instance.AddTask(task, false);
            Assert.IsTrue(failed);
            Assert.IsFalse(TaskManager.Instance.AreTasksInProgress());
            TaskManager.Instance.Undo();
            // Undo has nothing to reverse, so Value stays at the 1 left by the failed Execute.
            Assert.AreEqual(1, ((Counter)task.Command).Value);
        }

        // Last: the stopped task stays pending in the shared TaskManager.
        [Test, Order(3)]
        public void BackgroundTaskCompletesOrIsStopped()
        {
            ManualResetEvent done = new ManualResetEvent(false);
            Task task = new Task { Command = new Counter() };
            task.OnSuccess += r => done.Set();
            TaskManager.Instance.AddTask(task, true);
            // The background run must signal success within five seconds.
            Assert.IsTrue(done.WaitOne(5000));

            Counter blocked = new Counter { Gate = new ManualResetEvent(false) };
            Task stuck = new Task { Command = blocked };
            TaskManager.Instance.AddTask(stuck, true);
            Assert.IsTrue(TaskManager.Instance.AreTasksInProgress());
            // The pause gives the worker time to start and block on Gate before the cancel.
            Thread.Sleep(200);
            TaskManager.Instance.CancelAllAsyncTasks();
            blocked.Gate.Set();
            Thread.Sleep(200);
            // Value is still 0 after the gate opens, so the cancelled command never got past its
            // increment.
            Assert.AreEqual(0, blocked.Value);
        }
    }
}
