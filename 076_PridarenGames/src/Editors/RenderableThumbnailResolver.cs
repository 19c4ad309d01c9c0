/*
 * Supplies thumbnails for assets whose extension ends with a configured suffix, rendering each
 * asset to a 96 by 96 PNG stored beside it. Resolve regenerates the PNG when it is missing or
 * older than the asset, then loads it. GenThumbnail loads the asset into its own repository and
 * removes light-volume and collision nodes from world documents. It then builds a scene graph and
 * aims a camera using the scene's bounding sphere.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.XPath;

using Pridaren.Graphics;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;

using Pridaren.Collections;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Thumbnail resolver for a renderable asset</summary>
    public class RenderableThumbnailResolver : IThumbnailResolver
    {
        #region ===  ctor  ===
        public RenderableThumbnailResolver(string extension)
        {
            m_extension = extension;
        }
        #endregion

        #region ===  IThumbnailResolver Members  ===

        /// <summary>Documents of this resolver's extension are drawn here.</summary>
        public virtual bool CanResolve(IAsset asset)
        {
            string extension = ThumbnailService.GetExtension(asset);
            // A case-insensitive suffix test: with a suffix of "lvl", "Map.LVL" matches. A null
            // extension is never resolved.
            return extension != null && extension.EndsWith(m_extension, StringComparison.InvariantCultureIgnoreCase);
        }

        public virtual System.Drawing.Image Resolve(IAsset asset)
        {
            DomRepository repository = asset.InternalObject.Repository;
            // An asset without a repository or a path gets no thumbnail.
            if (repository == null)
                return null;

            string assetPath = ThumbnailService.GetAssetPath(asset);
            if (assetPath == null)
                return null;

            Bitmap icon = null;
            string extension = Path.GetExtension(assetPath);
            if (extension.EndsWith(m_extension, StringComparison.InvariantCultureIgnoreCase))
            {
                string path = GetThumbnailPath(assetPath);
                if (File.Exists(path))
                {
                    // The cached PNG is reused only when it is at least as new as the asset; a
                    // newer asset causes it to be rewritten. A failure in GenThumbnail propagates
                    // out of Resolve.
                    if (File.GetLastWriteTime(assetPath) > File.GetLastWriteTime(path))
                    {
                        GenThumbnail(repository, assetPath, path);
                    }
                }
                else
                {
                    GenThumbnail(repository, assetPath, path);
                }

                // The png is copied into memory and its file closed at once, so a later
                // regeneration can write it.
                using (Bitmap loaded = new Bitmap(path))
                {
                    icon = new Bitmap(loaded);
                }
            }

            // Null when the path's extension doesn't match the suffix.
            return icon;
        }

        void ModifyCollection(DomCollection collection)
        {
            // Only collections whose root type name contains the world type are changed; any other
            // collection is left as read.
            if (collection.RootDomObject.Type.ToString().Contains("velvabex:worldType"))
            {
                DomXPathNavigator nav1 = null;
                DomXPathNavigator nav2 = null;

                nav1 = collection.RootDomObject.CreateNavigator() as DomXPathNavigator;
                // XPath 1.0 has no lower-case function, so translate maps A–Z to a–z to make the
                // name match case-insensitive: "LightVolume" and "LIGHTVOLUME" both match.
                XPathNodeIterator itr = nav1.Select("//node[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'lightvolume']");
                List<DomObject> tobeRemoved = new List<DomObject>();
                while (itr != null)
                {
                    nav2 = itr.Current as DomXPathNavigator;
                    tobeRemoved.Add(nav2.InternalObject);

                    if (!itr.MoveNext())
                        break;
                }

                nav1 = collection.RootDomObject.CreateNavigator() as DomXPathNavigator;
                itr = nav1.Select("//node[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'collision']");
                while (itr != null)
                {
                    nav2 = itr.Current as DomXPathNavigator;
                    tobeRemoved.Add(nav2.InternalObject);

                    if (!itr.MoveNext())
                        break;
                }

                nav1 = collection.RootDomObject.CreateNavigator() as DomXPathNavigator;
                itr = nav1.Select("//node[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'activecollision']");
                while (itr != null)
                {
                    nav2 = itr.Current as DomXPathNavigator;
                    tobeRemoved.Add(nav2.InternalObject);

                    if (!itr.MoveNext())
                        break;
                }

                // Removal waits until all three queries are done, so the tree isn't changed while
                // it is being navigated. Objects with no parent are left in place.
                foreach (DomObject obj in tobeRemoved)
                {
                    if (obj.Parent != null)
                        obj.Parent.RemoveChild(obj);
                }
            }
        }

        protected void GenThumbnail(DomRepository repository, string assetPath, string thumbnailPath)
        {
            // A new repository and scene are used, so the asset is read from its file separately
            // from any open document and cleared afterwards.
            DomRepository repo = new DomRepository();
            Scene scene = new Scene();

            scene.ConstraintManager = repo.ConstraintManager;

            // read the collection
            Uri uri = new Uri(assetPath);
            DomCollection collection = repo.ReadCollection(uri);
            if (collection == null)
                throw new InvalidOperationException(Localization.CantReadCollection + uri);

            repo.Add(collection);

            ThumbnailGenerator thumbnailGenerator = new ThumbnailGenerator();
            // The 96 by 96 size matches the viewport set on the action below.
            thumbnailGenerator.CreateRenderContext(96, 96);


            // Build
            SceneGraphBuilder builder = new SceneGraphBuilder(typeof(IRenderThumbnail));

            // Remove some types which we don't wanna render (ext)
            ModifyCollection(collection);

            // Build!
            SceneNode root = builder.Build(collection.RootDomObject, scene);

            scene.ConstraintManager.Tick();

            // Calc vol
            Pridaren.VectorMath.Sphere3F sphere = CalcBoundSphere(root);

            // render state guardian
            RenderStateGuardian guardian = new RenderStateGuardian();
            Pridaren.Graphics.OpenGL.RenderStateGuardianUtils.InitRenderStateGuardian(guardian);

            // action
            IRenderAction action = new RenderAction(guardian);
            action.ViewportWidth = 96;
            action.ViewportHeight = 96;

            // camera
            Camera defaultCam = new Camera();
            // The near and far planes scale with the bounding radius r. The eye set below is
            // 1.5·r·√3 ≈ 2.6·r from the centre, so the sphere spans about 1.6·r to 3.6·r from the
            // eye. That lies between the near plane at 0.01·r and the far plane at 4·r.
            defaultCam.Frustum.SetPerspective(
                45 * (float)Math.PI / 180.0f,
                1.0f,
                sphere.Radius * 0.01f,
                sphere.Radius * 4.0f
                );

            // The eye is placed diagonally at centre + 1.5·r on each axis, looking at the centre.
            defaultCam.Set(
                sphere.Center + new Pridaren.VectorMath.Vec3F(sphere.Radius, sphere.Radius, sphere.Radius) * 1.5f,
                sphere.Center,
                new Pridaren.VectorMath.Vec3F(0, 1, 0));


            thumbnailGenerator.Generate(scene, action, defaultCam, thumbnailPath);
            // After the PNG is written, this releases the collection's textures, then the render
            // context, then the scene and the repository.
            Singleton<Pridaren.Graphics.OpenGL.TextureManager>.Instance.DestroyTextures(collection);
            thumbnailGenerator.DestroyRenderContext();

            scene.ClearSubGraph();
            repo.Clear();
        }

        Pridaren.VectorMath.Sphere3F CalcBoundSphere(SceneNode root)
        {
            Pridaren.VectorMath.Sphere3F sphere = Pridaren.VectorMath.Sphere3F.Empty;

            // Only direct children of the root count. A child without IBoundable, or whose sphere
            // has zero radius, adds nothing.
            foreach (SceneNode node in root.Children)
            {
                IBoundable nodeAtti = node.DomObject.CreateInterface<IBoundable>();

                Pridaren.VectorMath.Sphere3F nodeSphere = new Pridaren.VectorMath.Sphere3F();
                if (nodeAtti != null)
                {
                    nodeSphere.Extend(nodeAtti.BoundingBox);
                }

                if (nodeSphere.Radius > 0)
                    sphere.Extend(nodeSphere);
            }

            return sphere;
        }

        #endregion

        #region ===  protected methods  ===

        protected string GetThumbnailPath(string assetPath)
        {
            // Example: "maps/level.lvl" gives "maps/~level.png". The tilde keeps the thumbnail
            // beside its asset under a distinct name.
            string name = "~" + Path.GetFileName(assetPath);
            string dir = Path.GetDirectoryName(assetPath);

            name = Path.ChangeExtension(name, "png");

            return dir + "/" + name;
        }
        #endregion

        #region ===  private variables & methods  ===

        /// <summary>
        /// The suffix given to the constructor, matched case-insensitively against asset
        /// extensions.
        /// </summary>
        private string m_extension;
        #endregion
    }
}
