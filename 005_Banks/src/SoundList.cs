/*
 * Event-raising list of sounds with linear lookups by name or by GUID. Each lookup returns the
 * first match in list order, or null when nothing matches.
 */
using System;
using Pridaren.Collections;

namespace Banks
{
    public class SoundList : ListWithEvents<Sound>
    {
        public Sound FindByName(string name)
        {
            foreach (Sound sound in this)
                if (sound.Name == name)
                    return sound;
            return null;
        }

        public Sound FindByGuid(Guid guid)
        {
            foreach (Sound sound in this)
                if (sound.Guid == guid)
                    return sound;
            return null;
        }
    }
}
