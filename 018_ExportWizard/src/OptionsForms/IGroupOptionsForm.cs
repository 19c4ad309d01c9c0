using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ExportWizard;

namespace ExportWizard.OptionsForms
{
    /// <summary>
    /// Explicit interface that must be supported by any group option form
    /// </summary>
    public interface IGroupOptionsForm
    {
        /// <summary>
        /// Returns the window that hosts this group's options.
        /// </summary>
        System.Windows.Forms.Form GetForm();

        Dictionary<String, String> GetAliases();
        void SetAliases(Dictionary<String, String> aliases);
    }

    /// <summary>
    /// Result codes for data entry
    /// </summary>
    public enum VALIDATION_RESULT
    {
        /// <summary>
        /// OK is the only success. The others name which check the entered value failed.
        /// </summary>
        OK,
        NUM_BAD_FORMAT,
        NUM_TOO_HIGH,
        NUM_TOO_LOW,
        STRING_NO_MATCHING_ENUM,
        BOOL_NO_MATCHING_ENUM
    }
}
