namespace Home.Object.Controls.ObjectListEditor
{
    /// <summary>Joins an edit manager's events (objects added, loaded) to the program that hosts the editor.</summary>
    public interface IExportManagerPlugin
    {
        void Bind(EditManager exportManager);
    }
}
