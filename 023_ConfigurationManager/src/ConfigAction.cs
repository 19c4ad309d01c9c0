namespace ConfigurationManager
{
    /// <summary>
    /// What the configuration form does with the chosen content folder.
    /// </summary>
    public enum ConfigAction
    {
        Create,
        Upgrade,
        Switch
    }
}
