/*
 * Binds the scene settings schema type, and the metadata of its age_rating child element, to
 * static fields. It adds no properties of its own.
 */
using System;

using Pridaren.Dom;
using AgeRating;
using SceneInterfaces;

namespace SceneEditor.Settings
{
    // sceneSettings
    public class SceneSettings : DomObjectInterface
    {
        [DomComplexType("sceneSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomComplexType Type;

        [DomMetaElement("age_rating", "sceneSettingsType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        public static DomMetaElement AgeRatingElement;
    }
}
