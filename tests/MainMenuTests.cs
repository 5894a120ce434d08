/*
 * Drives the main menu through named controls. It covers the Start button, which is enabled only
 * once a friend exists, and the friends popup for creating, refusing, renaming, activating and
 * deleting friends, including what reaches the settings file. It also covers what Start does with
 * a missing, a saved and a corrupt slot 1, and the exit confirmation. Restarts with freshSaves
 * false reuse the same folder, so later boots see what earlier ones wrote.
 */
using System.IO;
using NORDERIA.Bootstrap;
using NORDERIA.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NORDERIA.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void Start_is_clickable_only_with_a_friend_and_the_status_line_follows()
        {
            var player = Game.Start();
            Assert.Equal("Amigos de Chaval", Game.Text("Amigos"));
            // With no friends, Start is shown but cannot be clicked.
            Assert.False(Player.Find<Button>("Iniciar").interactable);
            var status = Player.Find<TMP_Text>("FriendsStatus");
            Assert.Equal("Necesito, al menos, un amigo en esta vida...", status.text);
            Assert.Equal(Color.red, status.color);

            // Typing only fills the field; the submit creates the friend and updates both the
            // button and the status line.
            player.Do("type NameInput1 Ana");
            player.Do("submit NameInput1");
            Assert.True(Player.Find<Button>("Iniciar").interactable);
            // The status text includes the friend count, 1 here, and switches from red to black.
            Assert.Equal("Gracias a los amigos, que se cuentan con 1 mano", status.text);
            Assert.Equal(Color.black, status.color);
        }

        [Fact]
        public void Friends_popup_creates_refuses_renames_activates_and_deletes()
        {
            var player = Game.Start();
            // The friends popup is already open on a fresh start.
            Assert.Equal("¿Qué amigos me ayudarán?", Game.Text("FriendsTitle"));

            // Submitting the untouched, empty field gives the empty-name message.
            player.Do("submit NameInput1");
            Assert.Equal("Todos tenemos un nombre, por ejemplo, El Cartones", Game.Text("FriendsFeedback"));
            player.Do("type NameInput1 abcdefghijklmnop");
            player.Do("submit NameInput1");
            Assert.Equal("El nombre no puede pasar de 15 caracteres.", Game.Text("FriendsFeedback"));
            player.Do("type NameInput1 Ana/Bea");
            // ThumbsUp1 submits the same field as Enter does, and the slash is a forbidden
            // character.
            player.Do("click ThumbsUp1");
            Assert.Equal("El nombre contiene caracteres no permitidos.", Game.Text("FriendsFeedback"));

            player.Do("type NameInput1 Ana");
            player.Do("click ThumbsUp1");
            // A second input row appears once the first friend exists, and the lowercase name
            // still counts as a duplicate.
            player.Do("type NameInput2 ana");
            player.Do("submit NameInput2");
            Assert.Equal("Ya existe un amigo con ese nombre.", Game.Text("FriendsFeedback"));
            player.Do("type NameInput2 Bea");
            player.Do("submit NameInput2");
            Assert.Equal("Bea", Game.Text("Friend2"));

            var friends = AppRoot.Instance.Friends;
            // Clicking a friend's row makes that friend active and fills its edit field with the
            // current name.
            player.Do("click Friend2");
            Assert.Equal(friends.Friends[1].friendId, friends.ActiveFriendId);
            Assert.Equal("Bea", Player.Find<TMP_InputField>("EditInput2").text);
            player.Do("type EditInput2 Beatriz");
            player.Do("submit EditInput2");
            Assert.Equal("Beatriz", Game.Text("Friend2"));

            player.Do("click Edit1");
            // Edit1 reveals row 1's delete button, which asks for confirmation first.
            player.Do("click BrokenHeart1");
            Assert.Equal("¿Seguro?", Game.Text("ConfirmTitle"));
            // No keeps both friends.
            player.Do("click No");
            Assert.Equal(2, friends.Friends.Count);
            player.Do("click BrokenHeart1");
            player.Do("click Yes");
            // After Ana is deleted the rows shift up, Beatriz shows in row 1, and the second input
            // row is free again.
            Assert.Equal("Beatriz", Game.Text("Friend1"));
            Assert.NotNull(Player.Find<TMP_InputField>("NameInput2"));

            string stored = File.ReadAllText(Path.Combine(Game.SaveDir, "defaultSettings.json"));
            Assert.Contains("Beatriz", stored);
            // The quotes make the check match only a stored name of exactly Ana, not one that
            // merely contains those letters.
            Assert.DoesNotContain("\"Ana\"", stored);

            player.Do("key esc");
            Assert.Null(Game.Text("FriendsTitle"));
            player.Do("click Amigos");
            // Reopened through Amigos, the popup closes with Aplicar as well as with Esc.
            player.Do("click Aplicar");
            Assert.Null(Game.Text("FriendsTitle"));
        }

        [Fact]
        public void Start_writes_a_new_slot_resumes_a_saved_one_and_stops_on_a_corrupt_one()
        {
            var player = Game.StartWithFriend();
            player.Do("click Iniciar");
            Assert.Equal("BedRoom", Game.Scene);
            // With no save, Start writes slot 1 with the first playable scene, BedRoom, and loads
            // it.
            Assert.Equal("BedRoom", Game.SlotScene(1));

            Game.WriteSlot(1, "Kitchen");
            player = Game.Start(freshSaves: false);
            player.Do("click Iniciar");
            // A saved slot is resumed: the game loads the scene stored in it, not BedRoom.
            Assert.Equal("Kitchen", Game.Scene);

            File.WriteAllText(Game.SlotFile(1), "{ not json");
            player = Game.Start(freshSaves: false);
            player.Do("click Iniciar");
            // A corrupt slot keeps the game in MainMenu, and the next assert shows the file is
            // left exactly as it was.
            Assert.Equal("MainMenu", Game.Scene);
            Assert.Equal("{ not json", File.ReadAllText(Game.SlotFile(1)));
        }

        [Fact]
        public void Exit_asks_first_and_quits_only_on_yes()
        {
            var player = Game.StartWithFriend();
            player.Do("click Salir");
            Assert.NotNull(Game.Text("ConfirmMessage"));
            player.Do("click No");
            Assert.Null(Game.Text("ConfirmMessage"));
            // No only closes the popup; quitting needs Yes.
            Assert.False(player.HasQuit);

            player.Do("click Salir");
            player.Do("click Yes");
            Assert.True(player.HasQuit);
        }
    }
}
