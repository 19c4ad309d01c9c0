using System.Collections.Generic;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Sled.Shared;

// The IDE's contract with its language plug-ins. Its namespace names no part of its own; it
// stays in 083 because it is made of 083's types.
namespace Pridaren.Plugin.SharedInterfaces
{
    /// <summary>
    /// A language plug-in that the IDE loads from its plugins folder: any type there whose
    /// constructor takes the ISledIDE. The IDE initializes it with its plug-ins and tells it
    /// about files, the project and the debug target.
    /// </summary>
    public interface ISledLanguagePlugin : IPlugin, ICommandClient
    {
        string LanguageName { get; }
        string[] LanguageExtensions { get; }
        string LanguageDescription { get; }

        void Shutdown();

        void OnFileNew(ISledDocument sd);
        void OnFileOpen(ISledDocument sd);
        void OnFileOpen(ISledProjectFilesFileType file);
        void OnFileClose(ISledDocument sd);
        void OnFileClose(ISledProjectFilesFileType file);

        void OnProjectNew(ISledProjectFilesType project);
        void OnProjectOpen(ISledProjectFilesType project);
        bool OnDoesProjectNeedSaving(ISledProjectFilesType project);
        void OnProjectSave(ISledProjectFilesType project);
        void OnProjectSaveSettings(ISledProjectFilesType project);
        void OnProjectClose(ISledProjectFilesType project);
        void OnProjectFileAdd(ISledProjectFilesFileType file);
        void OnProjectFileRename(ISledProjectFilesFileType oldFile, string szNewName);
        void OnProjectFileRemove(ISledProjectFilesFileType file);
        void OnProjectFolderAdd(ISledProjectFilesFolderType folder);
        void OnProjectFolderRename(ISledProjectFilesFolderType oldFolder, string szNewName);
        void OnProjectFolderRemove(ISledProjectFilesFolderType folder);
        IDictionary<string, IList<ISledFunction>> OnProjectGetFunctions(ISledProjectFilesFileType[] files);

        void OnRemoteTargetConnected(object sender, SledTargetConnectionEventArgs e);
        void OnRemoteTargetDisconnected(object sender, SledTargetConnectionEventArgs e);
        void OnRemoteTargetError(object sender, SledTargetConnectionEventArgs e);
        void OnRemoteTargetMessage(object sender, SledTargetConnectionEventArgs e);
        void OnRemoteTargetReady();
        void OnMouseHoveringOverToken(object sender, MouseHoverOverTokenEventArgs e);
    }

}
