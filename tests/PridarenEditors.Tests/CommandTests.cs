/*
 * Checks the logical-command recorder, list commands and the command queue's dirty flag. Each test
 * starts from the list "a","b" with "a" selected and a recorder over that selection. The Insert
 * helper changes the list and then records a matching command, and DoLogicalCommand groups what is
 * recorded inside it into one undo step named by its caller. Recorder events can reject a command,
 * which rolls it back and reports it.
 */
using System.Collections.Generic;
using NUnit.Framework;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Selection;

namespace PridarenEditors.Tests
{
    public class CommandTests
    {
        private List<string> m_list;
        private Multiselection<string> m_selection;
        /// <summary>
        /// Owns the CommandQueue the tests undo and redo through.
        /// </summary>
        private LogicalCommandRecorder<string> m_recorder;

        [SetUp]
        public void SetUp()
        {
            m_list = new List<string> { "a", "b" };
            m_selection = new Multiselection<string>();
            m_selection.Set("a");
            m_recorder = new LogicalCommandRecorder<string>(m_selection);
        }

        /// <summary>Records an insert the way an edited model does: change first, then the command.</summary>
        private void Insert(int index, string item)
        {
            m_list.Insert(index, item);
            // Recording after the change lets the command undo it later.
            m_recorder.Record(new InsertItemCommand<string>("Insert", m_list, index, item));
        }

        [Test]
        public void LogicalCommandUndoesAsOneStepAndRestoresSelection()
        {
            // Two inserts and a selection change make up one logical command.
            m_recorder.DoLogicalCommand(() => { Insert(2, "c"); Insert(3, "d"); m_selection.Set("d"); }, "Add two");

            CommandQueue queue = m_recorder.CommandQueue;
            Assert.AreEqual("Add two", queue.UndoName);
            // One Undo removes both inserts and puts the selection back to "a".
            queue.Undo();
            CollectionAssert.AreEqual(new[] { "a", "b" }, m_list);
            CollectionAssert.AreEqual(new[] { "a" }, m_selection);
            Assert.IsFalse(queue.CanUndo);
            queue.Redo();
            CollectionAssert.AreEqual(new[] { "a", "b", "c", "d" }, m_list);
            CollectionAssert.AreEqual(new[] { "d" }, m_selection);
        }

        [Test]
        public void CommandRejectedAtItsEndIsRolledBackAndReported()
        {
            string reported = null;
            bool cancelled = false;
            m_recorder.InvalidCommand += (s, e) => reported = e.Message;
            m_recorder.CommandCancelled += (s, e) => cancelled = true;
            // Throwing at the end rejects the command after its inserts have been made.
            m_recorder.CommandEnding += (s, e) => { throw new InvalidCommandException("no"); };

            m_recorder.DoLogicalCommand(() => Insert(0, "z"), "Bad");

            Assert.AreEqual("no", reported);
            Assert.IsTrue(cancelled);
            CollectionAssert.AreEqual(new[] { "a", "b" }, m_list);
            // A rolled-back command leaves nothing on the queue.
            Assert.IsFalse(m_recorder.CommandQueue.CanUndo);
        }

        [Test]
        public void NothingIsRecordedWhileUndoing()
        {
            m_recorder.DoLogicalCommand(() => Insert(0, "z"), "Add");
            // Undo changes the list without going through Insert, so the recorder adds no command.
            m_recorder.CommandQueue.Undo();

            Assert.IsFalse(m_recorder.CommandQueue.CanUndo);
            Assert.IsTrue(m_recorder.CommandQueue.CanRedo);
        }

        [Test]
        public void ListCommandsDoAndUndo()
        {
            // Insert 9 at 1 gives 1,9,2,3; removing 3 at index 3 gives 1,9,2; changing index 0
            // from 1 to 7 gives 7,9,2.
            var list = new System.Collections.ArrayList { 1, 2, 3 };
            var commands = new Command[]
            {
                new ListInsertCommand("i", list, 9, 1),
                new ListRemoveCommand("r", list, 3, 3),
                new ListChangeCommand("c", list, 1, 7, 0),
            };
            foreach (Command command in commands)
                command.Do();
            CollectionAssert.AreEqual(new[] { 7, 9, 2 }, list);
            // Undone in reverse, because the remove at index 3 depends on the earlier insert.
            for (int i = commands.Length - 1; i >= 0; i--)
                commands[i].Undo();
            CollectionAssert.AreEqual(new[] { 1, 2, 3 }, list);
        }

        [Test]
        public void QueueIsDirtyUntilMarkedCleanAndAgainAfterUndo()
        {
            var queue = new CommandQueue();
            int changes = 0;
            queue.DirtyChanged += (s, e) => changes++;
            var insert = new ListInsertCommand("i", new System.Collections.ArrayList(), 1, 0);
            insert.Do();
            queue.Add(insert);
            Assert.IsTrue(queue.Dirty);
            queue.Dirty = false;
            queue.Undo();
            // Undo moves the queue away from the state marked clean, and Redo returns to it.
            Assert.IsTrue(queue.Dirty);
            queue.Redo();
            Assert.IsFalse(queue.Dirty);
            // Four changes: dirty on Add, clean on the set, dirty on Undo, clean on Redo.
            Assert.AreEqual(4, changes);
        }
    }
}
