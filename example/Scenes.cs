// Plays the part of the Unity player's scene loading: builds each scene as the GameObject tree
// that its Unity scene would hold, with the project's own components, and sets their
// [SerializeField] fields as Unity does when it loads the scene. The scene files themselves are
// not written; art is left out.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NORDERIA.Bootstrap;
using NORDERIA.Friends.UI;
using NORDERIA.Menu;
using NORDERIA.Save.UI;
using NORDERIA.UI;

namespace NORDERIA.Example
{
    /// <summary>
    /// Player's sceneLoaded handler calls Build with each loaded scene's name, so a new tree is
    /// built for every load.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Player loads this name first, and Build treats only this name as the menu scene.
        /// </summary>
        public const string MainMenu = "MainMenu";

        /// <summary>
        /// "MainMenu" is the menu scene; any other name is a game scene. The roots are built
        /// inactive and woken in order once every field is set, so AppRoot wakes first and the
        /// binder last.
        /// </summary>
        public static void Build(string sceneName)
        {
            // Any other name gets the in-game layout: no AppRoot, no main menu and no friends
            // popup. friendsPopup stays null and reaches the binder as null.
            bool mainMenu = sceneName == MainMenu;
            var roots = new List<GameObject>();
            // Every top-level object is made inactive before any component is added. AddComponent
            // only runs Awake and OnEnable on objects active in the hierarchy, so none of the
            // scripts wake while their fields are still unset.
            GameObject Root(string name)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                roots.Add(go);
                return go;
            }

            if (mainMenu) Root("AppRoot").AddComponent<AppRoot>();
            Root("EventSystem").AddComponent<EventSystem>();

            // All UI hangs under the inactive Canvas, so every component added below waits for the
            // activation at the end of Build.
            var canvas = Root("Canvas").transform;
            FriendsPopupController friendsPopup = null;
            if (mainMenu)
            {
                BuildMainMenu(canvas);
                friendsPopup = BuildFriendsPopup(canvas);
            }
            // The save/load panel is built inside Others but returned here, so that its
            // confirmation popup can be set once the popup exists.
            var others = BuildOthers(canvas, out var saveLoad);
            // Child order under Canvas is build order. That order decides Screen's printing order
            // and which object Find reaches first when names repeat.
            var popup = BuildConfirmationPopup(canvas);
            var toast = Add<ToastView>("Toast", canvas);
            var toastMessage = Add<TMP_Text>("ToastMessage", toast.transform);
            // The toast's root is the message child, not the Toast object. Hiding the toast
            // deactivates only the text, and the ToastView object stays active, so its Update
            // keeps running.
            toast.Set("root", toastMessage.gameObject).Set("messageText", toastMessage);

            saveLoad.Set("confirmationPopup", popup);
            // In-game scenes have no friends popup, so nothing is wired there.
            if (friendsPopup != null) friendsPopup.Set("confirmationPopup", popup);

            // The binder is the last root, so it wakes after every component it points to has had
            // its own fields set.
            Root("SceneBinder").AddComponent<MenuSceneBinder>()
                .Set("context", mainMenu ? MenuContext.MainMenu : MenuContext.InGame)
                .Set("othersPanel", others)
                .Set("confirmationPopup", popup)
                .Set("friendsPopup", friendsPopup)
                .Set("toast", toast);

