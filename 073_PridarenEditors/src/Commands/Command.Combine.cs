namespace Pridaren.Editors.Commands
{
    public abstract partial class Command : ICombinableCommand
    {
        /// <summary>
        /// Gets the key that tells which commands this one merges with when a logical command is
        /// optimized: a following command of the same class with an equal key is folded into
        /// this one by Combine. Null (the default) merges with nothing.</summary>
        protected virtual object CombineKey
        {
            get { return null; }
        }

        /// <summary>Folds the following command (same class, equal CombineKey) into this one</summary>
        protected virtual void Combine(Command command)
        {
        }

        bool ICombinableCommand.CanCombine(Command nextCommand)
        {
            object key = CombineKey;
            return key != null && nextCommand != null && nextCommand.GetType() == GetType() && key.Equals(nextCommand.CombineKey);
        }

        Command ICombinableCommand.Combine(Command nextCommand)
        {
            Combine(nextCommand);
            return this;
        }
    }
}
