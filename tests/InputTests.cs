/*
 * Drives the game through keyboard and clicks, the way a player would. It checks when F5 saves and
 * what its toast says, the order in which Esc closes layers, and how Enter and Space act on the
 * selected confirmation button. It also checks how long the toast stays visible. Each test reads
 * the result back from the shown texts, from the slot file or from whether the player has quit.
 */
using NORDERIA.Example;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace NORDERIA.Tests
{
    public class InputTests
    {
        [Fact]
        public void F5_saves_the_active_cassette_in_game_only_while_Others_is_closed()
        {
            var player = Game.StartWithFriend();
            // Still in the main menu, F5 writes no slot and shows no toast.
            player.Do("key f5");
            Assert.Null(Game.SlotScene(1));
            Assert.Null(Game.Text("ToastMessage"));

            // Starting with no save creates slot 1 with BedRoom and enters that scene.
            player.Do("click Iniciar");
            // Overwriting the slot with another scene makes the next F5 visible: only a real save
            // puts BedRoom back.
            Game.WriteSlot(1, "Kitchen");
            player.Do("key f5");
            Assert.Equal("BedRoom", Game.SlotScene(1));
            Assert.Equal("Partida guardada", Game.Text("ToastMessage"));

            Game.WriteSlot(1, "Kitchen");
            // Esc in game opens Others, and while it is open F5 leaves the file as Kitchen.
            player.Do("key esc");
            player.Do("key f5");
            Assert.Equal("Kitchen", Game.SlotScene(1));

            player.Do("key esc");
            // A corrupt file stops the save and shows the damaged-slot toast, so the existing slot
            // is read before it is replaced.
            System.IO.File.WriteAllText(Game.SlotFile(1), "{ not json");
            player.Do("key f5");
            Assert.Equal("No se pudo guardar (slot dañado)", Game.Text("ToastMessage"));
        }

        [Fact]
        public void Esc_closes_the_innermost_layer_first()
        {
            var player = Game.Start();
            // The friends popup is open at start, so the first Esc only closes it.
            player.Do("key esc");
            Assert.Null(Game.Text("FriendsTitle"));
            // With nothing open in the main menu, Esc asks for the exit confirmation instead of
            // quitting.
            player.Do("key esc");
            Assert.Equal("¿Estás seguro?", Game.Text("ConfirmMessage"));
            player.Do("key esc");
            Assert.Null(Game.Text("ConfirmMessage"));

            player = Game.StartWithFriend();
            player.Do("click Iniciar");
            player.Do("key esc");
            player.Do("click TabSaveLoad");
            // Rec2 opens a confirmation on top of the save-load tab, giving three layers: Others,
            // the tab and the popup.
            player.Do("click Rec2");
            // Only the confirmation closes, and the save-load panel stays visible.
            player.Do("key esc");
            Assert.Null(Game.Text("ConfirmMessage"));
            Assert.Equal("Selecciona Cassette:", Game.Text("SaveLoadTitle"));

            player.Do("click MenuStart");
            player.Do("key esc");
            Assert.Null(Game.Text("ConfirmMessage"));
            Assert.Equal("Otros", Game.Text("OthersTitle"));
            // Once the confirmation has been closed, Esc closes Others itself and the scene does
            // not change.
            player.Do("key esc");
            Assert.Null(Game.Text("OthersTitle"));
            Assert.Equal("BedRoom", Game.Scene);
        }

        [Fact]
        public void Confirmation_popup_selects_yes_and_presses_the_selected_button_on_enter_or_space()
        {
            var player = Game.StartWithFriend();
            player.Do("click Salir");
            // The exit confirmation shows no save toggle.
            Assert.Null(Game.Text("SaveToggle"));
            Assert.Same(Player.Find<Button>("Yes").gameObject, EventSystem.current.currentSelectedGameObject);

            // Moving the selection to No proves that Space presses whatever is selected, not
            // always Yes.
            EventSystem.current.SetSelectedGameObject(Player.Find<Button>("No").gameObject);
            player.Do("key space");
            Assert.Null(Game.Text("ConfirmMessage"));
            Assert.False(player.HasQuit);

            // With no confirmation open, Enter does nothing, so the quit happens only through the
            // popup.
            player.Do("key enter");
            Assert.False(player.HasQuit);
            player.Do("click Salir");
            player.Do("key enter");
            Assert.True(player.HasQuit);
        }

        [Fact]
        public void Toast_hides_itself_after_its_time_and_starts_hidden_in_a_new_scene()
        {
            var player = Game.StartWithFriend();
            player.Do("click Iniciar");
            Assert.Null(Game.Text("ToastMessage"));
            player.Do("key f5");
            // The clock moves in fixed frame steps, so the toast is still shown at 1.5 s and gone
            // by 2.1 s.
            player.Do("wait 1.5");
            Assert.Equal("Partida guardada", Game.Text("ToastMessage"));
            player.Do("wait 0.6");
            Assert.Null(Game.Text("ToastMessage"));
        }
    }
}
