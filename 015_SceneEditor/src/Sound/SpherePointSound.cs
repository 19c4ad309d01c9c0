/*
 * Binds the sphere point sound type and its emitter element. GetChildren creates the emitter child
 * on first request, names it "Emitter" only while its name is still the default, and returns it as
 * the sole child. OnAfterAttach is overridden with an empty body, so no base after-attach logic
 * runs.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;


namespace SceneEditor.Sound
{
    public class SpherePointSound : PointSound
    {
        [DomComplexType("spherePointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        new public static DomComplexType Type;

        [DomMetaElement("emitter", "spherePointSoundType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
        new public static DomMetaElement Emitter;

        protected override void OnAfterAttach()
        {
        }

        public override IEnumerable<DomObject> GetChildren()
        {
            DomObject emitter = InternalObject.GetOrCreateChild(Emitter);
            emitter.SetAttributeIfDefault(emitter.Type.GetAttribute("name"), "Emitter");
            return new DomObject[] { emitter };
        }
    }
}
