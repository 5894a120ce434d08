#nullable enable

using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
using NORDERIA.Bootstrap;
using NORDERIA.Save;

namespace NORDERIA.Menu
{
    /// <summary>
    /// Popup de confirmación reutilizable para todo el proyecto.
    /// Muestra título, mensaje y dos botones (Sí / No) con textos localizados.
    /// Opcionalmente incluye un toggle (por ejemplo, "Guardar progreso").
    /// </summary>
    public sealed class ConfirmationPopupController : MonoBehaviour
    {
        [Header("Referencias UI")]
        [SerializeField] GameObject panelRoot = null!;
        [SerializeField] TMP_Text titleText = null!;
        [SerializeField] TMP_Text messageText = null!;
        [SerializeField] TMP_Text yesLabel = null!;
        [SerializeField] TMP_Text noLabel = null!;
        [SerializeField] Button buttonYes = null!;
        [SerializeField] Button buttonNo = null!;

        [Header("Toggle opcional")]
        [SerializeField] GameObject toggleRoot = null!;
        [SerializeField] Toggle toggle = null!;
        [SerializeField] TMP_Text toggleLabel = null!;

        [Header("Textos por defecto")]
        [SerializeField] string defaultTitle = "Confirmación";
        [SerializeField] string defaultMessage = "¿Estás seguro?";
        [SerializeField] string defaultYesLabel = "Sí";
        [SerializeField] string defaultNoLabel = "No";

        Action? _onYes;
        Action? _onNo;
        bool _showToggle;
        string _pendingToggleLabel = "";
        bool _pendingToggleDefault;
        bool _pendingTitle;

        // ------------------------------------------------------------------ //
        //  Propiedades públicas
        // ------------------------------------------------------------------ //

        public bool IsOpen => panelRoot != null && panelRoot.activeSelf;
        public bool ToggleValue => toggle != null && toggle.isOn;

        // ------------------------------------------------------------------ //
        //  Unity Lifecycle
        // ------------------------------------------------------------------ //

        void Awake()
        {
            // Listeners are added once here and removed in OnDestroy, so they stay bound while the
            // panel is hidden and shown again.
            if (buttonYes != null) buttonYes.onClick.AddListener(OnClickYes);
            if (buttonNo != null) buttonNo.onClick.AddListener(OnClickNo);
            // The toggle starts hidden; only ShowWithToggle turns it on.
            if (toggleRoot != null) toggleRoot.SetActive(false);
        }

        /// <summary>
        /// Reapplies the toggle visibility stored by the last Show call, so a component enabled
        /// after showing still matches it.
        /// </summary>
        void OnEnable()
        {
            // Si estaba desactivado antes de abrir, aplicamos el estado de toggle pendiente.
            if (toggleRoot != null) toggleRoot.SetActive(_showToggle);
        }

        void OnDestroy()
        {
            if (buttonYes != null) buttonYes.onClick.RemoveListener(OnClickYes);
            if (buttonNo != null) buttonNo.onClick.RemoveListener(OnClickNo);
        }

        // ------------------------------------------------------------------ //
        //  Input (Enter / Space cuando el popup está abierto)
        // ------------------------------------------------------------------ //

        void Update()
        {
            // Enter and Space are ignored while the panel is closed, so they never trigger the
            // buttons from another screen.
            if (!IsOpen) return;

            // Keyboard.current puede ser null (sin teclado conectado)
            if (Keyboard.current == null) return;

            bool enter = Keyboard.current.enterKey.wasPressedThisFrame
                      || Keyboard.current.numpadEnterKey.wasPressedThisFrame;
            bool space = Keyboard.current.spaceKey.wasPressedThisFrame;
            // Only fresh presses count; a key held down does not fire the selected button again on
            // each frame.
            if (!enter && !space) return;

            // EventSystem.current puede ser null
            GameObject? selected = EventSystem.current != null
                ? EventSystem.current.currentSelectedGameObject
                : null;

            if (selected == null) return;
            // The selection must be inside this panel; otherwise a button elsewhere on screen
            // could be triggered by Enter while the popup is open.
            if (!selected.transform.IsChildOf(panelRoot.transform)) return;

            Button? button = selected.GetComponent<Button>();
            // This runs the same path as a mouse click, so OnClickYes or OnClickNo hides the popup
            // before the callback.
            if (button != null) button.onClick.Invoke();
        }

        // ------------------------------------------------------------------ //
        //  API pública
        // ------------------------------------------------------------------ //

