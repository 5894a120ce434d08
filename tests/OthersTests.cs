/*
 * Drives the Others menu with a scripted player and checks the text, colours, outlines, font
 * styles and toggles it shows, along with the active save slot held on AppRoot.Instance.Friends.
 * Each test starts from Game.Start or Game.StartWithFriend and writes cassette slots straight
 * through Game.WriteSlot, so a later save or load has a known value to compare. Click, key, hover,
 * leave and toggle commands then run in order. A null from Game.Text marks a widget that is not on
 * screen, so every assertion depends on the panels that the steps before it opened.
 */
using NORDERIA.Bootstrap;
using NORDERIA.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NORDERIA.Tests
{
    public class OthersTests
    {
        [Fact]
        public void Others_shows_the_active_friend_switches_tabs_and_offers_Menu_Start_only_in_game()
        {
            var player = Game.StartWithFriend();
            player.Do("click Otros");
            Assert.Equal("Otros", Game.Text("OthersTitle"));
            Assert.Equal("Amigo activo: Ana", Game.Text("ActiveFriend"));
            // From the main menu the Menu Start entry is absent. It appears only after Iniciar and
            // Escape, which the end of this test checks.
            Assert.Null(Game.Text("MenuStart"));
            Assert.Null(Game.Text("SaveLoadTitle"));

            player.Do("click TabSaveLoad");
            Assert.Equal("Selecciona Cassette:", Game.Text("SaveLoadTitle"));
            player.Do("click TabCredits");
            // Opening the credits tab removes the save/load title, so the tabs replace one another
            // rather than stack.
            Assert.Null(Game.Text("SaveLoadTitle"));
            player.Do("click Volver");
            Assert.Null(Game.Text("OthersTitle"));

            // Starting the game and pressing Escape opens Others in game, where Menu Start is
            // shown.
            player.Do("click Iniciar");
            player.Do("key esc");
            Assert.Equal("Menú Start", Game.Text("MenuStart"));
        }

        [Fact]
        public void Cassettes_in_the_main_menu_show_their_state_change_recording_and_load_at_once()
        {
            var player = Game.Start();
            player.Do("key esc");
            player.Do("click Otros");
            player.Do("click TabSaveLoad");
            player.Do("click Cargar");
            // With no cassette picked, Cargar only raises a toast and nothing is loaded.
            Assert.Equal("Selecciona un cassette primero.", Game.Text("ToastMessage"));

            player = Game.StartWithFriend();
            // Slot 3 is written before the tab opens, so the list already shows it as used, with
            // its scene name.
            Game.WriteSlot(3, "Kitchen");
            player.Do("click Otros");
            player.Do("click TabSaveLoad");
            var state1 = Player.Find<TMP_Text>("Cassette1State");
            // Slot 1 is the active slot here. It is marked by red state text and a red outline,
            // while slot 2 has no data.
            Assert.Equal(("Grabando...", Color.red), (state1.text, state1.color));
            Assert.Equal("Virgen", Game.Text("Cassette2State"));
            Assert.Equal("Usado", Game.Text("Cassette3State"));
            Assert.Equal("Kitchen", Game.Text("Cassette3Scene"));
            Assert.Equal(Color.red, Player.Find<Outline>("Cassette1").effectColor);

            player.Do("click Cargar");
            // Loading the current selection reports an empty tape, and the scene does not change.
            Assert.Equal("Esta cinta está virgen.", Game.Text("ToastMessage"));

            player.Do("hover Rec2");
            Assert.Equal(Color.red, Player.Find<TMP_Text>("Rec2").color);
            player.Do("leave Rec2");
            Assert.Equal(Color.black, Player.Find<TMP_Text>("Rec2").color);

            player.Do("click Rec2");
            // In the main menu the REC confirmation has no save toggle. Rec2 stays bold while it
            // is open, and No restores normal style and keeps slot 1 active.
            Assert.Null(Game.Text("SaveToggle"));
            Assert.Equal(FontStyles.Bold, Player.Find<TMP_Text>("Rec2").fontStyle);
            player.Do("click No");
            Assert.Equal(1, AppRoot.Instance.Friends.ActiveSaveSlot);
            Assert.Equal(FontStyles.Normal, Player.Find<TMP_Text>("Rec2").fontStyle);
            player.Do("click Rec2");
            player.Do("click Yes");
            // Yes moves the active slot to 2 at once, and cassette 2 takes over the recording
            // label.
            Assert.Equal(2, AppRoot.Instance.Friends.ActiveSaveSlot);
            Assert.Equal("Grabando en Cassette 2", Game.Text("ToastMessage"));
            Assert.Equal("Grabando...", Game.Text("Cassette2State"));

            player.Do("click Cassette3");
            // Cassette 3 keeps a black outline because it is not the active slot. Cargar then
            // loads its Kitchen scene with no confirmation and makes slot 3 active.
            Assert.Equal(Color.black, Player.Find<Outline>("Cassette3").effectColor);
            player.Do("click Cargar");
            Assert.Equal("Kitchen", Game.Scene);
            Assert.Equal(3, AppRoot.Instance.Friends.ActiveSaveSlot);
        }

        [Fact]
        public void Cassettes_in_game_record_save_load_and_delete_after_confirmation()
        {
            var player = Game.StartWithFriend();
            player.Do("click Iniciar");
            // Slot 1 is set to Kitchen after the game starts, so finding BedRoom in it later can
            // only come from the save made when leaving that cassette.
            Game.WriteSlot(1, "Kitchen");
            player.Do("key esc");
            player.Do("click TabSaveLoad");

            // REC with the toggle ticked saves the game into the cassette it leaves.
            player.Do("click Rec2");
            player.Do("toggle SaveToggle");
            player.Do("click Yes");
            Assert.Equal("BedRoom", Game.SlotScene(1));
            Assert.Equal(2, AppRoot.Instance.Friends.ActiveSaveSlot);
            Assert.Equal("Grabando en Cassette 2", Game.Text("ToastMessage"));

            player.Do("click Cassette3");
            // Guardar asks first, then writes the current BedRoom scene into slot 3 and leaves the
            // active slot at 2.
            player.Do("click Guardar");
            Assert.Equal("¿Grabar en Cassette 3?", Game.Text("ConfirmMessage"));
            player.Do("click Yes");
            Assert.Equal("BedRoom", Game.SlotScene(3));
            Assert.Equal("Partida guardada", Game.Text("ToastMessage"));
            Assert.Equal(2, AppRoot.Instance.Friends.ActiveSaveSlot);

            player.Do("click Borrar");
            Assert.Equal("Vas a borrar la Cassette 3 y empezar un nuevo progreso", Game.Text("ConfirmMessage"));
            // Escape closes only the delete confirmation and returns to the save/load tab. The
            // second Borrar with Yes then clears slot 3.
            player.Do("key esc");
            Assert.Null(Game.Text("ConfirmMessage"));
            Assert.Equal("Selecciona Cassette:", Game.Text("SaveLoadTitle"));
            player.Do("click Borrar");
            player.Do("click Yes");
            Assert.Null(Game.SlotScene(3));
            Assert.Equal("Virgen", Game.Text("Cassette3State"));

            Game.WriteSlot(1, "Kitchen");
            player.Do("click Cassette1");
            player.Do("click Cargar");
            // In game, loading asks for confirmation and the scene stays BedRoom until Yes. Yes
            // moves to Kitchen and makes slot 1 active.
            Assert.Equal("¿Cargar progreso de Cassette 1?\nPerderás tu progreso actual", Game.Text("ConfirmMessage"));
            Assert.Equal("BedRoom", Game.Scene);
            player.Do("click Yes");
            Assert.Equal("Kitchen", Game.Scene);
            Assert.Equal(1, AppRoot.Instance.Friends.ActiveSaveSlot);
        }

        [Fact]
        public void Menu_Start_saves_when_ticked_and_goes_back_to_Others_on_no()
        {
            var player = Game.StartWithFriend();
            player.Do("click Iniciar");
            Game.WriteSlot(1, "Kitchen");
            player.Do("key esc");
            player.Do("click MenuStart");
            // The save toggle in the Menu Start dialog starts ticked, and No returns to the Others
            // panel.
            Assert.True(Player.Find<Toggle>("SaveToggle").isOn);
            player.Do("click No");
            Assert.Equal("Otros", Game.Text("OthersTitle"));

            player.Do("click MenuStart");
            // Toggling clears the default tick, so Yes goes to MainMenu without saving and slot 1
            // keeps the Kitchen written above.
            player.Do("toggle SaveToggle");
            player.Do("click Yes");
            Assert.Equal("MainMenu", Game.Scene);
            Assert.Equal("Kitchen", Game.SlotScene(1));

            // Iniciar resumes from slot 1, so the game opens in Kitchen.
            player.Do("click Iniciar");
            Assert.Equal("Kitchen", Game.Scene);
            // Garden is written here so that reading Kitchen back after Yes, with the tick left
            // on, shows the current scene was saved over it.
            Game.WriteSlot(1, "Garden");
            player.Do("key esc");
            player.Do("click MenuStart");
            player.Do("click Yes");
            Assert.Equal("MainMenu", Game.Scene);
            Assert.Equal("Kitchen", Game.SlotScene(1));
        }
    }
}
