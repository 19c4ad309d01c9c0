/*
 * Stores a named camera viewpoint in the DOM, with nested sub-bookmarks. The Camera getter reads
 * the camera child's view type, three vectors and four float attributes, then builds a new Camera
 * from them through SetState. The setter takes the same values apart through GetState and writes
 * them back. Both directions use GetOrCreateChild, so even reading the camera of a bookmark that
 * has none adds empty camera and vector elements to the document. GetChildren lists only
 * sub-bookmarks, and GetInfo labels the bookmark with its name.
 */
using System;
using System.Collections.Generic;

using Pridaren.Editors.Models;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.VectorMath;
using Pridaren.Games.Editors;
using Pridaren.Graphics;
using Pridaren.Dom.Editors;

namespace SceneInterfaces
{
    public class Bookmark : DomObjectInterface, IBookmark, INameable, Pridaren.Dom.Editors.IListable
    {        
        [DomComplexType("bookmarkType", "gap")]
        public static DomComplexType Type;

        [DomMetaAttribute("name", "bookmarkType", "gap")]
        internal static DomMetaAttribute NameAttribute;

        [DomMetaElement("bookmark", "bookmarkType", "gap")]
        internal static DomMetaElement SubBookmarkElement;

        [DomMetaElement("camera", "bookmarkType", "gap")]
        internal static DomMetaElement CameraElement;

        /// <summary>
        /// These camera fields are declared on cameraType and are read from the camera child
        /// element, not from the bookmark object itself.
        /// </summary>
        [DomMetaAttribute("viewType", "cameraType", "gap")]
        internal static DomMetaAttribute CameraViewTypeAttr;

        [DomMetaElement("eye", "cameraType", "gap")]
        internal static DomMetaElement CameraEyeElement;

        [DomMetaElement("lookAtPoint", "cameraType", "gap")]
        internal static DomMetaElement CameraLookAtElement;

        [DomMetaElement("upVector", "cameraType", "gap")]
        internal static DomMetaElement CameraUpVectorElement;

        [DomMetaAttribute("yFov", "cameraType", "gap")]
        internal static DomMetaAttribute CameraYFovAttr;

        [DomMetaAttribute("nearZ", "cameraType", "gap")]
        internal static DomMetaAttribute CameraNearZAttr;

        [DomMetaAttribute("farZ", "cameraType", "gap")]
        internal static DomMetaAttribute CameraFarZAttr;

        [DomMetaAttribute("focusRadius", "cameraType", "gap")]
        internal static DomMetaAttribute CameraFocusRadiusAttr;

        protected override bool CanAttach(DomObject domObject)
        {
            return Type.IsAssignableFrom(domObject.Type);
        }

        public string Name
        {
            get { return InternalObject.GetAttribute(NameAttribute) as string; }
            set { InternalObject.SetAttribute(NameAttribute, value); }
        }

        public IBookmark CreateBookmark()
        {
            // Sub-bookmarks are created under the same bookmarkType element, so bookmarks nest to
            // any depth.
            return CreateChild<IBookmark>(SubBookmarkElement);
        }

        public IList<IBookmark> SubBookmarks
        {
            get
            {
                return GetChildren<IBookmark>(SubBookmarkElement);
            }
        }

        public Pridaren.Graphics.Camera Camera
        {
            get
            {
                // Every get returns a fresh Camera instance, so changes made to the returned
                // object are not stored until it is assigned back through the setter.
                DomObject camera = InternalObject.GetOrCreateChild(CameraElement);
                // The setter stores the view type as an int, and this cast turns it back into the
                // enum.
                ViewTypes viewType = (ViewTypes)camera.GetAttribute(CameraViewTypeAttr);

                Vec3F eye = DomObjectUtil.GetVector(camera.GetOrCreateChild(CameraEyeElement));
                Vec3F lookAtTo = DomObjectUtil.GetVector(camera.GetOrCreateChild(CameraLookAtElement));
                Vec3F upDirection = DomObjectUtil.GetVector(camera.GetOrCreateChild(CameraUpVectorElement));

                // These unboxing casts require the attributes to hold floats, which the setter
                // guarantees by writing float values.
                float yfov = (float)camera.GetAttribute(CameraYFovAttr);
                float zNear = (float)camera.GetAttribute(CameraNearZAttr);
                float zFar = (float)camera.GetAttribute(CameraFarZAttr);
                float focusRadius = (float)camera.GetAttribute(CameraFocusRadiusAttr);

                Pridaren.Graphics.Camera result = new Pridaren.Graphics.Camera();
                // The argument order here must match the out-parameter order of GetState in the
                // setter; focusRadius occupies the slot the setter fills from zoomRadius.
                result.SetState(viewType, eye, lookAtTo, upDirection, yfov, zNear, zFar, focusRadius);
                return result;
            }

            set
            {
                ViewTypes viewType;
                Vec3F eye, lookAt, up;
                float yFov, nearClip, farClip, zoomRadius;
                value.GetState(out viewType, out eye, out lookAt, out up, out yFov, out nearClip, out farClip, out zoomRadius);

                DomObject camera = InternalObject.GetOrCreateChild(CameraElement);
                // The view type is written as an int so that the getter's cast back to ViewTypes
                // can unbox it.
                camera.SetAttribute(CameraViewTypeAttr, (int)viewType);

                DomObjectUtil.SetVector(camera.GetOrCreateChild(CameraEyeElement), eye);
                DomObjectUtil.SetVector(camera.GetOrCreateChild(CameraLookAtElement), lookAt);
                DomObjectUtil.SetVector(camera.GetOrCreateChild(CameraUpVectorElement), up);

                camera.SetAttribute(CameraYFovAttr, yFov);
                camera.SetAttribute(CameraNearZAttr, nearClip);
                camera.SetAttribute(CameraFarZAttr, farClip);
                camera.SetAttribute(CameraFocusRadiusAttr, zoomRadius);
            }
        }

        public override IEnumerable<DomObject> GetChildren()
        {
            List<DomObject> children = new List<DomObject>();            
            // The camera child is not listed here, so only nested bookmarks appear as children.
            children.AddRange(InternalObject.GetChildren(SubBookmarkElement));
            return children;
        }

        public void GetInfo(ItemInfo info)
        {
            // Name may be null when the attribute is unset, which leaves the label null.
            info.Label = Name;
        }
    }
}
