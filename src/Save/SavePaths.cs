/*
 * Builds repository keys relative to the save root: one settings key and per-friend slot keys
 * shaped friends/<id>/saves/slot_NN, and defines the valid slot range 1 to MaxSaveSlots.
 */
using System.IO;
using UnityEngine;

namespace NORDERIA.Save
{
    public static class SavePaths
    {
        public const int MaxSaveSlots = 3;

        public static string DefaultSettingsKey() => "defaultSettings";

        public static string FriendFolder(string friendId)
            => Path.Combine("friends", friendId);

        public static string FriendSavesFolder(string friendId)
            => Path.Combine(FriendFolder(friendId), "saves");

        /// <summary>
        /// Pads to two digits: slot 3 becomes slot_03.
        /// </summary>
        public static string FriendSlotFileName(int slotNumber)
            => $"slot_{slotNumber:00}";

        public static string FriendSlotKey(string friendId, int slotNumber)
            => Path.Combine(FriendSavesFolder(friendId), FriendSlotFileName(slotNumber));

        public static string PersistentPath()
            => Application.persistentDataPath;

        public static bool IsValidSlot(int slotNumber)
            => slotNumber >= 1 && slotNumber <= MaxSaveSlots;
    }
}
