/*
 * Binds a DOM interface class to the catalogue entry complex type of the object catalogue schema.
 */
using System;

using Pridaren.Dom;

namespace Home.Object.Dom
{
    public class DomCatalogueEntry : Pridaren.Dom.DomObjectInterface
    {
        [Pridaren.Dom.DomComplexType("catalogueEntryType", "http://home.scedev.net/schema/objectcatalogue")]
        public static Pridaren.Dom.DomComplexType Type;
    }
}
