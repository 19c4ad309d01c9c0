namespace Home.Core.Localisation
{
    /// <summary>
    /// Named by the object list editors (033) in a using alias; they call no member of it.
    /// </summary>
    public class LocalisedString
    {
    }
}
