/*
 * Exposes zip validation to remoting callers: deriving from MarshalByRefObject means a caller in
 * another domain holds a proxy, while SceneType and DevFolder pass straight through to an inner
 * ZipValidator. RunValidations registers that validator with all of its component keys under the
 * zip's folder, then runs the plugin framework over the zip file.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.IO;
using System.Runtime.Remoting.Services;
using Home.Plugin;
using CdsHdkInterface;


namespace Home.Validation.Zip
{
    public class RemotableZipValidator : MarshalByRefObject, ICdsHdkInterface
    {

        private string  m_zipFile;
        public string ZipFile
        {
            get { return m_zipFile; }
            set { m_zipFile = value; }
        }

        public string SceneType
        {
            get { return m_zipValidator.SceneType; }
            set { m_zipValidator.SceneType = value; }
        }

        public string DevFolder
        {
            get { return m_zipValidator.DevFolder; }
            set { m_zipValidator.DevFolder = value; }
        }

        public PluginResultsSet RunValidations()
        {
            List<object> keys = m_zipValidator.ComponentKeys;
            string dir = Path.GetDirectoryName(m_zipFile);
            PluginConfiguration config = new PluginConfiguration();
            config.Add(m_zipValidator, keys, dir);
            // This sets the process-wide project path to the zip's folder before the framework
            // runs, so any other reader of Home.Core.Config.Instance sees it too.
            Home.Core.Config.Instance.ProjectPath = Path.GetDirectoryName(m_zipFile);
            PluginFramework framework = new PluginFramework(ZipFile, config);
            PluginResultsSet set = framework.ProcessPlugins();

            return set;
        }

        /// <summary>
        /// The field initializer runs ZipValidator's default constructor, which may initialise the
        /// file primer from its dev folder.
        /// </summary>
        private ZipValidator m_zipValidator = new ZipValidator();
    }
}
