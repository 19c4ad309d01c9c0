using System.Collections.Generic;

namespace Home.Object
{
	// The object's resources, localised items and metadata know the object they were added to
	// (IParentable), and resources and localised items can be copied for pasting.

	public abstract partial class ObjectResource : IParentable
	{
		private IObjectDef m_owner;
		private readonly List<ResourceOverride> m_overrides = new List<ResourceOverride>();

		[System.ComponentModel.Browsable(false)]
		public IParentable Parent { get { return m_owner as IParentable; } }

		[System.ComponentModel.Browsable(false)]
		public object ParentObject { get { return m_owner; } }

		/// <summary>The resource's overrides, in the order they are tried.</summary>
		[System.ComponentModel.Browsable(false)]
		public IList<ResourceOverride> Overrides { get { return m_overrides.AsReadOnly(); } }

		[System.ComponentModel.Browsable(false)]
		public bool HasOverrides { get { return m_overrides.Count > 0; } }

		public void AddResourceOverride(ResourceOverride o)
		{
			o.Owner = this;
			m_overrides.Add(o);
			OverridesChanged();
		}

		public void DeleteOverride(ResourceOverride o)
		{
			if (m_overrides.Remove(o))
			{
				o.Owner = null;
				OverridesChanged();
			}
		}

		/// <summary>Moves the override at oldIndex to newIndex; false if either is out of range.</summary>
		public bool MoveOverride(int oldIndex, int newIndex)
		{
			if (oldIndex < 0 || oldIndex >= m_overrides.Count || newIndex < 0 || newIndex >= m_overrides.Count)
			{
				return false;
			}
			ResourceOverride o = m_overrides[oldIndex];
			m_overrides.RemoveAt(oldIndex);
			m_overrides.Insert(newIndex, o);
			OverridesChanged();
			return true;
		}

		internal void LoadOverride(string locale, string file, string minAge, string parentalControlLevel)
		{
			int age, level;
			int.TryParse(minAge, out age);
			int.TryParse(parentalControlLevel, out level);
			m_overrides.Add(new ResourceOverride(locale, file, age, level) { Owner = this });
		}

		internal void OverridesChanged()
		{
			OnChanged(new ResourceEventArgs(Name, Name, null, ResourceEventArgs.ResourceChangedEventType.kOverridesChanged));
		}
	}

	public partial class ObjectLocalResource : IObjectClonable
	{
		public IParentable Clone(IObjectDef owner)
		{
			ObjectLocalResource copy = new ObjectLocalResource(Name, Type, File, DeferredLoading);
			foreach (ResourceOverride o in Overrides)
			{
				copy.LoadOverride(o.Locale, o.Filename, o.MinAge.ToString(), o.ParentalControlLevel.ToString());
			}
			return copy;
		}
	}

	public partial class ObjectLocalisedItem : IParentable, IObjectClonable
	{
		private IObjectDef m_owner;

		[System.ComponentModel.Browsable(false)]
		public IParentable Parent { get { return m_owner as IParentable; } }

		[System.ComponentModel.Browsable(false)]
		public object ParentObject { get { return m_owner; } }

		public IParentable Clone(IObjectDef owner)
		{
			ObjectLocalisedItem copy = new ObjectLocalisedItem(Reference);
			foreach (KeyValuePair<string, string> phrase in m_data)
			{
				copy.m_data[phrase.Key] = phrase.Value;
			}
			return copy;
		}
	}

	public partial class ObjectMetadata : IParentable
	{
		private IObjectDef m_owner;

		[System.ComponentModel.Browsable(false)]
		public IParentable Parent { get { return m_owner as IParentable; } }

		[System.ComponentModel.Browsable(false)]
		public object ParentObject { get { return m_owner; } }
	}
}
