namespace Home.Inventory
{
    /// <summary>
    /// The inventories kept under a project's resource root; each is one file named after its type.
    /// </summary>
    public enum LocalInventoryType
    {
        Default,
        Character,
        Source,
        Test
    }
}
