using System;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Selection;
using Pridaren.Dom.Internal;
using Pridaren.Collections;
using Pridaren.Dom.Editors.Internal;

namespace Pridaren.Dom.Editors
{
	/// <summary>
	/// Logical Command recorder for the Dom.
	/// This class assumes that any changes occurring within the Dom are
	/// created because of a Command associated with this recorder.
	/// For this reason, encourage Command creators to provide easy to use public interfaces
	/// That allow them to create Commands before the change actually occurs. Once the change
	/// has started the Recorder will start recording the actions automatically.
	/// </summary>
	public class DomRecorder : LogicalCommandRecorder<Path<DomObject>>, IDisposable
	{
		/// <summary>
		/// The recorder listens to the after-change events and builds an inverse command for every
		/// change made while recording.
		/// </summary>
		private DomRepository m_repository;

		/// <summary>
		/// Create a Dom recorder.
		/// Recorders are supplied with the Selection mechanism so they are aware of what is selected,
		/// and also are capable of generating a command identifier by which to uniquely identify
		/// a particular command.
		/// </summary>
		/// <param name="repository">The repository whose changes are recorded.</param>
		/// <param name="selection">The multiselection mechanism used by selectable objects.</param>
		public DomRecorder(
						DomRepository repository,
						Multiselection<Path<DomObject>> selection
		) : base(selection, false)
		{
			// The false argument is forwarded to the base recorder; its meaning is defined by
			// LogicalCommandRecorder.
			m_repository = repository;

			// Subscribing here means every change to the repository reaches the recorder until
			// Dispose is called.
			m_repository.AttributeChanged += new EventHandler<AttributeEventArgs>(AttributeChanged);
			m_repository.ValueChanged += new EventHandler<ValueEventArgs>(ValueChanged);
			m_repository.ChildInserted += new EventHandler<ChildEventArgs>(ChildInserted);
			m_repository.ChildRemoved += new EventHandler<ChildEventArgs>(ChildRemoved);
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose this recorder.
		/// Once it's no longer in use it should be disposed to release the event hooks.
		/// </summary>
		public void Dispose()
		{
			// Without this, the repository keeps a reference to the recorder and goes on calling
			// it after it has been discarded.
			m_repository.AttributeChanged -= new EventHandler<AttributeEventArgs>(AttributeChanged);
			m_repository.ValueChanged -= new EventHandler<ValueEventArgs>(ValueChanged);
			m_repository.ChildInserted -= new EventHandler<ChildEventArgs>(ChildInserted);
			m_repository.ChildRemoved -= new EventHandler<ChildEventArgs>(ChildRemoved);
		}

		#endregion

		#region Record changes
		private void AttributeChanged(object sender, AttributeEventArgs e)
		{
			// Changes made while not recording, including those applied by Do or Undo, are not
			// wrapped into new commands.
			if (IsRecording)
				Record(new SetAttributeCommand(Localization.Attribute, e.DomObject, e.MetaAttribute, e.OldValue, e.NewValue));
		}

		private void ValueChanged(object sender, ValueEventArgs e)
		{
			if (IsRecording)
				Record(new SetValueCommand(Localization.Value, e.DomObject, e.OldValue, e.NewValue));
		}

		private void ChildInserted(object sender, ChildEventArgs e)
		{
			if (IsRecording)
				Record(new InsertChildCommand(Localization.Child, e.Parent, e.MetaElement, e.Index, e.NewChild));
		}

		/// <summary>
		/// The recorded removal stores the child and its index so that undoing it inserts the child
		/// back at the same position.
		/// </summary>
		private void ChildRemoved(object sender, ChildEventArgs e)
		{
			if (IsRecording)
				Record(new RemoveChildCommand(Localization.RemoveChild, e.Parent, e.MetaElement, e.Index, e.OldChild));
		}
		#endregion
	}
}
