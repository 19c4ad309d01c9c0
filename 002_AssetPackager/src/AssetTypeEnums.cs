namespace AssetPackager
{
    public enum PackageMethod
    {
        Single,
        Multiple,
        Dual,
        /// <summary>Every asset in the one BAR (the scene editor's default).</summary>
        eIncludeBundles = Single,
        /// <summary>As Single, but each asset named in Options.IndividualBarSource gets a BAR of its own.</summary>
        eIndividualBars = Dual + 1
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
