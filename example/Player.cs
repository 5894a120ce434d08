// Plays the Unity player's part: loads the scenes, turns a player's commands into clicks, typing,
// key presses and pointer moves, runs a frame after each and reads the screen back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace NORDERIA.Example
{
    public sealed class Player
    {
        static readonly Dictionary<Color, string> ColorNames = new Dictionary<Color, string>
        {
            [Color.red] = "red",
            [Color.black] = "black",
            [Color.white] = "white",
            [new Color(0.1f, 0.6f, 0.1f, 1f)] = "green",
            [new Color(0.8f, 0.8f, 0.8f, 1f)] = "grey",
        };

        /// <summary>Starts the game afresh: the engine is cleared and "MainMenu" loads.</summary>
        public Player()
        {
            StandInHost.Reset();
            // The handler builds the tree for every scene that loads, including loads the game
            // code asks for later. It is added before LoadScene so that the "MainMenu" load is
            // built as well.
            SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);
            // HasQuit only changes through this handler. Program stops reading commands once it is
            // true.
            Application.quitting += () => HasQuit = true;
            SceneManager.LoadScene(Scenes.MainMenu, LoadSceneMode.Single);
            // The load is left pending until a frame runs, because RunFrame finishes the pending
            // scene load. The menu's objects only exist after this frame.
            StandInHost.RunFrame();
        }

        public bool HasQuit { get; private set; }

        /// <summary>
        /// Runs one command, then a frame. Returns why the command could not be done, or null.
        /// </summary>
        public string Do(string command)
        {
            // With at most three parts, the last word keeps its spaces: "type NameInput1 Big Bob"
            // gives the name "NameInput1" and the text "Big Bob". Two spaces in a row give an
            // empty part, so "click  Iniciar" looks for a button with an empty name.
            var words = command.Trim().Split(' ', 3);
            string name = words.Length > 1 ? words[1] : "";
            string problem = null;
            switch (words[0])
            {
                case "click":
                    var button = Find<Button>(name);
                    // A button that exists but is not interactable is reported as missing. onClick
                    // is invoked directly, so no pointer or selection events go with the click.
                    if (button != null && button.interactable) button.onClick.Invoke();
                    else problem = $"no clickable button '{name}'";
                    break;
                case "type":
                case "submit":
                    var input = Find<TMP_InputField>(name);
                    if (input == null) problem = $"no input '{name}'";
                    else if (words[0] == "type") input.text = words.Length > 2 ? words[2] : "";
                    else input.onSubmit.Invoke(input.text);
                    break;
                case "toggle":
                    var toggle = Find<Toggle>(name);
                    // The command flips the current value, so two toggles in a row restore it.
                    if (toggle != null) toggle.isOn = !toggle.isOn;
                    else problem = $"no toggle '{name}'";
                    break;
                case "key":
                    var key = Key(name);
                    // The key is only queued. It counts as pressed during the RunFrame at the end
                    // of Do, and that frame clears it again.
                    if (key != null) StandInHost.PressKey(key);
                    else problem = $"no key '{name}' (esc, enter, space, f5)";
                    break;
                case "hover":
                    var entered = Find<IPointerEnterHandler>(name);
                    // The first object with that name whose component implements the handler gets
                    // a bare PointerEventData. No EventSystem raycast is involved.
                    if (entered != null) entered.OnPointerEnter(new PointerEventData(EventSystem.current));
                    else problem = $"nothing reacts to the pointer on '{name}'";
                    break;
                case "leave":
                    var left = Find<IPointerExitHandler>(name);
                    if (left != null) left.OnPointerExit(new PointerEventData(EventSystem.current));
                    else problem = $"nothing reacts to the pointer on '{name}'";
                    break;
                case "wait":
                    // The value is parsed with the invariant culture, so "0.5" means half a second
                    // on any machine. For "wait 1", t starts at one frame and the loop runs while
                    // t < 1, about 59 frames. The closing frame below makes about 60 frames, one
                    // second at FrameSeconds. A zero or negative wait runs only that closing
                    // frame.
                    if (float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                        for (float t = StandInHost.FrameSeconds; t < seconds; t += StandInHost.FrameSeconds) StandInHost.RunFrame();
                    else problem = $"not a number of seconds: '{name}'";
                    break;
                default:
                    problem = $"unknown command '{words[0]}'";
                    break;
            }
            // A frame runs even after a failed command, so timers, coroutines, pending loads and
            // destroys advance with every command.
            StandInHost.RunFrame();
            return problem;
        }

        /// <summary>
        /// Every object active in the hierarchy that shows something, by name, indented by depth.
        /// </summary>
        public static string Screen()
        {
            var lines = new List<string> { $"[scene {SceneManager.GetActiveScene().name}]" };
            // The roots include objects kept across loads, so they are printed along with the
            // active scene's tree.
            foreach (var root in StandInHost.Roots.ToList()) Print(root, 0, lines);
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>The first object of that name active in the hierarchy that holds a T.</summary>
        public static T Find<T>(string name)
            => Shown().Where(go => go.name == name).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

        static KeyControl Key(string name) => name switch
        {
            "esc" => Keyboard.current.escapeKey,
            "enter" => Keyboard.current.enterKey,
            "space" => Keyboard.current.spaceKey,
            "f5" => Keyboard.current.f5Key,
            _ => null
        };

        static IEnumerable<GameObject> Shown() => StandInHost.Roots.ToList().SelectMany(Shown);

        static IEnumerable<GameObject> Shown(GameObject go)
            => go.activeInHierarchy
                ? Enumerable.Range(0, go.transform.childCount).SelectMany(i => Shown(go.transform.GetChild(i).gameObject)).Prepend(go)
                : Enumerable.Empty<GameObject>();

        static void Print(GameObject go, int depth, List<string> lines)
        {
            // Returning here also skips all children, matching Find, which cannot reach them
            // either.
            if (!go.activeInHierarchy) return;

            var shows = new List<string>();
            // One object can show several parts joined by " | ". A button built with its label on
            // the same object prints as `Iniciar: button | "<label>" <colour>`.
            if (go.GetComponent<Button>() is Button button) shows.Add(button.interactable ? "button" : "button (not clickable)");
            if (go.GetComponent<TMP_InputField>() is TMP_InputField input) shows.Add($"input \"{input.text}\"");
            if (go.GetComponent<Toggle>() is Toggle toggle) shows.Add(toggle.isOn ? "toggle [x]" : "toggle [ ]");
            // Empty texts add nothing. Newlines are escaped so that each object stays on one
            // printed line.
            if (go.GetComponent<TMP_Text>() is TMP_Text text && text.text != "")
                shows.Add($"\"{text.text.Replace("\n", "\\n")}\" {ColorName(text.color)}{(text.fontStyle == FontStyles.Bold ? " bold" : "")}");
            if (go.GetComponent<Image>() is Image image)
                shows.Add($"image {ColorName(image.color)}{(image.sprite != null ? " " + image.sprite.name : "")}");
            if (go.GetComponent<Outline>() is Outline outline && outline.enabled) shows.Add("outline " + ColorName(outline.effectColor));
            // The selection mark is only checked when an EventSystem is current.
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go) shows.Add("selected");

            // Objects that show nothing get no line, but their children are still indented by
            // their own depth. The indentation follows the tree, not the printed lines.
            if (shows.Count > 0) lines.Add($"{new string(' ', depth * 2)}{go.name}: {string.Join(" | ", shows)}");
            for (int i = 0; i < go.transform.childCount; i++) Print(go.transform.GetChild(i).gameObject, depth + 1, lines);
        }

        /// <summary>
        /// Colours are looked up in ColorNames. One that is not there prints its channels with up
        /// to two decimals, for example (0.5, 0.25, 1, 1) gives "rgba(0.5, 0.25, 1, 1)".
        /// </summary>
        static string ColorName(Color c) => ColorNames.TryGetValue(c, out var name)
            ? name
            : string.Format(CultureInfo.InvariantCulture, "rgba({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);
    }
}
