using System.Collections.Generic;

namespace Home.Anim.Emotes
{
	/// <summary>
	/// The emote contexts offered in one region ("all", or a language-country name such as "en-GB").
	/// </summary>
	public class EmoteRegion
	{
		public string Name;
		public List<EmoteContext> EmoteContexts = new List<EmoteContext>();

		public void AddEmoteContext(EmoteContext c)
		{
			EmoteContexts.Add(c);
		}
	}
}
