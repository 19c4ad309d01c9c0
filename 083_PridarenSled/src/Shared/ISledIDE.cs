/*
 * Declares the services the IDE gives its windows and language plug-ins. These cover creating,
 * opening, closing and finding the active document, moving to a line, a word or a variable, and
 * changing the open project's files, folders and breakpoints. A document or line can be reached by
 * absolute path, by a project file entry or by an open document. The project members work on the
 * DOM-backed file, folder and breakpoint entries declared with the project types.
 */
using System.Collections.Generic;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// What the IDE offers its windows and language plug-ins: documents, the project's files
    /// and breakpoints, and going to a line.
    /// </summary>
    public interface ISledIDE
    {
        ISledDocument FileNew(Languages lang);
        ISledDocument FileOpen(string szFilePath);
        ISledDocument FileOpen(ISledProjectFilesFileType file);
        void FileClose(ISledDocument sd);
        ISledDocument GetActiveDocument();

        /// <summary>
        /// Both overloads take the same line and flag; one names the file by path, the other by an
        /// already open document.
        /// </summary>
        void GotoLine(string szFile, int iLine, bool bUseCSI);
        void GotoLine(ISledDocument sd, int iLine, bool bUseCSI);
        /// <summary>
        /// Besides the line, GotoLineWord takes a word and which occurrence of it to go to.
        /// </summary>
        void GotoLineWord(string szFile, string szWord, int iLine, int iOccurence, bool bUseCSI);
        void GotoVariable(ISledVarBaseType var);

        bool IsProjectActive();
        bool IsProjectEmpty();
        IList<ISledProjectFilesFileType> Project_GetFiles();
        void Project_FileAdd(string szAbsPath);
        void Project_FileAdd(ISledProjectFilesFileType file);
        void Project_FileRename(ISledProjectFilesFileType oldFile, string szNewName);
        void Project_FileRemove(ISledProjectFilesFileType file);
        void Project_FolderAdd(ISledProjectFilesFolderType folder);
        void Project_FolderRename(ISledProjectFilesFolderType oldFolder, string szNewName);
        void Project_FolderRemove(ISledProjectFilesFolderType folder);
        void Project_SaveOpenDocuments();
        void Project_SaveSettings();

        /// <summary>
        /// Each breakpoint member takes a project breakpoint entry. These are the same objects that
        /// RefreshBreakpoints and Setup keep in step with the editor's markers.
        /// </summary>
        void Project_BreakpointRemove(ISledProjectFilesBreakpointType bp);
        void Project_BreakpointEnable(ISledProjectFilesBreakpointType bp);
        void Project_BreakpointDisable(ISledProjectFilesBreakpointType bp);
        void Project_BreakpointCondition(ISledProjectFilesBreakpointType bp);
        void Project_BreakpointConditionEnable(ISledProjectFilesBreakpointType bp);
        void Project_BreakpointConditionDisable(ISledProjectFilesBreakpointType bp);
    }
}
