namespace Home.Editors.PropertyGridUtils
{
    /// <summary>
    /// Turns the tokens of a property's DisplayName, Description and Category into shown text.
    /// </summary>
    public interface IPropertyDescriptionLocaliser
    {
        string Localise(string token);
    }
}
