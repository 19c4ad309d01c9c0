/*
 * A base for language plug-ins. It implements ISledLanguagePlugin and the command-client members
 * with empty bodies, so a subclass overrides only the notifications it needs. A subclass must
 * supply the three language properties. Every other member does nothing or returns a neutral
 * value.
 */
using System.Collections.Generic;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Plugin.SharedInterfaces;
using Pridaren.Sled.Shared;

namespace Pridaren.Sled.Plugin
{
    /// <summary>
    /// The base of language plug-ins: every notification does nothing until a plug-in
    /// overrides it.
    /// </summary>
    public abstract class SledLanguagePlugin : PluginBase, ISledLanguagePlugin
    {
        /// <summary>
        /// Abstract: each plug-in must give its name, file extensions and description.
        /// </summary>
        public abstract string LanguageName { get; }
        public abstract string[] LanguageExtensions { get; }
        public abstract string LanguageDescription { get; }

        public virtual void Shutdown() { }

        public virtual void OnFileNew(ISledDocument sd) { }
        public virtual void OnFileOpen(ISledDocument sd) { }
        public virtual void OnFileOpen(ISledProjectFilesFileType file) { }
        public virtual void OnFileClose(ISledDocument sd) { }
        public virtual void OnFileClose(ISledProjectFilesFileType file) { }

        public virtual void OnProjectNew(ISledProjectFilesType project) { }
        public virtual void OnProjectOpen(ISledProjectFilesType project) { }
        /// <summary>
        /// Defaults to false, so the plug-in never asks for the project to be saved.
        /// </summary>
        public virtual bool OnDoesProjectNeedSaving(ISledProjectFilesType project) { return false; }
        public virtual void OnProjectSave(ISledProjectFilesType project) { }
        public virtual void OnProjectSaveSettings(ISledProjectFilesType project) { }
        public virtual void OnProjectClose(ISledProjectFilesType project) { }
        public virtual void OnProjectFileAdd(ISledProjectFilesFileType file) { }
        public virtual void OnProjectFileRename(ISledProjectFilesFileType oldFile, string szNewName) { }
        public virtual void OnProjectFileRemove(ISledProjectFilesFileType file) { }
        public virtual void OnProjectFolderAdd(ISledProjectFilesFolderType folder) { }
        public virtual void OnProjectFolderRename(ISledProjectFilesFolderType oldFolder, string szNewName) { }
        public virtual void OnProjectFolderRemove(ISledProjectFilesFolderType folder) { }
        /// <summary>
        /// Returns null rather than an empty dictionary when not overridden.
        /// </summary>
        public virtual IDictionary<string, IList<ISledFunction>> OnProjectGetFunctions(ISledProjectFilesFileType[] files) { return null; }

        public virtual void OnRemoteTargetConnected(object sender, SledTargetConnectionEventArgs e) { }
        public virtual void OnRemoteTargetDisconnected(object sender, SledTargetConnectionEventArgs e) { }
        public virtual void OnRemoteTargetError(object sender, SledTargetConnectionEventArgs e) { }
        public virtual void OnRemoteTargetMessage(object sender, SledTargetConnectionEventArgs e) { }
        public virtual void OnRemoteTargetReady() { }
        public virtual void OnMouseHoveringOverToken(object sender, MouseHoverOverTokenEventArgs e) { }

        /// <summary>
        /// False by default, so a plug-in handles no commands until it overrides this; DoCommand
        /// and UpdateCommand are then empty too.
        /// </summary>
        public virtual bool CanDoCommand(object commandTag) { return false; }
        public virtual void DoCommand(object commandTag) { }
        public virtual void UpdateCommand(object commandTag, CommandState state) { }
    }
}
