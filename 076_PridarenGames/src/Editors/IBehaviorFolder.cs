using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Represents an IBehaviorFolder DomInterface
    /// </summary>
    public interface IBehaviorFolder : INameable, IDomObjectInterface
    {
        #region Properties

        /// <summary>
        /// Behaviours held directly in this folder; Folders holds nested sub-folders, forming a
        /// tree.
        /// </summary>
        IList<IBehavior> Behaviors { get; }

        IList<IBehaviorFolder> Folders { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the behavior.
        /// </summary>
        /// <returns></returns>
        IBehavior CreateBehavior();

        /// <summary>
        /// Creates the folder.
        /// </summary>
        /// <returns></returns>
        IBehaviorFolder CreateFolder();


        #endregion

    }
}
