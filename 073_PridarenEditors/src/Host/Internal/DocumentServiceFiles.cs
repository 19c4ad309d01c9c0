/*
 * Reads, writes and closes documents and keeps the open and recent lists of DocumentService in
 * step. Input/output and access-right failures while reading or writing become a false result, and
 * other exceptions pass through. Close asks about unsaved changes and leaves the document open
 * when the user cancels or the save fails.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host.Internal
{
    public partial class DocumentService
    {
        public bool OpenFile(IDocument document, string pathName, IDocumentClient client)
        {
            // The path is set before reading and stays set even when the read fails.
            document.PathName = pathName;
            try
            {
                if (!document.Read())
                    return false;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
            // Only a successful read clears the dirty mark and makes the document open and active.
            document.Dirty = false;
            Add(document);
            return true;
        }

        public bool Save(IDocument document, string filter, IDocumentClient client)
        {
            try
            {
                if (!document.Write())
                    return false;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(ex.Message, "Save", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            document.Dirty = false;
            // A successful save moves the document to the top of the recent list.
            AddRecent(document.PathName, document.Type);
            return true;
        }

        public bool SaveAs(IDocument document, string filter, IDocumentClient client)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = filter, FileName = Path.GetFileName(document.PathName) })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                // The new path is kept even if the save that follows fails.
                document.PathName = dialog.FileName;
            }
            return Save(document, filter, client);
        }

        public bool Close(IDocument document, string filter, IDocumentClient client)
        {
            if (document.Dirty)
            {
                DialogResult answer = MessageBox.Show("Save changes to " + Path.GetFileName(document.PathName) + "?", "Close",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Cancel)
                    return false;
                // A file not yet on disk goes through Save As so the user picks its place;
                // answering No closes without saving.
                if (answer == DialogResult.Yes && !(File.Exists(document.PathName) ? Save(document, filter, client) : SaveAs(document, filter, client)))
                    return false;
            }
            RemoveFromOpen(document);
            return true;
        }
    }
}
