/*
 * Pairs a volume level with a name; its text form shows only the name.
 */
using System;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Utilities;

namespace Banks
{
	public struct NamedVolume
	{
		public string Name;
		public int Volume;

		public NamedVolume( String name, int volume )
		{
			Name = name;
			Volume = volume;
		}

		public override string ToString()
		{
			return this.Name;
		}
	}
}
