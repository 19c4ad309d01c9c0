using System.Collections.Generic;
using Home.Plugin;

namespace Home.Anim.Emotes
{
	/// <summary>
	/// The emotes of one emote file, by region.
	/// </summary>
	public class EmoteData
	{
		public List<EmoteRegion> EmoteRegions = new List<EmoteRegion>();

		public void AddEmoteRegion(EmoteRegion r)
		{
			EmoteRegions.Add(r);
		}

		/// <summary>
		/// Every emote needs a name and a resource, and a name only once in its group; messages
		/// are prefixed by their path ("region | context | group | emote").
		/// </summary>
		public void Validate(PluginResult result)
		{
			foreach (EmoteRegion r in EmoteRegions)
				foreach (EmoteContext c in r.EmoteContexts)
					foreach (EmoteGroup g in c.EmoteGroups)
					{
						string path = r.Name + " | " + c.Name + " | " + g.Name + " | ";
						List<string> names = new List<string>();
						foreach (Emote e in g.Emotes)
						{
							if (string.IsNullOrEmpty(e.Name))
								result.Error(path + "Emote has no name");
							else if (names.Contains(e.Name))
								result.Error(path + e.Name + " | Emote name already exists in this group");
							names.Add(e.Name);
							if (string.IsNullOrEmpty(e.Resource))
								result.Error(path + e.Name + " | Emote has no " + (e.IsAction ? "action" : "behaviour"));
						}
					}
		}
	}
}
