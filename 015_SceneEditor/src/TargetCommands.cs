/*
 * Adds a target menu to the scene editor with two commands. One saves and validates the active
 * scene, then starts ps3run.exe with a command line built from the scene's launch options. The
 * other opens the launch options dialog. Init registers the menu and both commands, and DoCommand
 * carries out whichever command tag it receives. For online launches, WriteSceneList first adds or
 * replaces the scene's entry in the build folder's local scene list XML. When profiling is
 * enabled, a profile file is written under the build folder's scripts directory before the process
 * starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Editors.Controls;
using Pridaren.Graphics;
using Pridaren.Pipelines;

using Home.Plugin;
using SceneInterfaces;
using Home.Assets;
using Home.Object;
using IPlugin = Home.Plugin.IPlugin;
using Home.Profile;


namespace SceneEditor
{
    /// <summary>
    /// Command plugin for the target menu; the service calls back into it through DoCommand and
    /// GetCommandName, using the Command enum values as tags.
    /// </summary>
    class TargetCommands : EditorCommandPlugin
    {
        /// <summary>
        /// Values serve as the command tags passed to RegisterCommand, and are cast back from the
        /// tag in DoCommand and GetCommandName.
        /// </summary>
        private enum Command
        {
            LaunchGame,
            LaunchOptions,
        }

        private enum Group
        {
            TargetGroup,
        }

        private enum Menu
        {
            TargetMenu,
        }

        /// <summary>
        /// Built in Init from the scene validator, its component keys and the project build folder.
        /// </summary>
        private PluginConfiguration m_onLaunchConfig;
        private PluginFramework    m_pluginFramework;
			
        /// <summary>
        /// Runs the base Init first and returns its result, so a failure there is still reported
        /// after the registrations below.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            bool result = base.Init(plugins);

            CommandService.RegisterMenu(Menu.TargetMenu, "PS3", "PS3 Commands");

            // Shown in both the menu and the toolbar, with the PS3Viewer image; no shortcut key.
            CommandService.RegisterCommand(Command.LaunchGame,
                                           Menu.TargetMenu,
                                           Group.TargetGroup,
                                           "Launch Home",
                                           "Launch Home",
                                           Keys.None,
                                           "PS3Viewer",
                                           CommandVisibility.Menu | CommandVisibility.Toolbar,
                                           this);

            // Menu only, with no image.
            CommandService.RegisterCommand(Command.LaunchOptions,
                                           Menu.TargetMenu,
                                           Group.TargetGroup,
                                           "Launch Options",
                                           "Launch Options",
                                           Keys.None,
                                           null,
                                           CommandVisibility.Menu,
                                           this);

            IPlugin sceneValidator = new Home.Validation.Scene.SceneValidator();
            List<object> sceneValidatorAssetKeys = sceneValidator.ComponentKeys;

            // find the build folder
            string projectRoot = Home.Core.PathUtils.GetProjectRoot();
            // The project root joined with build/, with a trailing slash.
            string buildfolder = Path.Combine(projectRoot, "build/");

            // add on launch configuration
            m_onLaunchConfig = new PluginConfiguration();
            m_onLaunchConfig.Add(sceneValidator, sceneValidatorAssetKeys, buildfolder);

            // plugin framework
            m_pluginFramework = new PluginFramework();
            m_pluginFramework.EnableLogging = true;

            return result;
        }
		
        /// <summary>
        /// Acts only when doing is true. Returns false when the save, validation, a path lookup,
        /// the scene list write or the profile write fails. Returns true otherwise, including when
        /// the process start throws a Win32Exception, which is shown and swallowed.
        /// </summary>
        protected override bool DoCommand(object commandTag,
												               DomEditor editor,
												               bool doing)
        {
            if (doing)
            {
                if ((Command)commandTag == Command.LaunchGame)
                {
                    SceneFileCommands sceneFileCommands = LevelEditorApplication.Plugins.GetPlugin<SceneFileCommands>();
                    // The launch goes ahead only once the active document has been saved.
                    if (sceneFileCommands.SafeSave(DomDocument.ActiveDocument))
                    {
                        // A false validation result cancels the launch before any paths are looked
                        // up.
                        if (!SceneValidation.ShowResults(false, true, false))
                        {
                            return false;
                        }

                        try
                        {
                            // build arguments
                            String activeDoc = PathUtilities.GetActiveDocument(true);
                            // May return null, so every later use of options checks for null
                            // first.
                            TargetLaunchOptions options = TargetOptions.GetTargetLaunchOptions(activeDoc);

                            if (activeDoc == "")
                            {
                                MessageBox.Show("Cannot find launcher path from this scene file, you must use a scene in your Build directory.");
                                return false;
                            }

                            String ps3runpath = PathUtilities.GetPS3RunExe();
                            if (ps3runpath == "")
                            {
                                MessageBox.Show("Cannot find ps3run.exe, Check environment variable SN_PS3_PATH.");
                                return false;
                            }

                            String buildfolder = PathUtilities.GetBuildFolder();
                            if (buildfolder == "")
                            {
                                MessageBox.Show("Cannot locate build folder");
                                return false;
                            }

                            String devSelf = PathUtilities.GetDevelopersSelf();
                            // The dev self path must be non-empty and must also exist on disk.
                            if ((devSelf == "") || (!File.Exists(devSelf)))
                            {
                                MessageBox.Show("Cannot locate developers self file");
                                return false;
                            }

                            buildfolder = "\"" + buildfolder + "\"";
                            devSelf = "\"" + devSelf + "\"";

                            // The same build folder goes to both -f and -h; a build folder B gives
                            // -r -f "B" -h "B".
                            string args = "-r -f " + buildfolder + " -h " + buildfolder;
                            string targs = "";
                            // Online launches identify the scene by name and require the scene
                            // list entry to be written first; offline launches pass the scene file
                            // path.
                            if (options != null && options.Online)
                            {
                                if (!WriteSceneList(options))
                                {
                                    return false;
                                }
                                targs = "--sceneId \"" + options.Name + "\"";
                            }
                            else
                            {
                                targs = "--scene \"" + activeDoc + "\"";
                            }

                            // Only the devkit and testkit kit values add debugger arguments (deci3
                            // on port 8530, tcp on port 11111); any other value adds nothing.
                            if (options != null && options.EnableLuaDebugging)
                            {
                                if (options.Kit == "devkit")
                                {
                                    // Trailing slashes and backslashes are trimmed, so C:\build\
                                    // is passed as "C:\build".
                                    targs += " --luaprotocol deci3 --luaport 8530 --luadebugger \"" + PathUtilities.GetBuildFolder().TrimEnd(new char[] { '\\', '/' }) + "\"";
                                }
                                else if (options.Kit == "testkit")
                                {
                                    targs += " --luaprotocol tcp --luaport 11111 --luadebugger \"" + PathUtilities.GetBuildFolder().TrimEnd(new char[] { '\\', '/' }) + "\"";
                                }
                            }

                            if (options != null && options.Profile)
                            {
                                Profiler profile = new Profiler();
                                // Flags are OR-ed together, so the General panel is always enabled
                                // and Memory and Network are added on top.
                                profile.EnabledPanels |= Profiler.Panels.General;
                                if (options.MemoryPanel)
                                {
                                    profile.EnabledPanels |= Profiler.Panels.Memory;
                                }

                                if (options.NetworkPanel)
                                {
                                    profile.EnabledPanels |= Profiler.Panels.Network;
                                }
                                if (!String.IsNullOrEmpty(options.ProfileId))
                                {
                                    profile.ObjectId = options.ProfileId;
                                }
                                string profileFile = Path.Combine(buildfolder.Trim(new char[] { '"' }), "scripts/profile.txt");
                                try
                                {
                                    profile.Write(profileFile);
                                }
                                catch (Exception ex)
                                {
                                    // A profile write failure cancels the launch rather than
                                    // starting without the file.
                                    MessageBox.Show(String.Format("Could not write to file {0}: {1}", profileFile, ex.Message));
                                    return false;
                                }

                                targs += (" --profile");
                            }
                            // Final order is the build folder options, then the quoted dev self
                            // file, then the target arguments.
                            string fullargs = args + " " + devSelf + " " + targs;
                            ProcessStartInfo psi = new ProcessStartInfo();
                            psi.FileName = ps3runpath;
                            // With shell execute off, FileName is run directly as an executable.
                            psi.UseShellExecute = false;
                            psi.Arguments = fullargs;
                            // The process is not waited on; the command returns true as soon as it
                            // has started.
                            Process.Start(psi);
                        }
                        catch (Win32Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    else
                    {
                        // A failed save ends the command with false.
                        return false;
                    }
                }
                else if ((Command)commandTag == Command.LaunchOptions)
                {
                    // Modal dialog; its result is not read here.
                    TargetOptions options = new TargetOptions();
                    options.ShowDialog();
                }
            }

            return true;
        }

        /// <summary>
        /// Any tag other than the two commands yields an empty string.
        /// </summary>
        protected override string GetCommandName(object commandTag,
                                          DomEditor editor)
        {
            switch ((Command)commandTag)
            {
                case Command.LaunchGame:
                    return "Launch Game";
                case Command.LaunchOptions:
                    return "Launch Options";
            }
            return "";
        }

        /// <summary>
        /// Loads the local scene list, removes the first SCENE whose config attribute equals
        /// options.Path, appends a fresh SCENE built from the options, and saves. Returns false,
        /// after showing a message, only when the save fails.
        /// </summary>
        private bool WriteSceneList(TargetLaunchOptions options)
        {
            string localScenelistPath =
                System.IO.Path.Combine(PathUtilities.GetBuildFolder(), "Environments/LocalSceneList.xml");

            // Source control is optional; when present, the file is checked out before being
            // loaded and overwritten.
            ISourceControlService sourceControl = LevelEditorApplication.Plugins.TryGetPlugin<ISourceControlService>();
            if (sourceControl != null)
            {
                sourceControl.CheckOut(new Uri(localScenelistPath));
            }
            XmlDocument doc;
            try
            {
                doc = new XmlDocument();
                // With no resolver, external resources referenced by the file are not fetched
                // during Load.
                doc.XmlResolver = null;
                doc.Load(localScenelistPath);
                XmlNodeList scenes = doc.GetElementsByTagName("SCENE");
                foreach (XmlNode scene in scenes)
                {
                    // The break stops the loop right after the removal, so iteration never
                    // continues over the node list the removal just changed.
                    if (scene.Attributes["config"] != null && scene.Attributes["config"].Value == options.Path)
                    {
                        // The scene is already in the list, remove it so we can add the new node
                        doc.DocumentElement.RemoveChild(scene);
                        break;
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // If the file doesn't exist create a new document.
                doc = new XmlDocument();
                // A missing file starts a new document with an empty SCENELIST root.
                doc.AppendChild(doc.CreateElement("SCENELIST"));
            }

            XmlElement node = doc.CreateElement("SCENE");

            // Level name
            XmlAttribute attrib = doc.CreateAttribute("Name");
            attrib.Value = options.Name;
            node.Attributes.Append(attrib);

            // Level type
            attrib = doc.CreateAttribute("Type");
            attrib.Value = options.Type;
            node.Attributes.Append(attrib);

            // SceneID
            attrib = doc.CreateAttribute("SceneID");
            attrib.Value = options.SceneID;
            node.Attributes.Append(attrib);

            // config file
            attrib = doc.CreateAttribute("config");
            attrib.Value = options.Path;
            node.Attributes.Append(attrib);

            // Capacity is written only when it is positive; zero or negative values leave the
            // attribute out.
            if (options.Capacity > 0)
            {
                // maximum number of people
                attrib = doc.CreateAttribute("capacity");
                attrib.Value = options.Capacity.ToString();
                node.Attributes.Append(attrib);
            }

            // Scenes of type Home also get a HOMEUID, derived from the 16-bit CRC of a hash of the
            // name and written as a decimal string.
            if (options.Type == "Home") // Instance Home
            {
                // home instance UID
                attrib = doc.CreateAttribute("HOMEUID");
                attrib.Value = Home.Core.Hash.Hash.FromString(options.Name).UInt16CRC.ToString();
                node.Attributes.Append(attrib);
            }

            // The access attribute is omitted when no access object id is set.
            if (options.AccessObjectUuid != null)
            {
                attrib = doc.CreateAttribute("access");
                attrib.Value = options.AccessObjectUuid;
                node.Attributes.Append(attrib);
            }

            // save the file
            doc.DocumentElement.AppendChild(node);

            try
            {
                // Overwrites the file loaded above, or creates it if it was missing.
                doc.Save(localScenelistPath);
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show(localScenelistPath + " is read only.  Please make this file writable if you would like to launch this environment online.");
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }
    }
}
