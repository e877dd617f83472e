/*
 * Hands out avatars from a fixed array, one per slot, shifted by an offset. GetCharacterIndex
 * ignores the current index and subtracts the offset from the slot, e.g. offset 2 with slot 3
 * reads element 1. It throws ArgumentException for an index outside the array and
 * InvalidOperationException for a null entry.
 */
using System;

namespace Bellalin.Common.Models.Players
{
    public sealed class HardCodedAvatarSelector : IAvatarSelector
    {
        AvatarType?[] avatars;
        int offset;

        public HardCodedAvatarSelector(AvatarType?[] avatars, int offset)
        {
            this.avatars = avatars;
            this.offset = offset;
        }

        public int GetCharacterIndex(int currentCharacterIndex, int slot)
        {
            slot -= offset;

            if (slot < 0 || slot >= avatars.Length)
            {
                throw new ArgumentException(string.Format("Can't get avatar for boss battle. Slot: {0}. Number of avatars: {1}", slot, avatars.Length));
            }

            if (avatars[slot] == null)
            {
                throw new InvalidOperationException(string.Format("Can't get avatar for open slot. Slot: {0}", slot));
            }

            return (int) avatars[slot];
        }
    }
}
