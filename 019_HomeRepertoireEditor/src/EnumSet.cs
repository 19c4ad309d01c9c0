/*
 * Pairs enum values with display strings. EnumItem.ToString returns the display string, so items
 * can be put straight into list controls. EnumSet keys items by enum value; with autoFill it
 * starts with one item per defined value, labelled by the value's ToString, and SetString relabels
 * an item.
 */
using System;
using System.Collections.Generic;

namespace Home.RepertoireEditor
{
	public class EnumItem<T>
	{
		T m_enumVal;
		string m_stringVal;

		public EnumItem(T enumVal)
		{
			this.m_enumVal = enumVal;
			this.m_stringVal = enumVal.ToString();
		}

		public EnumItem(T enumVal, string stringVal)
		{
			this.m_enumVal = enumVal;
			this.m_stringVal = stringVal;
		}

		public T EnumValue
		{
			get { return m_enumVal; }
		}
		public string StringValue
		{
			get { return m_stringVal; }
			set { m_stringVal = value; }
		}

		public override string ToString()
		{
			return this.m_stringVal;
		}
	}

	public class EnumSet<T>
	{
		Dictionary<T, EnumItem<T>> m_items;

		public EnumSet()
			: this(false)
		{
		}

		public EnumSet(bool autoFill)
		{
			m_items = new Dictionary<T, EnumItem<T>>();
			if (autoFill)
			{
				foreach(T o in Enum.GetValues(typeof(T)))
				{
					m_items.Add(o, new EnumItem<T>(o));
				}
			}
		}

		public List<EnumItem<T>> Items
		{
			get { return new List<EnumItem<T>>(m_items.Values); }
		}

		public EnumItem<T> GetItem(T enumVal)
		{
			if (m_items.ContainsKey(enumVal))
			{
				return m_items[enumVal];
			}
			// An unknown value gives null rather than an exception.
			return null;
		}

		public bool SetString(T enumVal, string stringVal)
		{
			if(!m_items.ContainsKey(enumVal))
			{
				return false;
			}
			m_items[enumVal].StringValue = stringVal;
			return true;
		}

		public bool AddItem(T enumVal, string stringVal)
		{
			// For a value type T the first test is always false, so only a null string is refused.
			if((enumVal == null) || (stringVal == null))
			{
				return false;
			}
			EnumItem<T> newItem = new EnumItem<T>(enumVal, stringVal);
			// Dictionary.Add throws on a value already present; only SetString changes an existing
			// item's string.
			m_items.Add(enumVal, newItem);
			return true;
		}
	}
}
