using System;

namespace ExportWizard.OptionsForms
{
    /// <summary>The options forms of the groups or pipelines that have one, by id.</summary>
    public static class OptionsConfig
    {
        public const string NonAvatarAnimation = "NonAvatarAnimation";
        public const string AvatarAnimation = "AvatarAnimation";

        public static bool HasOptions(string id)
        {
            return id == NonAvatarAnimation || id == AvatarAnimation;
        }

        /// <summary>The form for the id (the avatar form starts from an all-zero preset); the non-avatar form asks the DCC for the scene's joints through comms.</summary>
        public static IGroupOptionsForm GetOptionsDialog(string id, DccComms.DccComms comms)
        {
            if (id == NonAvatarAnimation)
                return new NonAvatarAnimOptionsForm(comms);
            if (id == AvatarAnimation)
                return new AnimOptionsForm("");
            throw new ArgumentException("No options form for " + id);
        }
    }
}
