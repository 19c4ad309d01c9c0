using System.Collections.Generic;

namespace Home.Anim.Emotes
{
	/// <summary>
	/// A named group of emotes within a context; emote names are unique within the group.
	/// </summary>
	public class EmoteGroup
	{
		public string Name;
		public List<Emote> Emotes = new List<Emote>();

		public void AddEmote(Emote e)
		{
			Emotes.Add(e);
		}

		/// <summary>
		/// False when no emote has the old name or another already has the new one.
		/// </summary>
		public bool RenameEmote(string oldName, string newName)
		{
			Emote emote = Emotes.Find(e => e.Name == oldName);
			if (emote == null || Emotes.Exists(e => e.Name == newName))
				return false;
			emote.Name = newName;
			return true;
		}
	}
}
