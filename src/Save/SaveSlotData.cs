/*
 * Serializable contents of one save slot file: version, identity, slot position, save time, scene
 * name and game state.
 */
using System;

namespace NORDERIA.Save
{
    [Serializable]
    public sealed class SaveSlotData
    {
        public int saveVersion = 1;
        public string saveId = "";
        public string friendId = "";
        public int slotNumber = 1;
        public string timestamp = "";
        public string currentScene = "";
        public GameStateData gameState = new GameStateData();
    }
}
