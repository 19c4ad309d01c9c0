namespace Pridaren.Editors.Services
{
    public abstract partial class CommandPlugin
    {
        /// <summary>Shows the text in the status bar (one field, shared by all command plug-ins), if there is a status service</summary>
        protected void ShowStatus(string text)
        {
            if (s_statusText == null && Plugins != null)
            {
                IStatusService statusService = Plugins.TryGetPlugin<IStatusService>();
                if (statusService != null)
                    s_statusText = statusService.AddText(300);
            }
            if (s_statusText != null)
                s_statusText.Text = text;
        }

        private static IStatusText s_statusText;
    }
}
