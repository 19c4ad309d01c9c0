/*
 * Supplies property-grid descriptors for prefab instance objects. It collects the editable
 * properties of every prefab the instance references and wraps each one so that reads and writes
 * go to the instance's override data instead of the prefab. Each wrapper finds that override data
 * again on every call through PrefabOverride.GetOverrideDataObjectFromAttribute. Only SetValue
 * asks it to create the data when it is missing. Properties are grouped by prefab under the
 * category "<prefab name> Properties".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;

namespace Pridaren.Games.Editors.Internal
{
	public class PrefabInstanceProperties : DomTypeDescriptorInterface
	{
		protected override bool CanAttach(DomObject domObject)
		{
			return domObject.CanCreateInterface<PrefabInstance>();
		}

		public override IEnumerable<PropertyDescriptor> GetPropertyDescriptors()
		{
			List<PropertyDescriptor> properties = new List<PropertyDescriptor>();

			PrefabInstance instance = InternalObject.CreateInterface<PrefabInstance>();

			// Each prefab returned for the instance's reference contributes the descriptors from
			// all of its IEditableProperties interfaces.
			IEnumerable<DomObject> prefabs = instance.GetPrefabs(instance.PrefabReference);
			
			foreach (DomObject prefab in prefabs)
			{
				IEnumerable<IEditableProperties> interfaces = prefab.CreateInterfaces<IEditableProperties>();
				foreach (IEditableProperties props in interfaces)
				{
					foreach (PropertyDescriptor descriptor in props.GetPropertyDescriptors())
					{
						// Descriptors that are not DomPropertyDescriptor are dropped; the wrapper
						// needs the DOM path they carry.
						DomPropertyDescriptor dpd = descriptor as DomPropertyDescriptor;

						if (dpd != null)
						{
							AttributePropertyDescriptor apd = dpd as AttributePropertyDescriptor;

							if (apd != null)
							{
								// Attribute descriptors for the collection's id attribute are left
								// out, so the grid offers no override of a prefab's id.
								// Non-attribute DOM descriptors are always wrapped.
								if (apd.MetaAttribute.Name != InternalObject.Collection.IdAttribute)
								{
									properties.Add(new PrefabPropertyDescriptor(InternalObject, prefab, dpd));
								}
							}
							else
							{
								properties.Add(new PrefabPropertyDescriptor(InternalObject, prefab, dpd));
							}
						}
					}
				}
			}

			return properties;
		}

		/// <summary>
		/// Wraps one prefab property for one instance. Only the name is copied from the wrapped
		/// descriptor; its attribute metadata is passed as null, and Category is supplied below.
		/// </summary>
		private class PrefabPropertyDescriptor : PropertyDescriptor
		{
			DomObject m_instance;
			DomObject m_prefab;
			DomPropertyDescriptor m_descriptor;

			public PrefabPropertyDescriptor(DomObject instance, DomObject prefab, DomPropertyDescriptor descriptor)
				: base(descriptor.Name, null)
			{
				m_instance = instance;
				m_prefab = prefab;
				m_descriptor = descriptor;
			}

			/// <summary>
			/// Returns true only when override data already exists, sits directly under the
			/// instance's override structure and differs from its default.
			/// </summary>
			public override bool CanResetValue(object component)
			{
				DomMetaAttribute attribute = null;
				PrefabInstance instance = m_instance.CreateInterface<PrefabInstance>();
				PrefabOverride poverride = instance.PrefabOverride;
				AttributePropertyDescriptor apd = m_descriptor as AttributePropertyDescriptor;
				if (apd != null)
				{
					attribute = apd.MetaAttribute;
				}

				// A final argument of false means look up without creating, so an untouched
				// property yields null here and cannot be reset.
				DomObject overrideData = poverride.GetOverrideDataObjectFromAttribute(m_prefab.CreateInterface<IPrefab>(), m_descriptor.Path, attribute, false);
				if (overrideData == null)
				{
					return false;
				}

				// For an attribute override, the object holding it must be a direct child of a
				// PrefabOverride.
				if (attribute != null)
				{
					if (!overrideData.Parent.CanCreateInterface<PrefabOverride>())
					{
						return false;
					}
				}
				else
				{
					// For an element value, climb ancestors until one can act as an IPrefab. That
					// prefab's parent must then be a PrefabOverride.
					DomObject parent = overrideData.Parent;
					while (!parent.CanCreateInterface<IPrefab>())
					{
						parent = parent.Parent;
					}

					if (!parent.Parent.CanCreateInterface<PrefabOverride>())
					{
						return false;
					}
				}

				if (attribute != null)
				{
					return !overrideData.IsAttributeSetToDefault(attribute);
				}
				else
				{
					return !overrideData.IsValueDefault;
				}
			}

			public override Type ComponentType
			{
				get { return m_descriptor.ComponentType; }
			}

			public override object GetValue(object component)
			{
				DomMetaAttribute attribute = null;
				PrefabInstance instance = m_instance.CreateInterface<PrefabInstance>();
				PrefabOverride poverride = instance.PrefabOverride;
				AttributePropertyDescriptor apd = m_descriptor as AttributePropertyDescriptor;
				if (apd != null)
				{
					attribute = apd.MetaAttribute;
				}

				// Looks up existing override data without creating it, then reads either the
				// attribute or the element's Value.
				DomObject overrideData = poverride.GetOverrideDataObjectFromAttribute(m_prefab.CreateInterface<IPrefab>(), m_descriptor.Path, attribute, false);

				if (attribute != null)
				{
					return overrideData.GetAttribute(attribute);
				}

				return overrideData.Value;
			}

			/// <summary>
			/// The read-only flag, type, serialization, editor and converter all come from the
			/// wrapped descriptor, so the property looks and edits the same as on the prefab.
			/// </summary>
			public override bool IsReadOnly
			{
				get { return m_descriptor.IsReadOnly; }
			}

			public override Type PropertyType
			{
				get { return m_descriptor.PropertyType; }
			}

			public override void ResetValue(object component)
			{
				DomMetaAttribute attribute = null;
				PrefabInstance instance = m_instance.CreateInterface<PrefabInstance>();
				PrefabOverride poverride = instance.PrefabOverride;
				AttributePropertyDescriptor apd = m_descriptor as AttributePropertyDescriptor;
				if (apd != null)
				{
					attribute = apd.MetaAttribute;
				}

				DomObject overrideData = poverride.GetOverrideDataObjectFromAttribute(m_prefab.CreateInterface<IPrefab>(), m_descriptor.Path, attribute, false);

				// Reset writes null into the existing override object rather than removing that
				// object.
				if (attribute != null)
				{
					overrideData.SetAttribute(attribute, null);
				}
				else
				{
					overrideData.Value = null;
				}
			}

			public override void SetValue(object component, object value)
			{
				DomMetaAttribute attribute = null;
				PrefabInstance instance = m_instance.CreateInterface<PrefabInstance>();
				PrefabOverride poverride = instance.PrefabOverride;
				AttributePropertyDescriptor apd = m_descriptor as AttributePropertyDescriptor;
				if (apd != null)
				{
					attribute = apd.MetaAttribute;
				}

				// Passing true creates the override data if it is missing, so the first edit of a
				// property builds its storage under the instance.
				DomObject overrideData = poverride.GetOverrideDataObjectFromAttribute(m_prefab.CreateInterface<IPrefab>(), m_descriptor.Path, attribute, true);

				if (attribute != null)
				{
					overrideData.SetAttribute(attribute, value);
				}
				else
				{
					overrideData.Value = value;
				}
			}

			public override bool ShouldSerializeValue(object component)
			{
				return m_descriptor.ShouldSerializeValue(component);
			}

			public override string Category
			{
				get
				{
					IPrefab prefab = m_prefab.CreateInterface<IPrefab>();
					// A prefab named "Tree" gives the category "Tree Properties", which keeps each
					// prefab's properties in their own group.
					return prefab.Name + " Properties";
				}
			}

			public override object GetEditor(Type editorBaseType)
			{
				return m_descriptor.GetEditor(editorBaseType);
			}

			public override TypeConverter Converter
			{
				get
				{
					return m_descriptor.Converter;
				}
			}
		}
	}
}
