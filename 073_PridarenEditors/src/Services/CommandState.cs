namespace Pridaren.Editors.Services
{
    /// <summary>What a command's client may change each time its menu item is shown.</summary>
    public class CommandState
    {
        public CommandState(string text, bool check)
        {
            Text = text;
            Check = check;
        }

        public string Text { get; set; }
        public bool Check { get; set; }
    }
}
