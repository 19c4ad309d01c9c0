using System.IO;
using System.Windows.Forms;
using Home.Object;
using Home.ObjectEditor;
using Pridaren.Editors.Services;

namespace LocalisationExport
{
    /// <summary>
    /// Imports localisation from a phrase table (Home.Localisation format: a REF key and one
    /// phrase a language): each localised item whose reference is a key of the table takes the
    /// table's phrase in every language it has. Import Localization does the open object, Import
    /// All Localization every object in the object folder.
    /// </summary>
    public class LocalisationExportCommandClient : ICommandClient
    {
        public enum Command
        {
            kImportLocalisation,
            kImportAllLocalisation,
        }

        public bool CanDoCommand(object commandTag)
        {
            if (!(commandTag is Command))
            {
                return false;
            }
            return (Command)commandTag == Command.kImportAllLocalisation || ObjectEditorApplication.Editor.CurrentObject != null;
        }

        public void DoCommand(object commandTag)
        {
            string table = AskForTable();
            if (table == null)
            {
                return;
            }
            Home.Localisation.Localisation phrases = new Home.Localisation.Localisation();
            if (!phrases.LoadLocalisationsFromFile(table))
            {
                MessageBox.Show(Home.ObjectEditor.ApplicationLocalisation.Instance.GetPhrase("ErrorFileNotFound") + table);
                return;
            }
            if ((Command)commandTag == Command.kImportLocalisation)
            {
                Import(ObjectEditorApplication.Editor.CurrentObject, phrases);
            }
            else
            {
                foreach (string folder in Directory.GetDirectories(ObjectManager.ObjectFolder))
                {
                    if (File.Exists(Path.Combine(folder, ObjectManager.ObjectFilename)))
                    {
                        IObjectDef o = ObjectManager.Instance.GetObject(new Uuid(Path.GetFileName(folder)));
                        if (Import(o, phrases) > 0)
                        {
                            o.Write();
                        }
                    }
                }
            }
            ObjectEditorApplication.Editor.Refresh();
        }

        public void UpdateCommand(object commandTag, CommandState state)
        {
        }

        /// <summary>Sets the phrases of the object's items from the table; returns how many were set.</summary>
        public static int Import(IObjectDef o, Home.Localisation.Localisation phrases)
        {
            int count = 0;
            foreach (ObjectLocalisedItem item in o.LocalisedItems)
            {
                foreach (string language in ObjectManager.SupportedLanguages)
                {
                    if (phrases.PhraseExists(item.Reference, language))
                    {
                        item.SetLocalisedPhrase(language, phrases.GetPhrase(item.Reference, language));
                        count++;
                    }
                }
            }
            return count;
        }

        private static string AskForTable()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Localisation (*.xml)|*.xml", InitialDirectory = Home.Core.PathUtils.GetBuildFolder() })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}
