using System;
using Pridaren.Editors;
using Pridaren.Editors.Plugins;

namespace Pridaren.Dom.Editors
{
	/// <summary>
	/// Plugin to validate DOM changes.
	/// This plugin simpilfies the interface a tool may need to use to validate changes.
	/// You need not implement this interface yourself, instead you may derive from the
	/// DomValidatorPlugin class which provides the basis for an IDomValidator.
	/// </summary>
	public interface IDomValidator
	{
		/// <summary>
		/// Subscribe to events raised by a DomRepository.
		/// </summary>
		/// <param name="repository">The repository whose changes should be watched.</param>
		void Subscribe(DomRepository repository);

		/// <summary>
		/// Stop subscribing to a DomRepository.
		/// </summary>
		/// <param name="repository">The repository whose changes should no longer be watched.</param>
		void Unsubscribe(DomRepository repository);
	}

	/// <summary>
	/// Base class to simplify creation of validation plugins.
	/// This class provides overridable event handlers.
	/// </summary>
	public abstract class DomValidatorPlugin : PluginBase, IDomValidator
	{
		/// <summary>
		/// Implementation method for IDomValidator in this base class.
		/// Subscribes to the changing events of the repository.
		/// </summary>
		/// <param name="repository"></param>
		public void Subscribe(DomRepository repository)
		{
			// Each handler is added once per call, so subscribing twice to the same repository
			// runs every handler twice for each change.
			repository.AttributeChanging += new EventHandler<AttributeEventArgs>(OnAttributeChanging);
			repository.ChildRemoving += new EventHandler<ChildEventArgs>(OnChildRemoving);
			repository.ChildInserting += new EventHandler<ChildEventArgs>(OnChildInserting);
			repository.ValueChanging += new EventHandler<ValueEventArgs>(OnValueChanging);
		}

		/// <summary>
		/// Implementation method for IDomValidator in this base class.
		/// Unsubscribes from the changing events of the repository.
		/// </summary>
		/// <param name="repository"></param>
		public void Unsubscribe(DomRepository repository)
		{
			// Removal matches by target and method, so a newly built delegate detaches the handler
			// that Subscribe added; calling this without a prior Subscribe changes nothing.
			repository.AttributeChanging -= new EventHandler<AttributeEventArgs>(OnAttributeChanging);
			repository.ChildRemoving -= new EventHandler<ChildEventArgs>(OnChildRemoving);
			repository.ChildInserting -= new EventHandler<ChildEventArgs>(OnChildInserting);
			repository.ValueChanging -= new EventHandler<ValueEventArgs>(OnValueChanging);
		}

		#region Validation Events
		/// <summary>
		/// Handler for when an attribute on an object is about to change.
		/// The changes may be examined and the new value changed to any valid value.
		/// </summary>
		/// <param name="sender">The DomRepository.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnAttributeChanging(object sender, AttributeEventArgs e)
		{
		}
		/// <summary>
		/// Handler for when a value on an object is about to change.
		/// The changes may be examined and the new value changed to any valid value.
		/// </summary>
		/// <param name="sender">The DomRepository.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnValueChanging(object sender, ValueEventArgs e)
		{
		}
		/// <summary>
		/// Handler for when a child is about to be inserted into an object.
		/// The new child may be excluded.
		/// </summary>
		/// <param name="sender">The DomRepository.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnChildInserting(object sender, ChildEventArgs e)
		{
		}
		/// <summary>
		/// Handler for when a child is about to be removed from an object.
		/// The child may not be removed.
		/// </summary>
		/// <param name="sender">The DomRepository.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnChildRemoving(object sender, ChildEventArgs e)
		{
		}
		#endregion
	}
}
