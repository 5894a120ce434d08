/*
 * Runs menu navigation as a small state machine: None, MainMenuIdle, OthersOpen and PopupOpen.
 * Each menu scene's MenuSceneBinder calls RegisterScene with that scene's panels and popups, and
 * UnregisterScene when it is destroyed. The Esc key is polled in Update and routed by
 * OnEscapePressed to the friends popup, the others panel or the current state. The confirmation
 * popup receives callbacks from here, and its "No" path without a handler calls CancelPopup.
 * StartGame and ConfirmReturnToMainMenu leave the menus by loading a scene in Single mode,
 * optionally creating or autosaving a slot first.
 */
#nullable enable

using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using NORDERIA.Bootstrap;
using NORDERIA.Save;
using NORDERIA.Config;

namespace NORDERIA.Menu
{
    /// <summary>
    /// Hub de navegación de menús. Vive en AppRoot y orquesta qué panel
    /// está activo, gestiona el Esc y los popups.
    /// No depende de ninguna escena concreta.
    /// </summary>
    public sealed class MenuFlowController : MonoBehaviour
    {
        // ------------------------------------------------------------------ //
        //  Estado
        // ------------------------------------------------------------------ //

        enum State { None, MainMenuIdle, OthersOpen, PopupOpen }

        /// <summary>
        /// Stays None until a scene registers. The Esc switch has no case for None, so Esc does
        /// nothing before that.
        /// </summary>
        State _state = State.None;
        MenuContext _context;
        MenuSceneBinder? _binder;
        OthersPanelController? _othersPanel;
        ConfirmationPopupController? _activePopup;
        NORDERIA.Friends.UI.FriendsPopupController? _friendsPopup;
        NORDERIA.UI.ToastView? _toast;

        // Acción que se ejecutará al confirmar el popup activo.
        Action? _onPopupYes;

        // ------------------------------------------------------------------ //
        //  Propiedades públicas (usadas por otros componentes)
        // ------------------------------------------------------------------ //

        public bool IsOthersOpen => _state == State.OthersOpen;
        public NORDERIA.UI.ToastView? Toast => _toast;
        public MenuContext CurrentContext => _context;

        // ------------------------------------------------------------------ //
        //  Input global (Esc)
        // ------------------------------------------------------------------ //

        void Update()
        {
            // Keyboard.current puede ser null (sin teclado conectado)
            if (Keyboard.current == null) return;

            // Esc is polled every frame, whatever the state, so Esc handling does not depend on
            // any panel having focus.
            if (Keyboard.current.escapeKey.wasPressedThisFrame)
                OnEscapePressed();
        }

        // ------------------------------------------------------------------ //
        //  Registro de escena
        // ------------------------------------------------------------------ //

        /// <summary>API pública para que MenuSceneBinder registre la escena.</summary>
        public void RegisterScene(
            MenuSceneBinder binder,
            MenuContext context,
            OthersPanelController? othersPanel,
            ConfirmationPopupController? popup,
            NORDERIA.Friends.UI.FriendsPopupController? friendsPopup,
            NORDERIA.UI.ToastView? toast)
        {
            _binder = binder;
            _context = context;
            _othersPanel = othersPanel;
            _activePopup = popup;
            _friendsPopup = friendsPopup;
            _toast = toast;
            // Registering resets the state to MainMenuIdle and replaces every reference, so only
            // the most recently registered scene is driven.
            _state = State.MainMenuIdle;

            // Garantizar que la escena empieza limpia
            if (_othersPanel != null) _othersPanel.Hide();
            // All panels are hidden first, so whatever state the serialized scene was saved in, it
            // starts with nothing open.
            if (_activePopup != null) _activePopup.Hide();
            if (_friendsPopup != null) _friendsPopup.Hide();
            if (_toast != null) _toast.HideImmediate();

            // En MainMenu sin amigos: abrir FriendsPopup
            if (context == MenuContext.MainMenu && AppRoot.Exists
                && AppRoot.Instance.Friends != null
                && AppRoot.Instance.Friends.Friends.Count == 0
                && _friendsPopup != null)
            {
                _friendsPopup.Show();
                // With zero friends in the main menu, the friends popup is forced open and counts
                // as a popup. Esc then closes the popup instead of asking to exit.
                _state = State.PopupOpen;   // Evita que Esc abra otros paneles
            }
        }

        public void UnregisterScene(MenuSceneBinder binder)
        {
            // Calls from any binder other than the registered one are ignored. Destroying an old
            // scene's binder therefore cannot clear a newer scene's registration. _context is left
            // as it was.
            if (this._binder != binder) return;
            _binder = null;
            _othersPanel = null;
            _activePopup = null;
            _friendsPopup = null;
            _toast = null;
            _state = State.None;
        }

