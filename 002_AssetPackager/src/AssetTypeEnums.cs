namespace AssetPackager
{
    public enum PackageMethod
    {
        Single,
        Multiple,
        Dual
    }

    /// <summary>
    /// Member order fixes numeric values; append new types before reordering.
    /// </summary>
    public enum PackageAssetType
    {
        Scene,
        Object,
        Gamelaunching,
        Script,
        Unknown
    }
}
