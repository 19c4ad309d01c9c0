using System.Collections.Generic;

namespace Home.Anim.Emotes
{
	/// <summary>
	/// The situation an emote set applies in (standing, sitting, ...), holding its groups.
	/// </summary>
	public class EmoteContext
	{
		public string Name;
		public List<EmoteGroup> EmoteGroups = new List<EmoteGroup>();

		public void AddEmoteGroup(EmoteGroup g)
		{
			EmoteGroups.Add(g);
		}

		/// <summary>
		/// False when no group has the old name or another already has the new one.
		/// </summary>
		public bool RenameEmoteGroup(string oldName, string newName)
		{
			EmoteGroup group = EmoteGroups.Find(g => g.Name == oldName);
			if (group == null || EmoteGroups.Exists(g => g.Name == newName))
				return false;
			group.Name = newName;
			return true;
		}
	}
}