        // ------------------------------------------------------------------ //
        //  Gestión de Esc
        // ------------------------------------------------------------------ //

        public void OnEscapePressed()
        {
            // 0) FriendsPopupController — cerrar normalmente
            if (_friendsPopup != null && _friendsPopup.IsOpen)
            {
                // An open friends popup takes priority over every state, because it can be open
                // while _state says something else.
                CloseFriendsPopup();
                return;
            }

            // 1) OthersPanel tiene su propia lógica de navegación interna
            if (_state == State.OthersOpen && _othersPanel != null)
            {
                // The others panel gets the first chance to consume Esc, for example to go back
                // inside its own navigation. Only when it returns false does the panel close.
                if (_othersPanel.TryHandleEscape()) return;
            }

            switch (_state)
            {
                case State.PopupOpen:
                    CancelPopup();
                    break;

                case State.OthersOpen:
                    CloseOthers();
                    break;

                // An idle Esc asks for exit confirmation in the main menu context. In any other
                // context it opens the others panel.
                case State.MainMenuIdle:
                    if (_context == MenuContext.MainMenu)
                        RequestExit();
                    else
                        OpenOthers();
                    break;
            }
        }

        // ------------------------------------------------------------------ //
        //  Navegación interna
        // ------------------------------------------------------------------ //

        public void OpenOthers()
        {
            // When the panel is missing, the method returns before changing _state, so the state
            // never claims a panel that does not exist.
            if (_othersPanel == null) return;
            _othersPanel.Show(_context);
            _state = State.OthersOpen;
        }

        public void CloseOthers()
        {
            if (_othersPanel == null) return;
            _othersPanel.Hide();
            _state = State.MainMenuIdle;
        }

        public void OpenFriendsPopup()
        {
            if (_friendsPopup == null) return;
            _friendsPopup.Show();
            _state = State.PopupOpen;
        }

        public void CloseFriendsPopup()
        {
            if (_friendsPopup == null) return;
            _friendsPopup.Hide();
            _state = State.MainMenuIdle;
        }

        /// <summary>
        /// Si el amigo tiene slot guardado, carga la escena donde terminó la última sesión.
        /// Si no hay slot o no hay currentScene, va a firstPlayableScene.
        /// </summary>
        public void StartGame()
        {
            AppRoot? app = AppRoot.Instance;
            // Each required service is checked, because starting needs both the friend list and
            // save access.
            if (app == null || app.Friends == null || app.Save == null)
            {
                Debug.LogError("[MenuFlow] StartGame: AppRoot o servicios no disponibles.");
                return;
            }

            NORDERIA.Friends.FriendsService friends = app.Friends;
            SaveService save = app.Save;

            NORDERIA.Save.FriendProfileData? activeFriend = null;
            // This is a linear search for the friend whose id equals ActiveFriendId. If no entry
            // matches, activeFriend stays null and the start is aborted.
            for (int i = 0; i < friends.Friends.Count; i++)
            {
                if (friends.Friends[i].friendId == friends.ActiveFriendId)
                { activeFriend = friends.Friends[i]; break; }
            }

            if (activeFriend == null)
            {
                Debug.LogWarning("[MenuFlow] StartGame: no hay amigo activo.");
                return;
            }

            // Comprobar si el amigo ya tiene progreso guardado en su slot activo
            int slot = activeFriend.activeSaveSlot;
            // If slot data exists but cannot be loaded, the start is aborted instead of
            // overwriting it with a fresh slot.
            if (friends.HasSlotData(slot))
            {
                if (save.TryLoadSlot(activeFriend.friendId, slot, out NORDERIA.Save.SaveSlotData? slotData)
                    && slotData != null)
                {
                    // A loaded slot with no currentScene falls back to the first playable scene.
                    string scene = string.IsNullOrEmpty(slotData.currentScene)
                        ? GetFirstPlayableScene()
                        : slotData.currentScene;
                    SceneManager.LoadScene(scene, LoadSceneMode.Single);
                    return;
                }
                else
                {
                    Debug.LogError($"[MenuFlow] StartGame: slot {slot} existe pero no se pudo cargar. Abortando inicio.");
                    return;
                }
            }

            // Amigo nuevo: crear slot vacío y empezar desde el punto inicial.
            string firstScene = GetFirstPlayableScene();
            // The new slot is saved with the first scene already recorded, so a later start finds
            // data and resumes there.
            var newSlot = new NORDERIA.Save.SaveSlotData
            {
                saveId = NORDERIA.Save.SavePaths.FriendSlotFileName(slot),
                friendId = activeFriend.friendId,
                slotNumber = slot,
                currentScene = firstScene,
                gameState = new NORDERIA.Save.GameStateData()
            };
            // The scene loads only after the save succeeds; if the save fails, nothing loads.
            if (!save.TrySaveSlot(newSlot))
            {
                Debug.LogError("[MenuFlow] StartGame: no se pudo crear el slot inicial. Abortando.");
                return;
            }

            SceneManager.LoadScene(firstScene, LoadSceneMode.Single);
        }

