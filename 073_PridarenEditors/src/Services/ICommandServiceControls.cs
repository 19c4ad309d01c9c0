namespace Pridaren.Editors.Services
{
    public partial interface ICommandService
    {
        /// <summary>
        /// Shows a combo box of the given items on the toolbar, the last one chosen; registering
        /// the same tag again replaces its items. The client hears of each item the user picks.
        /// </summary>
        void RegisterComboBox(object controlTag, object menuTag, string[] items, ICommandControlClient client);
    }
}
