using System;
using System.IO;
using NORDERIA.Bootstrap;
using NORDERIA.Example;
using NORDERIA.Save;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The Unity stand-in is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORDERIA.Tests
{
    /// <summary>Starts the game as the example does, on a fresh save folder.</summary>
    static class Game
    {
        public static string SaveDir { get; private set; }

        public static Player Start(bool freshSaves = true)
        {
            if (freshSaves)
            {
                SaveDir = Path.Combine(Path.GetTempPath(), "norderia-tests", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(SaveDir);
                Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, SaveDir);
            }
            return new Player();
        }

        /// <summary>A new game with one friend, the popup closed again.</summary>
        public static Player StartWithFriend(string name = "Ana")
        {
            var player = Start();
            player.Do($"type NameInput1 {name}");
            player.Do("submit NameInput1");
            player.Do("click Aplicar");
            return player;
        }

        public static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>The text shown under that name, or null when nothing of that name is shown.</summary>
        public static string Text(string name) => Player.Find<TMP_Text>(name)?.text;

        public static string SlotFile(int slot)
            => Path.Combine(SaveDir, SavePaths.FriendSlotKey(AppRoot.Instance.Friends.ActiveFriendId, slot) + ".json");

        /// <summary>Writes the active friend's slot as a game saved in that scene.</summary>
        public static void WriteSlot(int slot, string scene)
            => AppRoot.Instance.Save.TrySaveSlot(new SaveSlotData
            {
                friendId = AppRoot.Instance.Friends.ActiveFriendId,
                slotNumber = slot,
                currentScene = scene
            });

        /// <summary>The scene saved in the active friend's slot, or null when it has no file.</summary>
        public static string SlotScene(int slot)
            => File.Exists(SlotFile(slot)) ? JsonUtility.FromJson<SaveSlotData>(File.ReadAllText(SlotFile(slot))).currentScene : null;
    }
}