        string GetFirstPlayableScene()
        {
            GameConfig? cfg = AppRoot.Exists ? AppRoot.Instance.Config : null;
            // A null, empty or whitespace-only config value falls back to "Game_Empty" and logs a
            // warning.
            if (cfg != null && !string.IsNullOrWhiteSpace(cfg.firstPlayableScene))
                return cfg.firstPlayableScene;

            Debug.LogWarning("[MenuFlow] GameConfig.firstPlayableScene vacío. Fallback 'Game_Empty'.");
            return "Game_Empty";
        }

        // ------------------------------------------------------------------ //
        //  Popups
        // ------------------------------------------------------------------ //

        /// <summary>Lanza el popup de confirmación para salida del juego.</summary>
        public void RequestExit()
        {
            if (_activePopup == null) return;
            // The confirm action is kept in _onPopupYes and passed to the popup. The popup's "No"
            // path, having no handler, ends in CancelPopup.
            _onPopupYes = ConfirmExit;
            _activePopup.Show(_onPopupYes);
            _state = State.PopupOpen;
        }

        /// <summary>Se ejecuta si el jugador confirma la salida.</summary>
        public void ConfirmExit()
        {
            Application.Quit();
        }

        // ------- Volver al menú principal -------

        public void RequestReturnToMainMenu()
        {
            if (_activePopup == null) return;
            // Only the InGame context offers returning to the main menu; in other contexts the
            // request is ignored.
            if (_context != MenuContext.InGame) return;

            NORDERIA.Messages.MessagesData? msgs = AppRoot.Exists ? AppRoot.Instance.Messages : null;
            string toggleLabel = msgs != null
                ? msgs.returnToMainMenuSaveToggleLabel
                : "Guardar progreso al volver al Menú Start";

            // The toggle starts checked, so saving is the default. Passing onNo as null makes "No"
            // call CancelPopup.
            _activePopup.ShowWithToggle(
                msgs != null ? msgs.returnToMainMenuTitle : "Volver al Menú Start",
                msgs != null ? msgs.returnToMainMenuMessage : "¿Continuar?",
                toggleLabel,
                toggleDefaultValue: true,
                onYes: ConfirmReturnToMainMenu,
                onNo: null);

            _state = State.PopupOpen;
        }

        public void ConfirmReturnToMainMenu()
        {
            // The popup has already been hidden when this runs, but Hide only deactivates objects,
            // so the toggle's isOn value can still be read.
            if (_activePopup != null && _activePopup.ToggleValue)
                RequestSaveBeforeMainMenu();

            // The save runs before the scene load, so RequestSaveBeforeMainMenu records the
            // in-game scene instead of the menu.
            SceneManager.LoadScene(mainMenuSceneName, LoadSceneMode.Single);
        }

        void RequestSaveBeforeMainMenu()
        {
            AppRoot? app = AppRoot.Instance;
            if (app == null || app.Save == null || app.Friends == null) return;

            string friendId = app.Friends.ActiveFriendId;
            int slot = app.Friends.ActiveSaveSlot;
            // The currently active scene is saved as the resume point of the active friend's slot.
            string scene = SceneManager.GetActiveScene().name;

            SaveResult result = app.Save.RequestAutoSave(friendId, slot, scene);
            SaveHotkeysHandler.ShowToast(app, result);
        }

        // ------------------------------------------------------------------ //
        //  Popup genérico
        // ------------------------------------------------------------------ //

        /// <summary>Cierra el popup activo y vuelve al estado anterior.</summary>
        public void CancelPopup()
        {
            if (_activePopup == null) return;
            _activePopup.Hide();
            // The state after cancelling depends only on the context: MainMenuIdle in the main
            // menu, OthersOpen anywhere else.
            _state = _context == MenuContext.MainMenu ? State.MainMenuIdle : State.OthersOpen;
        }

        // ------------------------------------------------------------------ //
        //  Constantes
        // ------------------------------------------------------------------ //

        [SerializeField] string mainMenuSceneName = "MainMenu";
    }
}
