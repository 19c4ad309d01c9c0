namespace Pridaren.Dom.Editors
{
    /// <summary>An object that can be locked against edits (its subtree too, see StandardLockCommands)</summary>
    public interface ILockable
    {
        /// <summary>Gets or sets whether the object is locked</summary>
        bool IsLocked { get; set; }

        /// <summary>Gets the attribute that holds the lock (it stays editable while locked)</summary>
        DomMetaAttribute LockedAttribute { get; }
    }
}
