/*
 * Runs the Save/Load panel. It shows one CassetteCard per slot for the active friend and keeps a
 * selected slot separate from the friend's recording slot. Card and button clicks become
 * confirmation popups that save, load, delete or switch the recording slot through AppRoot's
 * Friends and Save services. Each state change ends in Refresh, which rebuilds every card from
 * those services plus two local slot numbers, where 0 means none. Save and Delete work only in the
 * in-game context, and a successful load replaces the current scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using NORDERIA.Bootstrap;
using NORDERIA.Friends;
using NORDERIA.Menu;
using NORDERIA.Messages;
using NORDERIA.UI;

namespace NORDERIA.Save.UI
{
    /// <summary>
    /// Controlador del panel Guardar/Cargar.
    ///
    /// Dos modos según contexto:
    ///
    /// MainMenu: botones REC y CARGAR.
    ///
    /// InGame: además, botones GUARDAR y BORRAR.
    ///
    /// ─── Semántica: ActiveSaveSlot = "cassette de grabado activo" ───
    ///
    /// ActiveSaveSlot marca qué cassette recibe las grabaciones
    /// (REC en panel, autoguardados).
    /// GUARDAR graba en cualquier slot seleccionado sin cambiar el activo.
    /// </summary>
    public sealed class SaveLoadPanelController : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private TMP_Text titleText;

        /// <summary>
        /// Element i shows slot i + 1; slots are 1-based because 0 stands for "none", and null
        /// entries are skipped everywhere.
        /// </summary>
        [SerializeField] private CassetteCard[] cards = new CassetteCard[SavePaths.MaxSaveSlots];

        [Header("Botones de acción")]
        [SerializeField] private Button buttonSave;
        [SerializeField] private Button buttonLoad;
        [SerializeField] private Button buttonDelete;

        [Header("Outline")]
        [SerializeField] private bool outlineOnActiveIfNotSelected = true;
        [SerializeField] private bool redOutlineOnActiveIfSelected = true;

        [Header("Popup de confirmación")]
        [SerializeField] private ConfirmationPopupController confirmationPopup;

        /// <summary>
        /// The slot that Save, Load and Delete act on. It is reset to the recording slot on enable
        /// and changed by card clicks; a value of 0 makes those buttons show the no-selection
        /// toast.
        /// </summary>
        private int _selectedSlotNumber;
        /// <summary>
        /// The slot a REC press wants to switch to while its popup is open. The card is drawn as
        /// active until a confirm or cancel resets this to 0.
        /// </summary>
        private int _pendingRecSlotNumber;

        // ─── Lifecycle ───

        private void Awake()
        {
            // Listeners are attached once per component lifetime, not per enable, and OnDestroy
            // removes the same delegates.
            if (buttonSave != null)   buttonSave.onClick.AddListener(OnClickSave);
            if (buttonLoad != null)   buttonLoad.onClick.AddListener(OnClickLoad);
            if (buttonDelete != null) buttonDelete.onClick.AddListener(OnClickDelete);

            foreach (var card in cards)
            {
                if (card == null) continue;
                // Cards pass themselves to these events, and the handlers read card.SlotNumber
                // rather than relying on the array index.
                card.OnSelected += OnCardSelected;
                card.OnRecPressed += OnRecPressed;
            }
        }

        private void OnDestroy()
        {
            if (buttonSave != null)   buttonSave.onClick.RemoveListener(OnClickSave);
            if (buttonLoad != null)   buttonLoad.onClick.RemoveListener(OnClickLoad);
            if (buttonDelete != null) buttonDelete.onClick.RemoveListener(OnClickDelete);

            foreach (var card in cards)
            {
                if (card == null) continue;
                card.OnSelected -= OnCardSelected;
                card.OnRecPressed -= OnRecPressed;
            }
        }

        private void OnEnable()
        {
            var app = AppRoot.Instance;
            // Each time the panel opens, the selection goes back to the recording slot (or to 0
            // without Friends), and any pending REC is dropped.
            _selectedSlotNumber = (app != null && app.Friends != null) ? app.Friends.ActiveSaveSlot : 0;
            _pendingRecSlotNumber = 0;

            // The context is read only here, so if the context changes while the panel stays
            // enabled, button visibility does not follow.
            ApplyContextUI();
            Refresh();
        }

        /// <summary>
        /// ESC: cierra el popup de confirmación si está abierto.
        /// Devuelve true si manejó el evento.
        /// </summary>
        public bool TryHandleEscape()
        {
            // Escape also runs the REC cancel path after hiding any open popup, including save,
            // load or delete confirmations; in those cases the pending slot is already 0, so only
            // a Refresh results.
            if (confirmationPopup != null && confirmationPopup.IsOpen)
            {
                confirmationPopup.Hide();
                OnRecCancelled();
                return true;
            }

            return false;
        }

        private bool IsInGame()
        {
            // Anything other than an existing AppRoot whose MenuFlow reports InGame counts as the
            // main menu.
            var menu = AppRoot.Exists ? AppRoot.Instance.MenuFlow : null;
            return menu != null && menu.CurrentContext == MenuContext.InGame;
        }

        // ─── Adaptar visibilidad de botones según contexto ───

        private void ApplyContextUI()
        {
            bool inGame = IsInGame();

            // The Load button is not touched here, so it stays visible in both contexts.
            if (buttonSave != null)   buttonSave.gameObject.SetActive(inGame);
            if (buttonDelete != null)   buttonDelete.gameObject.SetActive(inGame);
        }

        // ─── Refresh ───

        public void Refresh()
        {
            var app = AppRoot.Instance;
            // Without the Friends or Save service the method returns early, and the cards keep
            // whatever they last showed.
            if (app == null || app.Friends == null || app.Save == null) return;

            var friends = app.Friends;
            var save    = app.Save;
            var messages = app.Messages;
            string friendId = friends.ActiveFriendId;

            if (titleText != null && messages != null)
                titleText.text = messages.saveLoadTitle;

            int activeCassette = friends.ActiveSaveSlot;

            for (int i = 0; i < cards.Length; i++)
            {
                var card = cards[i];
                if (card == null) continue;

                int cassette = i + 1;

                // ─ Metadata ─
                SaveSlotMetadata meta = string.IsNullOrEmpty(friendId)
                    ? new SaveSlotMetadata()
                    : save.GetMetadata(friendId, cassette);

                // With no active friend id, each card gets a fresh SaveSlotMetadata instead of a
                // query to Save.
                bool hasData = meta.hasData;
                bool isActive = cassette == activeCassette;

                // Pending: el cassette al que se quiere cambiar, mientras el popup está abierto
                bool isPending = cassette == _pendingRecSlotNumber;

                // Activo = actual O pendiente (ya lo muestra como activo en la UI)
                bool showAsActive = isActive || isPending;

                bool isSelected = cassette == _selectedSlotNumber;

                // With both inspector flags true: active and selected gives a red outline on
                // active; active only gives red on active; selected only gives red on selected;
                // neither gives no outline. If redOutlineOnActiveIfSelected is false, an active
                // and selected card uses the selected outline instead. If
                // outlineOnActiveIfNotSelected is false, an active card that is not selected gets
                // no outline.
                bool outlineRedOnActive = false;
                bool outlineRedOnSelected = false;

                if (isActive)
                {
                    if (isSelected)
                    {
                        if (redOutlineOnActiveIfSelected) outlineRedOnActive = true;
                        else outlineRedOnSelected = true;
                    }
                    else
                    {
                        if (outlineOnActiveIfNotSelected) outlineRedOnActive = true;
                    }
                }
                else if (isSelected)
                {
                    outlineRedOnSelected = true;
                }

                string cassetteName = GetCassetteName(cassette);

                // ─ Texto y color de estado (desde MessagesData) ─
                string stateText;
                CassetteCard.StateKind stateKind;

                // The state label follows the committed recording slot, not the pending one, so
                // during a REC popup the target card is drawn as active but still labelled Used or
                // Empty.
                if (isActive)
                {
                    // These literals are used only when no MessagesData is available.
                    stateText = messages != null ? messages.cassetteStateActive : "Grabando";
                    stateKind = CassetteCard.StateKind.Active;
                }
                else if (hasData)
                {
                    stateText = messages != null ? messages.cassetteStateRecorded : "Usado";
                    stateKind = CassetteCard.StateKind.Used;
                }
                else
                {
                    stateText = messages != null ? messages.cassetteStateEmpty : "Virgen";
                    stateKind = CassetteCard.StateKind.Empty;
                }

                // Timestamp and scene are blanked for slots without data, so metadata fields are
                // never shown for an empty slot.
                string timestampText = hasData ? FormatTimestamp(meta.timestamp) : "";
                string sceneText = hasData ? meta.currentScene : "";

                card.SetData(
                    cassette,
                    cassetteName,
                    hasData,
                    timestampText,
                    sceneText,
                    showAsActive,
                    isActive,
                    outlineRedOnActive,
                    outlineRedOnSelected,
                    stateText,
                    stateKind);
            }
        }

        // ─── Click en card: selecciona sin cambiar activo ───

        private void OnCardSelected(CassetteCard card)
        {
            // Selecting a card never changes the recording slot.
            _selectedSlotNumber = card.SlotNumber;
            Refresh();
        }

        // ─── Click en REC: pide confirmar cambio de cassette activo ───

        private void OnRecPressed(CassetteCard card)
        {
            var app = AppRoot.Instance;
            if (app == null || app.Friends == null || app.Messages == null)
                return;

            int newSlot = card.SlotNumber;
            int oldSlot = app.Friends.ActiveSaveSlot;

            // Pressing REC on the slot that is already recording does nothing; it does not even
            // select that slot.
            if (newSlot == oldSlot)
                return;

            // Seleccionar este cassette (solo selección, sin cambio activo)
            _selectedSlotNumber = newSlot;
            // Both fields are set and Refresh runs before the popup opens, so the target card
            // already looks active behind the popup.
            _pendingRecSlotNumber = newSlot;
            Refresh();

            var messages = app.Messages;

            if (confirmationPopup == null)
                return;

            // MainMenu: popup sin checkbox
            if (!IsInGame())
            {
                confirmationPopup.Show(
                    messages.confirmChangeRecordingTitle,
                    messages.confirmChangeRecordingMessage,
                    () => { OnRecConfirmed(newSlot, oldSlot); },
                    () => { OnRecCancelled(); }
                );
                return;
            }

            // InGame: popup con checkbox de guardar (desactivado por defecto)
            string toggleLabel = string.Format(
                messages.confirmChangeRecordingSaveToggleLabel, oldSlot);

            // The toggle starts off. Its value is not passed to the callback; OnRecConfirmed reads
            // it back from the popup.
            confirmationPopup.ShowWithToggle(
                messages.confirmChangeRecordingTitle,
                messages.confirmChangeRecordingMessage,
                toggleLabel,
                false, // Por defecto NO guardar
                () => { OnRecConfirmed(newSlot, oldSlot); },
                () => { OnRecCancelled(); }
            );
        }

        private void OnRecConfirmed(int newSlot, int oldSlot)
        {
            // Pending is cleared first, so the success and failure refreshes both show only the
            // committed state.
            _pendingRecSlotNumber = 0;

            var app = AppRoot.Instance;
            if (app == null || app.Friends == null) return;

            // Si el toggle está ON, guardar en el cassette antiguo (el que se está cambiando)
            if (IsInGame() && confirmationPopup != null && confirmationPopup.ToggleValue)
                SaveToSlot(oldSlot);

            // This runs after the optional save above, so the progress lands on the cassette being
            // left; the result toast for that save comes from SaveHotkeysHandler.
            if (app.Friends.TrySetActiveSaveSlot(newSlot, out string error))
            {
                // On success the selection follows the new recording slot. On failure the
                // selection stays on the attempted slot, while the active look returns to the old
                // one.
                _selectedSlotNumber = newSlot;
                Refresh();
                ShowRecordingToast(newSlot);
            }
            else
            {
                Refresh();
                ShowToast(error);
            }
        }

        private void OnRecCancelled()
        {
            _pendingRecSlotNumber = 0;
            Refresh();
        }

        private void ShowRecordingToast(int slotNumber)
        {
            var app = AppRoot.Instance;
            if (app == null || app.Messages == null) return;

            string cassetteName = GetCassetteName(slotNumber);
            string msg = string.Format(app.Messages.toastRecordingIn, cassetteName);
            // With default texts, slot 2 produces "Grabando en Cassette 2"; an empty template
            // produces no toast.
            if (!string.IsNullOrEmpty(msg))
                ShowToast(msg);
        }

        // ─── GUARDAR: graba progreso en la cinta seleccionada ───

        private void OnClickSave()
        {
            // The button is hidden outside the game, and the handler also refuses there.
            if (!IsInGame()) return;

            if (_selectedSlotNumber == 0)
            {
                ShowToast(GetNoSelectionMessage());
                return;
            }

            var app = AppRoot.Instance;
            if (app == null || app.Friends == null || app.Save == null || app.Messages == null)
                return;

            var messages = app.Messages;
            string friendId = app.Friends.ActiveFriendId;
            int activeCassette = app.Friends.ActiveSaveSlot;

            // For example, with slot 3 selected, slot 1 recording and slot 3 holding data, the
            // message is "¿Grabar en Cassette 3?" followed by the overwrite suffix on a new line.
            bool isActiveCassette = _selectedSlotNumber == activeCassette;
            bool hasData = app.Save.ExistsSlot(friendId, _selectedSlotNumber);
            string cassetteName = GetCassetteName(_selectedSlotNumber);

            // Mismo título para cualquier cassette
            string title = messages.confirmSaveToCassetteTitle;
            
            // Mensaje adaptado dependiendo de si es el activo o no
            string message = isActiveCassette 
                ? string.Format(messages.confirmSaveToActiveMessage, cassetteName)
                : string.Format(messages.confirmSaveToCassetteMessage, cassetteName);

            if (hasData)
                message += messages.confirmSaveOverwriteSuffix;

            if (confirmationPopup != null)
            {
                // This lambda reads _selectedSlotNumber when Yes is pressed, not when the popup
                // opens; the REC popup instead captures its slot numbers as locals.
                confirmationPopup.Show(
                    title,
                    message,
                    () => { OnSaveConfirmed(_selectedSlotNumber); },
                    null);
            }
        }

        private void OnSaveConfirmed(int slotNumber)
        {
            SaveToSlot(slotNumber);
            Refresh();
        }

        /// <summary>
        /// Saves to any slot number through RequestAutoSave, tagged with the active scene's name,
        /// and does not change the recording slot.
        /// </summary>
        private void SaveToSlot(int slotNumber)
        {
            var app = AppRoot.Instance;
            if (app == null || app.Save == null || app.Friends == null) return;

            string friendId = app.Friends.ActiveFriendId;
            string currentScene = SceneManager.GetActiveScene().name;

            var result = app.Save.RequestAutoSave(friendId, slotNumber, currentScene);
            SaveHotkeysHandler.ShowToast(app, result);
        }

        // ─── CARGAR: carga la cinta seleccionada ───

        private void OnClickLoad()
        {
            // Load has no context guard, so it works from both the main menu and in-game.
            if (_selectedSlotNumber == 0)
            {
                ShowToast(GetNoSelectionMessage());
                return;
            }

            var app = AppRoot.Instance;
            if (app == null || app.Friends == null || app.Save == null || app.Messages == null)
                return;

            var messages = app.Messages;
            string friendId = app.Friends.ActiveFriendId;

            bool hasData = app.Save.ExistsSlot(friendId, _selectedSlotNumber);

            if (!hasData)
            {
                ShowToast(messages.cassetteEmptyFeedback);
                return;
            }

            // Desde MainMenu: cargar directo sin confirmación
            if (!IsInGame())
            {
                LoadSlot(_selectedSlotNumber);
                return;
            }

            // Desde InGame: siempre popup de confirmación
            int activeCassette = app.Friends.ActiveSaveSlot;
            bool isActiveCassette = _selectedSlotNumber == activeCassette;
            string cassetteName = GetCassetteName(_selectedSlotNumber);

            string title, message;

            // Loading the recording slot uses the "load last progress" wording, without a cassette
            // name.
            if (isActiveCassette)
            {
                title = messages.confirmLoadLastTitle;
                message = messages.confirmLoadLastMessage;
            }
            else
            {
                title = messages.confirmLoadFromCassetteTitle;
                message = string.Format(messages.confirmLoadFromCassetteMessage, cassetteName);
            }

            // Añade advertencia de pérdida de progreso
            message += messages.confirmLoadWarning;

            if (confirmationPopup != null)
            {
                confirmationPopup.Show(
                    title,
                    message,
                    () => { OnLoadConfirmed(_selectedSlotNumber); },
                    null);
            }
        }

        private void OnLoadConfirmed(int targetSlot)
        {
            LoadSlot(targetSlot);
        }

        private void LoadSlot(int slotNumber)
        {
            var app = AppRoot.Instance;
            if (app == null || app.Friends == null || app.Save == null) return;

            string friendId = app.Friends.ActiveFriendId;

            // If the load fails or returns nothing, the active cassette stays, no scene change
            // happens and a toast says so.
            if (app.Save.TryLoadSlot(friendId, slotNumber, out var slotData) && slotData != null)
            {
                // Establecer la cinta como grabado activo (al cargar, toda cinta tiene datos)
                if (!app.Friends.TrySetActiveSaveSlot(slotNumber, out string error))
                {
                    // A failed switch of the recording slot stops before any scene change, and the
                    // Friends service's error text is shown instead.
                    ShowToast(error);
                    return;
                }

                // When the save stores no scene name, the configured first playable scene is used,
                // or "BedRoom" when no Config exists.
                string scene = !string.IsNullOrEmpty(slotData.currentScene)
                    ? slotData.currentScene
                    : (app.Config != null ? app.Config.firstPlayableScene : "BedRoom");

                // Single mode replaces every currently loaded scene with the saved one, including
                // the scene this panel belongs to.
                SceneManager.LoadScene(scene, LoadSceneMode.Single);
            }
            else
            {
                // Passing null here means that without MessagesData the failure shows no toast,
                // because ShowToast drops empty text.
                ShowToast(app.Messages != null ? app.Messages.loadFailMessage : null);
            }
        }

        // ─── BORRAR: borra la cinta seleccionada sin cambiar el grabado activo ───
        private void OnClickDelete()
        {
            if (!IsInGame()) return;

            if (_selectedSlotNumber == 0)
            {
                ShowToast(GetNoSelectionMessage());
                return;
            }

            var app = AppRoot.Instance;
            if (app == null || app.Friends == null || app.Save == null || app.Messages == null)
                return;

            var messages = app.Messages;
            string friendId = app.Friends.ActiveFriendId;
            bool hasData = app.Save.ExistsSlot(friendId, _selectedSlotNumber);

            if (!hasData)
            {
                ShowToast(messages.cassetteEmptyFeedback);
                return;
            }

            string cassetteName = GetCassetteName(_selectedSlotNumber);
            string message = string.Format(messages.confirmDeleteMessage, cassetteName);

            if (confirmationPopup != null)
            {
                confirmationPopup.Show(
                    messages.confirmDeleteTitle,
                    message,
                    () => { OnDeleteConfirmed(_selectedSlotNumber); },
                    null);
            }
        }

        /// <summary>
        /// Deletion goes through the Friends service, not Save; it leaves the selection and
        /// recording slot as they are, and success only refreshes, with no toast.
        /// </summary>
        private void OnDeleteConfirmed(int slotNumber)
        {
            var app = AppRoot.Instance;
            if (app == null || app.Friends == null) return;

            if (app.Friends.TryDeleteSlot(slotNumber, out string error))
            {
                Refresh();
            }
            else
            {
                ShowToast(error);
            }
        }

        // ─── Helpers ───

        private string GetCassetteName(int slotNumber)
        {
            // Slots 1 to 3 map to MessagesData fields; any other number, or a missing
            // MessagesData, yields a built name such as "Cassette 4".
            var messages = AppRoot.Exists ? AppRoot.Instance.Messages : null;
            if (messages == null) return $"Cassette {slotNumber}";

            switch (slotNumber)
            {
                case 1: return messages.cassetteName1;
                case 2: return messages.cassetteName2;
                case 3: return messages.cassetteName3;
                default: return $"Cassette {slotNumber}";
            }
        }

        private string GetNoSelectionMessage()
        {
            var messages = AppRoot.Exists ? AppRoot.Instance.Messages : null;
            return messages != null ? messages.saveLoadNoSelection : "Selecciona un cassette primero.";
        }

        private string FormatTimestamp(string iso)
        {
            if (string.IsNullOrEmpty(iso)) return "";

            // If the parsed value has an unspecified kind, ToLocalTime treats it as UTC. The
            // result is shown to the minute as yyyy-MM-dd HH:mm, and text that does not parse is
            // shown unchanged.
            if (DateTime.TryParse(iso, out var dt))
                return dt.ToLocalTime().ToString("yyyy-MM-dd HH:mm");

            return iso;
        }

        private void ShowToast(string text)
        {
            // Empty or null text is dropped, and so is any toast when MenuFlow or its Toast is
            // missing, so callers can pass messages that might be absent.
            if (string.IsNullOrEmpty(text)) return;

            var app = AppRoot.Instance;
            if (app == null || app.MenuFlow == null) return;

            var toast = app.MenuFlow.Toast;
            if (toast == null) return;

            toast.Show(text, -1f);
        }
    }
}
