/*
 * Serializable friend profile nested in DefaultSettings, with identity strings, settings,
 * achievements and an active save slot.
 */
using System;

namespace NORDERIA.Save
{
    [Serializable]
    public sealed class FriendProfileData
    {
        public string friendId = "";
        public string displayName = "";
        public string createdAt = "";

        public FriendSettingsData settings = new FriendSettingsData();
        public FriendAchievementsData achievements = new FriendAchievementsData();

        public int activeSaveSlot = 1;
    }
}
