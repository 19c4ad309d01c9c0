namespace Home.Anim.Emotes
{
	/// <summary>
	/// One emote: its name and the action or behaviour it plays. Written as an EMOTE element whose
	/// second attribute ("action" or "behaviour") names the resource.
	/// </summary>
	public class Emote
	{
		public string Name;
		public string Resource;
		public bool IsAction;

		public Emote()
		{
		}

		public Emote(Emote e)
		{
			Name = e.Name;
			Resource = e.Resource;
			IsAction = e.IsAction;
		}
	}
}
