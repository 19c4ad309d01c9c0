/*
 * Asset subclasses for model, atmos, ocean, particle-effect and collision files. All but the
 * collision type override Create to read their file's text for .dds references. Each reference
 * becomes a path under the resource root's build folder, and an asset made by AssetFactory for
 * that path is attached as a child, so packaging one file brings in its textures. Packager and
 * ResourceRoot must be set before Create runs, because it reports progress through the packager
 * and combines paths with the root. SourceFile maps a model or collision file to its intermediate
 * source and returns the file's own path for the other types.
 */
using System.IO;

namespace AssetPackager
{
    /// <summary>  Represents an individual model to be packed into a BAR archive.
    /// </summary>
    public class HomeModelAsset : Asset
    {
        internal HomeModelAsset(string sourcePath)
            : base(sourcePath)
        { }

        /// <summary>
        /// A missing file yields only the progress message and no children. Children inherit this
        /// asset's repath, so textures land under the same remapped folder as the model.
        /// </summary>
        internal override void Create()
        {
            m_Packager.OnFindAssetsProgress(string.Format("Processing Model File {0}", m_Path));

            if (File.Exists(m_Path) == false)
                return;

            // diy resource lister
            MDLResourceLister lister = new MDLResourceLister(m_Path);
            lister.Analyse();
            string buildPath = null;
            // ScanFileForTextures already drops repeated matches, so each texture becomes one
            // child of this model even though the list is appended to directly rather than through
            // AddChild.
            foreach (string str in lister.Resources)
            {
                // For root c:/home and match textures\rock.dds, the two Combine calls give
                // c:/home\build/textures\rock.dds, which is then passed through Simplify.
                buildPath = System.IO.Path.Combine(m_ResourceRoot, @"build/");
                buildPath = System.IO.Path.Combine(buildPath, str);
                buildPath = Home.Core.PathUtils.Simplify(buildPath);
                // The trailing false fills the slot where ObjectPackager passes its clothing flag;
                // textures found here always pass false.
                m_Children.Add(AssetFactory.Instance.Create(buildPath, m_Repath, m_Packager, m_ResourceRoot, false));
                m_Packager.OnFindAssetsProgress(string.Format("Adding {0} to asset {1}", buildPath, System.IO.Path.GetFileName(m_Path)));
            }
        }

        /// <summary>
        /// Gives the matching intermediate .velvabex path, or null when the path is not an .mdl.
        /// </summary>
        internal override string SourceFile
        {
            // Null for any path not ending in lowercase .mdl; GetSourcePathForModel handles the
            // LOD mapping.
            get { return Utils.GetSourcePathForModel(this); }
        }
    }

    /// <summary>
    /// Atmos file whose text is scanned for texture references; its own path serves as the source
    /// file.
    /// </summary>
    public class HomeAtmosAsset : Asset
    {
        internal HomeAtmosAsset(string sourcePath)
            : base(sourcePath)
        { }

        internal override void Create()
        {
            m_Packager.OnFindAssetsProgress(string.Format("Processing atmos File {0}", m_Path));

            if (File.Exists(m_Path) == false)
                return;

            AtmosResourceLister lister = new AtmosResourceLister(m_Path);
            lister.Analyse();
            string buildPath = null;
            foreach (string str in lister.Resources)
            {
                buildPath = System.IO.Path.Combine(m_ResourceRoot, @"build/");
                buildPath = System.IO.Path.Combine(buildPath, str);
                buildPath = Home.Core.PathUtils.Simplify(buildPath);
                m_Children.Add(AssetFactory.Instance.Create(buildPath, m_Repath, m_Packager, m_ResourceRoot, false));
                m_Packager.OnFindAssetsProgress(string.Format("Adding {0} to asset {1}", buildPath, System.IO.Path.GetFileName(m_Path)));
            }
        }

        internal override string SourceFile
        {
            get { return m_Path; }
        }
    }

    /// <summary>
    /// Ocean file handled the same way as the atmos asset, with its own lister and progress label.
    /// </summary>
    public class HomeOceanAsset : Asset
    {
        internal HomeOceanAsset(string sourcePath)
            : base(sourcePath)
        { }

        internal override void Create()
        {
            m_Packager.OnFindAssetsProgress(string.Format("Processing ocean File {0}", m_Path));

            if (File.Exists(m_Path) == false)
                return;

            OceanResourceLister lister = new OceanResourceLister(m_Path);
            lister.Analyse();
            string buildPath = null;
            foreach (string str in lister.Resources)
            {
                buildPath = System.IO.Path.Combine(m_ResourceRoot, @"build/");
                buildPath = System.IO.Path.Combine(buildPath, str);
                buildPath = Home.Core.PathUtils.Simplify(buildPath);
                m_Children.Add(AssetFactory.Instance.Create(buildPath, m_Repath, m_Packager, m_ResourceRoot, false));
                m_Packager.OnFindAssetsProgress(string.Format("Adding {0} to asset {1}", buildPath, System.IO.Path.GetFileName(m_Path)));
            }
        }

        internal override string SourceFile
        {
            get { return m_Path; }
        }
    }

    /// <summary>  Represents an individual particle effect to be packed into a BAR archive.
    /// </summary>
    public class HomeZALLENIXParticleAsset : Asset
    {
        internal HomeZALLENIXParticleAsset(string sourcePath)
            : base(sourcePath)
        { }

        /// <summary>
        /// Same flow as the model asset; a missing effect file leaves the asset without children.
        /// </summary>
        internal override void Create()
        {
            m_Packager.OnFindAssetsProgress(string.Format("Processing EFX File {0}", m_Path));

            if (File.Exists(m_Path) == false)
                return;

            ZALLENIXParticleResourceLister lister = new ZALLENIXParticleResourceLister(m_Path);
            lister.Analyse();
            string buildPath = null;
            foreach (string str in lister.Resources)
            {
                buildPath = System.IO.Path.Combine(m_ResourceRoot, @"build/");
                buildPath = System.IO.Path.Combine(buildPath, str);
                buildPath = Home.Core.PathUtils.Simplify(buildPath);
                m_Children.Add(AssetFactory.Instance.Create(buildPath, m_Repath, m_Packager, m_ResourceRoot, false));
                m_Packager.OnFindAssetsProgress(string.Format("Adding {0} to asset {1}", buildPath, System.IO.Path.GetFileName(m_Path)));
            }
        }

        internal override string SourceFile
        {
            get { return m_Path; }
        }
    }

    /// <summary>  Represents a collision file to be packed into a BAR archive.
    /// </summary>
    public class HomeCollisionAsset : Asset
    {
        internal HomeCollisionAsset(string sourcePath)
            : base(sourcePath)
        { }

        /// <summary>
        /// Has no Create override, so only the base progress message is reported and no children
        /// are found.
        /// </summary>
        internal override string SourceFile
        {
            get { return Utils.GetSourcePathForCollision(this); }
        }
    }
}