            // Roots wake in list order: AppRoot (menu only), EventSystem, Canvas with all UI, then
            // SceneBinder. Each SetActive runs Awake and OnEnable down that root's subtree.
            foreach (var root in roots) root.SetActive(true);
        }

        static void BuildMainMenu(Transform canvas)
        {
            var menu = Add<MainMenuController>("MainMenu", canvas);
            // These object names are what "click" commands use. Each label is the TMP_Text that
            // Button puts on the same object.
            var start = Button("Iniciar", menu.transform);
            var friends = Button("Amigos", menu.transform);
            var others = Button("Otros", menu.transform);
            var exit = Button("Salir", menu.transform);
            menu.Set("buttonIniciar", start).Set("buttonIniciarLabel", Label(start))
                .Set("buttonAmigos", friends).Set("buttonAmigosLabel", Label(friends))
                .Set("buttonOtros", others).Set("buttonOtrosLabel", Label(others))
                .Set("buttonExit", exit).Set("buttonExitLabel", Label(exit))
                .Set("friendsStatusMessage", Add<TMP_Text>("FriendsStatus", menu.transform));
        }

        static FriendsPopupController BuildFriendsPopup(Transform canvas)
        {
            var popup = Add<FriendsPopupController>("FriendsPopup", canvas);
            // The panel is a plain child, so Show and Hide toggle it while the FriendsPopup
            // object, and its controller, stay active.
            var panel = Node("FriendsPanel", popup.transform).transform;
            popup.Set("panelRoot", panel.gameObject).Set("titleText", Add<TMP_Text>("FriendsTitle", panel));

            // This array replaces the field's default, and its length decides how many columns
            // Refresh fills.
            var columns = new FriendColumnController[4];
            for (int i = 0; i < columns.Length; i++)
            {
                // Numbering starts at 1, so the objects are Column1 to Column4, NameInput1,
                // Friend1 and so on. Commands target them by these names.
                string n = (i + 1).ToString();
                var column = columns[i] = Add<FriendColumnController>("Column" + n, panel);
                // The three state nodes are siblings under the column, each holding the controls
                // for one state.
                var empty = Node("Empty" + n, column.transform).transform;
                var view = Node("View" + n, column.transform).transform;
                var edit = Node("Editing" + n, column.transform).transform;
                var friendButton = Button("Friend" + n, view);
                column.Set("stateEmptyRoot", empty.gameObject)
                    .Set("stateViewRoot", view.gameObject)
                    .Set("stateEditRoot", edit.gameObject)
                    .Set("emptyInput", Add<TMP_InputField>("NameInput" + n, empty))
                    .Set("emptyThumbsUp", Add<Button>("ThumbsUp" + n, empty))
                    .Set("viewNameButton", friendButton)
                    .Set("viewNameText", Label(friendButton))
                    .Set("viewEditButton", Add<Button>("Edit" + n, view))
                    .Set("editInput", Add<TMP_InputField>("EditInput" + n, edit))
                    .Set("editThumbsUp", Add<Button>("EditThumbsUp" + n, edit))
                    .Set("editBrokenHeart", Add<Button>("BrokenHeart" + n, edit));
            }

            var feedback = Add<TMP_Text>("FriendsFeedback", panel);
            var apply = Button("Aplicar", panel);
            popup.Set("columns", columns)
                .Set("feedbackText", feedback)
                .Set("buttonApply", apply)
                .Set("applyLabel", Label(apply));
            return popup;
        }

        static OthersPanelController BuildOthers(Transform canvas, out SaveLoadPanelController saveLoad)
        {
            var others = Add<OthersPanelController>("Others", canvas);
            var panel = Node("OthersPanel", others.transform).transform;
            others.Set("panelRoot", panel.gameObject)
                .Set("titleText", Add<TMP_Text>("OthersTitle", panel))
                .Set("activeFriendText", Add<TMP_Text>("ActiveFriend", panel));

            // Field names are joined from the tab name, for example "tabOptions" and
            // "tabOptionsLabel". They must match the controller's fields, because Set finds fields
            // by name.
            foreach (var tab in new[] { "Options", "SaveLoad", "Achievements", "Credits" })
            {
                var button = Button("Tab" + tab, panel);
                others.Set("tab" + tab, button).Set("tab" + tab + "Label", Label(button));
            }

            // Each tab's content is a panel with a blank background.
            var options = Add<Image>("ContentOptions", panel);
            // The save/load controller sits on the content object itself. An Image is added so
            // that it has a blank background like the other three contents.
            saveLoad = Add<SaveLoadPanelController>("ContentSaveLoad", panel);
            saveLoad.gameObject.AddComponent<Image>();
            var achievements = Add<Image>("ContentAchievements", panel);
            var credits = Add<Image>("ContentCredits", panel);
            BuildSaveLoad(saveLoad);

            var menuStart = Button("MenuStart", panel);
            var back = Button("Volver", panel);
            others.Set("contentOptions", options.gameObject)
                .Set("contentSaveLoad", saveLoad.gameObject)
                .Set("contentAchievements", achievements.gameObject)
                .Set("contentCredits", credits.gameObject)
                .Set("buttonMenuStart", menuStart).Set("menuStartLabel", Label(menuStart))
                .Set("buttonVolver", back).Set("volverLabel", Label(back))
                .Set("saveLoadPanel", saveLoad);
            return others;
        }

        static void BuildSaveLoad(SaveLoadPanelController saveLoad)
        {
            var content = saveLoad.transform;
            saveLoad.Set("titleText", Add<TMP_Text>("SaveLoadTitle", content));

            // Three cassette cards are built, numbered 1 to 3 in their object names.
            var cards = new CassetteCard[3];
            for (int i = 0; i < cards.Length; i++)
            {
                string n = (i + 1).ToString();
                var card = cards[i] = Add<CassetteCard>("Cassette" + n, content);
                var cardObject = card.gameObject;
                // Button, background Image and Outline share the card's object, so Screen prints
                // them on the card's single line.
                var cardButton = cardObject.AddComponent<Button>();
                var background = cardObject.AddComponent<Image>();
                var outline = cardObject.AddComponent<Outline>();

                var thumbnail = Add<Image>("Thumbnail" + n, card.transform);
                var name = Add<TMP_Text>("Cassette" + n + "Name", card.transform);
                var state = Add<TMP_Text>("Cassette" + n + "State", card.transform);
                var date = Add<TMP_Text>("Cassette" + n + "Date", card.transform);
                var scene = Add<TMP_Text>("Cassette" + n + "Scene", card.transform);

                var rec = Button("Rec" + n, card.transform);
                // This is the only label the builder fills. The other labels start empty.
                Label(rec).text = "REC";
                var recImage = rec.gameObject.AddComponent<Image>();
                var recOutline = rec.gameObject.AddComponent<Outline>();
                var recView = rec.gameObject.AddComponent<RecButtonView>();
                // The LED is a child Image of the REC button, with its own Outline set below.
                var led = Add<Image>("Led" + n, rec.transform);
                recView.Set("buttonImage", recImage)
                    .Set("buttonOutline", recOutline)
                    .Set("ledImage", led)
                    .Set("ledOutline", led.gameObject.AddComponent<Outline>())
                    .Set("ledActiveSprite", new Sprite { name = "led-on" })
                    .Set("ledInactiveSprite", new Sprite { name = "led-off" })
                    .Set("label", Label(rec));

                card.Set("button", cardButton)
                    .Set("background", background)
                    .Set("thumbnail", thumbnail)
                    .Set("cassetteName", name)
                    .Set("stateLabel", state)
                    .Set("dateText", date)
                    .Set("sceneText", scene)
                    .Set("outline", outline)
                    .Set("recButton", rec)
                    .Set("recView", recView);
            }

            // The Guardar, Cargar and Borrar buttons get labels from Button, but their labels are
            // not passed to any field.
            saveLoad.Set("cards", cards)
                .Set("buttonSave", Button("Guardar", content))
                .Set("buttonLoad", Button("Cargar", content))
                .Set("buttonDelete", Button("Borrar", content));
        }

        static ConfirmationPopupController BuildConfirmationPopup(Transform canvas)
        {
            var popup = Add<ConfirmationPopupController>("ConfirmPopup", canvas);
            var panel = Node("ConfirmPanel", popup.transform).transform;
            var title = Add<TMP_Text>("ConfirmTitle", panel);
            var message = Add<TMP_Text>("ConfirmMessage", panel);
            var yes = Button("Yes", panel);
            var no = Button("No", panel);
            // The toggle sits under its own row, so the controller can hide the whole row through
            // toggleRoot.
            var toggleRoot = Node("ToggleRow", panel);
            var toggle = Add<Toggle>("SaveToggle", toggleRoot.transform);
            return popup.Set("panelRoot", panel.gameObject)
                .Set("titleText", title)
                .Set("messageText", message)
                .Set("yesLabel", Label(yes))
                .Set("noLabel", Label(no))
                .Set("buttonYes", yes)
                .Set("buttonNo", no)
                .Set("toggleRoot", toggleRoot)
                .Set("toggle", toggle)
                .Set("toggleLabel", toggle.gameObject.AddComponent<TMP_Text>());
        }

        // ─── Helpers ───

        static GameObject Node(string name, Transform parent)
        {
            // The new object first registers itself as a root. SetParent then moves it from the
            // roots list into the parent's children.
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }

        /// <summary>
        /// The component is added after parenting, so under an inactive root it waits to wake.
        /// </summary>
        static T Add<T>(string name, Transform parent) where T : Component => Node(name, parent).AddComponent<T>();

        /// <summary>A button whose label sits on the same object.</summary>
        static Button Button(string name, Transform parent)
        {
            // Label later reads this TMP_Text back with GetComponent on the button.
            var button = Add<Button>(name, parent);
            button.gameObject.AddComponent<TMP_Text>();
            return button;
        }

        static TMP_Text Label(Button button) => button.GetComponent<TMP_Text>();

        /// <summary>Sets a [SerializeField] field, as a scene load does.</summary>
        static T Set<T>(this T component, string field, object value) where T : Component
        {
            // The field is looked up on T, the type known at the call. A name with no such field
            // makes GetField return null, and SetValue then throws a NullReferenceException. A
            // value of the wrong type makes SetValue throw an ArgumentException. The component is
            // returned so that calls can chain.
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(component, value);
            return component;
        }
    }
}
