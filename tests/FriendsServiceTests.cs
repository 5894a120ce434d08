/*
 * Drives the friends service directly, with no popup in between, and compares each refusal with
 * the matching text from the loaded messages. The first test walks the name rules for create and
 * rename. The second covers who becomes active as friends are added and removed, and what reaches
 * the settings file. The third covers how deleting cassettes moves the active slot.
 */
using System.IO;
using NORDERIA.Bootstrap;
using Xunit;

namespace NORDERIA.Tests
{
    public class FriendsServiceTests
    {
        [Fact]
        public void Each_rule_refuses_a_name_with_its_message()
        {
            Game.Start();
            var friends = AppRoot.Instance.Friends;
            var messages = AppRoot.Instance.Messages;

            // A name of spaces only counts as empty, so trimming happens before the emptiness
            // check.
            Assert.False(friends.TryCreateFriend("   ", out var error));
            Assert.Equal(messages.friendEmptyName, error);
            // Sixteen letters is one over the 15-character limit named in the popup's message.
            Assert.False(friends.TryCreateFriend("abcdefghijklmnop", out error));
            Assert.Equal(messages.friendTooLongName, error);
            // The colon is refused, like the slash in the popup test, so ids built from names
            // cannot be split by these characters.
            Assert.False(friends.TryCreateFriend("Ana:Bea", out error));
            Assert.Equal(messages.friendForbiddenChars, error);

            // Surrounding spaces are stripped before the name is stored.
            Assert.True(friends.TryCreateFriend("  Ana  ", out _));
            Assert.Equal("Ana", friends.Friends[0].displayName);
            // Duplicates are compared without regard to case, so ANA collides with Ana.
            Assert.False(friends.TryCreateFriend("ANA", out error));
            Assert.Equal(messages.friendDuplicateName, error);

            Assert.True(friends.TryCreateFriend("Bea", out _));
            Assert.True(friends.TryCreateFriend("Carla", out _));
            Assert.True(friends.TryCreateFriend("Dani", out _));
            // Ana, Bea, Carla and Dani fill the list, so a fifth name is refused with the limit
            // message rather than a name rule.
            Assert.False(friends.TryCreateFriend("Eva", out error));
            Assert.Equal(messages.friendMaxReached, error);

            // A rename follows the same rules, against the other friends only.
            Assert.False(friends.TryRenameFriend(friends.Friends[1].friendId, "carla", out error));
            Assert.Equal(messages.friendDuplicateName, error);
            // BEA differs from this friend's own name only in case, and is accepted because the
            // friend is not compared with itself.
            Assert.True(friends.TryRenameFriend(friends.Friends[1].friendId, "BEA", out _));
            // An unknown id fails before any name rule is applied.
            Assert.False(friends.TryRenameFriend("nobody", "Zoe", out error));
            Assert.Equal(messages.friendNotFound, error);
        }

        [Fact]
        public void The_first_friend_is_active_and_deleting_the_active_one_hands_on_to_the_next()
        {
            Game.Start();
            var friends = AppRoot.Instance.Friends;
            friends.TryCreateFriend("Ana", out _);
            friends.TryCreateFriend("Bea", out _);
            string ana = friends.Friends[0].friendId, bea = friends.Friends[1].friendId;
            // No activation call was made: the first created friend becomes active by itself.
            Assert.Equal(ana, friends.ActiveFriendId);

            // Renaming before the delete lets the single read of the file below check both changes
            // at once.
            friends.TryRenameFriend(bea, "Beatriz", out _);
            Assert.True(friends.TryDeleteFriend(ana));
            Assert.Equal(bea, friends.ActiveFriendId);

            string stored = File.ReadAllText(Path.Combine(Game.SaveDir, "defaultSettings.json"));
            Assert.Contains($"\"activeFriendId\": \"{bea}\"", stored);
            Assert.Contains("Beatriz", stored);
            // Ana's id is gone from the whole file, so she is removed both from the list and from
            // activeFriendId.
            Assert.DoesNotContain(ana, stored);

            Assert.True(friends.TryDeleteFriend(bea));
            // With no friends left, the active id is the empty string rather than null.
            Assert.Equal("", friends.ActiveFriendId);
            // A second delete of the same id fails instead of repeating silently.
            Assert.False(friends.TryDeleteFriend(bea));
        }

        [Fact]
        public void Deleting_the_active_cassette_resets_it_to_1_only_when_no_other_has_data()
        {
            // Creates the friend through the popup, so slots are written under a real active
            // friend id.
            Game.StartWithFriend();
            var friends = AppRoot.Instance.Friends;
            Game.WriteSlot(2, "BedRoom");
            Game.WriteSlot(3, "BedRoom");
            friends.TrySetActiveSaveSlot(2, out _);

            Assert.True(friends.TryDeleteSlot(2, out _));
            // Slot 3 still has data, so the active cassette stays 2 even though its file is
            // removed.
            Assert.Equal(2, friends.ActiveSaveSlot);
            Assert.False(File.Exists(Game.SlotFile(2)));

            Assert.True(friends.TryDeleteSlot(3, out _));
            // Deleting a cassette that is not active leaves the active number alone.
            Assert.Equal(2, friends.ActiveSaveSlot);

            Game.WriteSlot(2, "BedRoom");
            Assert.True(friends.TryDeleteSlot(2, out _));
            // Now neither slot 1 nor slot 3 holds a file, so the active cassette falls back to 1.
            Assert.Equal(1, friends.ActiveSaveSlot);
            Assert.False(friends.TryDeleteSlot(4, out _));
        }
    }
}
