namespace ConfigurationManager
{
    /// <summary>
    /// Says whether a manifest entry (its path relative to the install root) is taken.
    /// </summary>
    public delegate bool Filter(string relativePath);
}
