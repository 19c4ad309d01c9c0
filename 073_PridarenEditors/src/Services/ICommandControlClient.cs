namespace Pridaren.Editors.Services
{
    /// <summary>The client of a control the command service shows, such as a combo box: told each new value.</summary>
    public interface ICommandControlClient
    {
        void Update(object controlTag, object value);
    }
}
