using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Dom;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Represents an IAssetFolder DomInterface
    /// </summary>
    public interface IAssetFolder : IDomObjectInterface
    {
    
        #region Properties

        /// <summary>
        /// Gets or sets the name of the folder.
        /// </summary>                
        string Name { get; set;  }
       
        /// <summary>
        /// Gets list of IAssets.
        /// </summary>
        IList<IAsset> Assets { get; }

        /// <summary>
        /// Gets list of IAssetFolders.
        /// </summary>
        IList<IAssetFolder> Folders { get; }

        #endregion
        
        #region Methods

        /// <summary>
        /// Creates the asset.
        /// </summary>
        /// <returns></returns>
        IAsset CreateAsset();

        /// <summary>
        /// Creates the folder.
        /// </summary>
        /// <returns></returns>
        IAssetFolder CreateFolder();


        #endregion
        
     }
}
