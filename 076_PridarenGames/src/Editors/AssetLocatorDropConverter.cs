using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Sce.Atf;
using Pridaren.Dom;
using Pridaren.Collections;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;

using Pridaren.Dom.Rendering;

namespace Pridaren.Games.Editors
{

    /// <summary>
    /// A converter that turns dropped geometry assets into locators in a game document
    /// </summary>
    public class AssetLocatorDropConverter : PluginBase, IDropConverterPlugin
    {
        /// <summary>
        /// Implementation of IDropConverterPlugin.Convert(). We are handed a data object being dropped into our
        /// local DomEditingControl (or null shown Convert() functions as a validation method in this case)
        /// and are asked to convert it into any number of dom objects for inclusion in our document
        /// </summary>
        /// <param name="dataObject">Incoming data object that is being dropped</param>
        /// <param name="editor">Context of our drop target (ie, where this drop may be occuring)</param>
        /// <returns>An array of converted DomObjects for inserting into our target, or NULL if this converter does not apply</returns>
        public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
        {
            // Returning null rather than an empty collection signals that this converter does not
            // apply, so other converters still get asked.
            IGameDocument document = editor.Context as IGameDocument;

            if (document == null)
                return null;	//we are not interested if this only applies to Game documents

            // now see what kind of data is being sent to us
            // this is being asked of them by the editor - the editor calls convert on all tools with this interface
            // and the tool responds for which items it can convert
            Path<DomObject>[] selection = dataObject.GetData(typeof(Path<DomObject>[])) as Path<DomObject>[];

            if (selection == null)
                return null;		//the data being dragged is not paths of DomObjects - can't help you

            //if we are here, we know that those items being dragged ARE from dom object paths

            List<DomObject> domObjects = new List<DomObject>(selection.Length);

            foreach (Path<DomObject> objPath in selection)
            {
                //get IAsset from this path
                IAsset asset = objPath.Last.CreateInterface<IAsset>();

                // One non-asset item rejects the whole drop instead of dropping only that item, so
                // a mixed selection produces no locators at all.
                if (asset == null)
                    return null;	//since this could be a locatable asset - do nothing
                                    //we do not want to say we dont deal with this though, so return null here

                if (asset.ContentType != "geometry")
                    continue;

                //test if this asset is an acceptable source at all - if it cannot be resolved, either because
                //it is NULL, or is bad syntax, or asset system is invalid, we do not perform a conversion
                try
                {
                    // Reading Source throws when the asset cannot be resolved or parsed; any such
                    // failure rejects the entire drop, including items already converted.
                    DomObject query = asset.Source;		//force this - we use it below, but will get a chance to try {} catch here
                }
                catch (Exception)
                {
                    return null;	//could not sucessfully resolve it, or parse it.
                }

                //create the locator and insert it
                ILocator locator = document.Game.CreateLocator(asset);
                // Non-geometry assets are skipped, so a selection of only non-geometry assets
                // returns an empty, non-null list.
                domObjects.Add(locator.InternalObject);
            }

            return domObjects;
        }
    }
}
