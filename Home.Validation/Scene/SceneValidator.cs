using System;
using System.Collections.Generic;
using System.IO;
using Home.Plugin;
using Pridaren.Dom;
using SceneChecks = global::SceneValidation;

namespace Home.Validation.Scene
{
    /// <summary>
    /// The scene checks as a plug-in: reads the scene file (its schemas must be loaded, as they are
    /// in the scene editor) and runs 082's checks (sound banks, screens, particle effects, objects) over it; their errors and warnings become the
    /// plug-in's.
    /// </summary>
    [Serializable]
    public class SceneValidator : PluginBase
    {
        /// <summary>
        /// Scene: 082's checks. 027 leaves the Lighthouse and texture checks out by scene type;
        /// no check here performs them, so no component is registered for them.
        /// </summary>
        public enum ComponentKey
        {
            Scene,
            LighthouseGeometryCheck,
            LighthouseNameCheck,
            TextureComplianceScan
        }

        public SceneValidator()
        {
            RegisterComponent(new PluginComponent(ComponentKey.Scene, "The scene's sound banks, screens, particle effects and objects"));
        }

        public override PluginResult Run(string inputPath, string resourceRoot, List<object> components)
        {
            m_resourceRoot = resourceRoot;
            PluginResult result = new PluginResult();
            if (!File.Exists(inputPath))
            {
                result.Fatal(string.Format("The scene '{0}' does not exist.", inputPath));
                return result;
            }
            if (!components.Contains(ComponentKey.Scene))
                return result;

            DomRepository repository = new DomRepository();
            DomCollection collection = repository.ReadCollection(new Uri(Path.GetFullPath(inputPath)));
            repository.Add(collection);
            SceneChecks.SceneValidator checks = new SceneChecks.SceneValidator(collection, new SceneChecks.SceneValidatorOptions());
            foreach (SceneChecks.ValidationResult check in checks.Validate().Results)
            {
                if (check.Severity == SceneChecks.ValidationResult.ResultSeverity.Error)
                    result.Error(check.Message);
                else if (check.Severity == SceneChecks.ValidationResult.ResultSeverity.Warning)
                    result.Warning(check.Message);
                else
                    result.Message(check.Message);
            }
            return result;
        }
    }
}
