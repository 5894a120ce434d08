/*
 * Checks the save service on AppRoot.Instance.Save against the files it leaves under Game.SaveDir,
 * where a slot lives at friends/<friendId>/saves/slot_NN.json. The first test covers the write,
 * read, metadata and delete round trip. The second covers RequestAutoSave, which creates a missing
 * slot, updates an existing one in place, leaves unparsable content untouched, and fails on an
 * empty friend id, slot 0 or an empty scene.
 */
using System.IO;
using NORDERIA.Bootstrap;
using NORDERIA.Save;
using Xunit;

namespace NORDERIA.Tests
{
    public class SaveServiceTests
    {
        [Fact]
        public void A_slot_is_written_read_and_deleted_as_a_json_file()
        {
            Game.Start();
            var save = AppRoot.Instance.Save;
            // Slot number 2 and saveId slot_02 match the two-digit file name asserted below.
            var slot = new SaveSlotData { saveId = "slot_02", friendId = "ana_0001", slotNumber = 2, currentScene = "BedRoom" };

            Assert.True(save.TrySaveSlot(slot));
            string file = Path.Combine(Game.SaveDir, "friends", "ana_0001", "saves", "slot_02.json");
            Assert.True(File.Exists(file));
            Assert.True(save.TryLoadSlot("ana_0001", 2, out var read));
            Assert.Equal("BedRoom", read.currentScene);
            // The metadata timestamp must equal the timestamp on the object passed to TrySaveSlot.
            Assert.Equal(slot.timestamp, save.GetMetadata("ana_0001", 2).timestamp);

            Assert.True(save.TryDeleteSlot("ana_0001", 2));
            Assert.False(File.Exists(file));
            Assert.False(save.GetMetadata("ana_0001", 2).hasData);
            // A slot numbered 4 with no saveId is refused.
            Assert.False(save.TrySaveSlot(new SaveSlotData { friendId = "ana_0001", slotNumber = 4 }));
        }

        [Fact]
        public void AutoSave_writes_a_new_slot_keeps_an_existing_one_and_leaves_a_corrupt_one()
        {
            Game.Start();
            var save = AppRoot.Instance.Save;

            Assert.Equal(SaveResult.Success, save.RequestAutoSave("ana_0001", 1, "BedRoom"));
            save.TryLoadSlot("ana_0001", 1, out var created);
            Assert.Equal("slot_01", created.saveId);
            Assert.NotNull(created.gameState);

            // Renaming saveId and saving again lets the next autosave show that it updates the
            // existing slot instead of recreating it.
            created.saveId = "kept";
            save.TrySaveSlot(created);
            Assert.Equal(SaveResult.Success, save.RequestAutoSave("ana_0001", 1, "Kitchen"));
            save.TryLoadSlot("ana_0001", 1, out var updated);
            Assert.Equal("kept", updated.saveId);
            Assert.Equal("Kitchen", updated.currentScene);

            string file = Path.Combine(Game.SaveDir, "friends", "ana_0001", "saves", "slot_01.json");
            File.WriteAllText(file, "{ not json");
            // Unparsable content yields SlotCorrupted. The file is left byte for byte, and the
            // metadata still reports data.
            Assert.Equal(SaveResult.SlotCorrupted, save.RequestAutoSave("ana_0001", 1, "BedRoom"));
            Assert.Equal("{ not json", File.ReadAllText(file));
            Assert.True(save.GetMetadata("ana_0001", 1).hasData);

            Assert.Equal(SaveResult.Failed, save.RequestAutoSave("", 1, "BedRoom"));
            Assert.Equal(SaveResult.Failed, save.RequestAutoSave("ana_0001", 0, "BedRoom"));
            Assert.Equal(SaveResult.Failed, save.RequestAutoSave("ana_0001", 1, ""));
        }
    }
}