        /// <summary>Muestra el popup con textos por defecto y la acción del botón "Sí".</summary>
        public void Show(Action onYes) => Show(defaultTitle, defaultMessage, onYes, null);

        /// <summary>Muestra el popup con textos personalizados y acción de "Sí".</summary>
        public void Show(string title, string message, Action onYes)
            => Show(title, message, onYes, null);

        /// <summary>
        /// Muestra el popup con textos, acción de "Sí" y acción opcional de "No".
        /// Si onNo es null, el botón "No" simplemente cierra el popup y vuelve al estado correcto.
        /// </summary>
        public void Show(string title, string message, Action onYes, Action? onNo)
            => ShowInternal(title, message, onYes, onNo, false, "", false);

        /// <summary>
        /// Muestra el popup con un toggle adicional (útil para "Guardar progreso al salir").
        /// onYes puede consultar el estado del toggle via ToggleValue.
        /// </summary>
        public void ShowWithToggle(
            string title,
            string message,
            string toggleLabelText,
            bool toggleDefaultValue,
            Action onYes,
            Action? onNo = null)
            => ShowInternal(title, message, onYes, onNo, true, toggleLabelText, toggleDefaultValue);

        // ------------------------------------------------------------------ //
        //  Lógica interna
        // ------------------------------------------------------------------ //

        void ShowInternal(
            string title,
            string message,
            Action? onYes,
            Action? onNo,
            bool showToggle,
            string toggleText,
            bool toggleDefault)
        {
            // The callbacks are replaced on every show; a second Show before answering drops the
            // first pair.
            _onYes = onYes;
            _onNo = onNo;
            _showToggle = showToggle;
            _pendingToggleLabel = toggleText;
            _pendingToggleDefault = toggleDefault;

            if (titleText != null) titleText.text = title;
            if (messageText != null) messageText.text = message;

            string yesText = GetYesLabel();
            string noText = GetNoLabel();
            if (yesLabel != null) yesLabel.text = yesText;
            if (noLabel != null) noLabel.text = noText;

            // Without a toggle, the toggle value and label keep their old values but stay hidden,
            // and ToggleValue can still read the old state.
            if (toggle != null && showToggle) toggle.isOn = toggleDefault;
            if (toggleLabel != null && showToggle) toggleLabel.text = toggleText;
            if (toggleRoot != null) toggleRoot.SetActive(showToggle);

            if (panelRoot != null) panelRoot.SetActive(true);

            // EventSystem.current puede ser null
            if (EventSystem.current != null)
            {
                // Selection is cleared first so that setting the same button again still counts as
                // a new selection.
                EventSystem.current.SetSelectedGameObject(null);
                // Focus goes to Yes, or to No if Yes is not assigned, so Enter confirms by
                // default.
                GameObject? first = buttonYes != null ? buttonYes.gameObject
                                  : buttonNo != null ? buttonNo.gameObject
                                  : null;
                if (first != null) EventSystem.current.SetSelectedGameObject(first);
            }
        }

        /// <summary>
        /// Hide also clears both callbacks, so a late click after closing does nothing.
        /// </summary>
        public void Hide()
        {
            _onYes = null;
            _onNo = null;

            if (toggleRoot != null) toggleRoot.SetActive(false);
            if (panelRoot != null) panelRoot.SetActive(false);
        }

        string GetYesLabel()
        {
            // Localized labels are used when AppRoot has messages; otherwise the serialized
            // default is used.
            NORDERIA.Messages.MessagesData? messages = AppRoot.Exists ? AppRoot.Instance.Messages : null;
            return messages != null ? messages.popupDefaultYesLabel : defaultYesLabel;
        }

        string GetNoLabel()
        {
            NORDERIA.Messages.MessagesData? messages = AppRoot.Exists ? AppRoot.Instance.Messages : null;
            return messages != null ? messages.popupDefaultNoLabel : defaultNoLabel;
        }

        void OnClickYes()
        {
            // The callback is taken before Hide clears it, and it runs after the panel has closed,
            // so it may open this popup again.
            Action? cb = _onYes;
            Hide();
            cb?.Invoke();
        }

        void OnClickNo()
        {
            Action? cb = _onNo;
            // If there is no No callback, MenuFlow.CancelPopup restores the menu state; if there
            // is one, that callback must restore it.
            Hide();
            if (cb != null)
            {
                cb.Invoke();
            }
            else
            {
                // Sin acción de "No" específica: restauramos el estado del flujo.
                if (AppRoot.Exists)
                    AppRoot.Instance.MenuFlow.CancelPopup();
            }
        }
    }
}
