/*
 * Opens and closes the "Others" panel, fills its localized labels, shows the active friend's name
 * and switches between four tab contents. Show is the entry point, and it recomputes texts and
 * resets the tab on every opening. Escape is forwarded to the Save/Load sub-panel only while its
 * tab is visible. The two bottom buttons hand control to AppRoot's MenuFlow instead of hiding the
 * panel themselves.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NORDERIA.Bootstrap;
using NORDERIA.Friends;
using NORDERIA.Messages;
using NORDERIA.Save.UI;

namespace NORDERIA.Menu
{
    /// <summary>
    /// Controla el panel "Others" del overlay: menú Start interno, selector de datos
    /// (con sub-overlay de Save/Load dentro del panel) y tabs informativos estáticos.
    /// </summary>
    public sealed class OthersPanelController : MonoBehaviour
    {
        #region Inspector

        [Header("Raíz")]
        [SerializeField] private GameObject panelRoot;

        [Header("Texto del amigo activo")]
        [SerializeField] private TMP_Text activeFriendText;     // "Amigo activo: <nombre>"

        [Header("Título")]
        [SerializeField] private TMP_Text titleText;

        [Header("Pestañas (botones)")]
        [SerializeField] private Button tabOptions;
        [SerializeField] private TMP_Text tabOptionsLabel;
        [SerializeField] private Button tabSaveLoad;
        [SerializeField] private TMP_Text tabSaveLoadLabel;
        [SerializeField] private Button tabAchievements;
        [SerializeField] private TMP_Text tabAchievementsLabel;
        [SerializeField] private Button tabCredits;
        [SerializeField] private TMP_Text tabCreditsLabel;

        [Header("Contenidos de pestaña (paneles)")]
        [SerializeField] private GameObject contentOptions;
        [SerializeField] private GameObject contentSaveLoad;
        [SerializeField] private GameObject contentAchievements;
        [SerializeField] private GameObject contentCredits;

        [Header("Botones inferiores")]
        [SerializeField] private Button buttonMenuStart;
        [SerializeField] private TMP_Text menuStartLabel;
        [SerializeField] private Button buttonVolver;
        [SerializeField] private TMP_Text volverLabel;

        [Header("Sub-controllers")]
        [SerializeField] private SaveLoadPanelController saveLoadPanel;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Volver and Start use method groups so OnDestroy can remove exactly those delegates. The
        /// tab buttons use lambdas, which cannot be removed one by one, so OnDestroy clears them
        /// with RemoveAllListeners. That also drops any runtime listeners other scripts added to
        /// those buttons.
        /// </summary>
        private void Awake()
        {
            if (buttonVolver != null) buttonVolver.onClick.AddListener(OnClickVolver);
            if (buttonMenuStart != null) buttonMenuStart.onClick.AddListener(OnClickMenuStart);
            if (tabOptions != null) tabOptions.onClick.AddListener(() => SelectTab(Tab.Options));
            if (tabSaveLoad != null) tabSaveLoad.onClick.AddListener(() => SelectTab(Tab.SaveLoad));
            if (tabAchievements != null) tabAchievements.onClick.AddListener(() => SelectTab(Tab.Achievements));
            if (tabCredits != null) tabCredits.onClick.AddListener(() => SelectTab(Tab.Credits));
        }

        private void OnDestroy()
        {
            if (buttonVolver != null) buttonVolver.onClick.RemoveListener(OnClickVolver);
            if (buttonMenuStart != null) buttonMenuStart.onClick.RemoveListener(OnClickMenuStart);
            if (tabOptions != null) tabOptions.onClick.RemoveAllListeners();
            if (tabSaveLoad != null) tabSaveLoad.onClick.RemoveAllListeners();
            if (tabAchievements != null) tabAchievements.onClick.RemoveAllListeners();
            if (tabCredits != null) tabCredits.onClick.RemoveAllListeners();
        }

        #endregion

        #region Public API

        /// <summary>
        /// This is the only place the labels and the active-friend text are computed; nothing in
        /// this class subscribes to friend changes, so they can go stale while the panel stays
        /// open. The tab always restarts on Options.
        /// </summary>
        public void Show(MenuContext context)
        {
            if (panelRoot != null) panelRoot.SetActive(true);

            // El botón "Start" (Menú del grupo de botones) solo es útil desde Pause real.
            // En escenas propias donde se abre "Others" el botón no debería aparecer.
            if (buttonMenuStart != null)
                buttonMenuStart.gameObject.SetActive(context == MenuContext.InGame);

            ApplyTexts();
            UpdateActiveFriendText();
            SelectTab(Tab.Options);
        }

        /// <summary>
        /// Only deactivates the root; the selected tab and the texts stay as they are until the
        /// next Show.
        /// </summary>
        public void Hide()
        {
            if (panelRoot != null) panelRoot.SetActive(false);
        }

        /// <summary>
        /// Despacha Esc interno: si el SaveLoad está abierto, cierra eso; devuelve true
        /// si lo consumió (no se debe cerrar Others).
        /// </summary>
        public bool TryHandleEscape()
        {
            // The sub-panel is asked only while the SaveLoad content is active. If it declines, or
            // another tab is showing, false tells the caller Escape may close Others.
            if (saveLoadPanel != null && contentSaveLoad != null && contentSaveLoad.activeSelf)
            {
                if (saveLoadPanel.TryHandleEscape()) return true;
            }

            return false;
        }

        #endregion

        #region Internals

        private enum Tab { Options, SaveLoad, Achievements, Credits }

        private void ApplyTexts()
        {
            // Without AppRoot or its Messages, every label keeps the text it already had.
            var msgs = AppRoot.Exists ? AppRoot.Instance.Messages : null;
            if (msgs == null) return;

            if (titleText != null) titleText.text = msgs.othersTitle;
            if (tabOptionsLabel != null) tabOptionsLabel.text = msgs.othersTabOptions;
            if (tabSaveLoadLabel != null) tabSaveLoadLabel.text = msgs.othersTabSaveLoad;
            if (tabAchievementsLabel != null) tabAchievementsLabel.text = msgs.othersTabAchievements;
            if (tabCreditsLabel != null) tabCreditsLabel.text = msgs.othersTabCredits;
            if (volverLabel != null) volverLabel.text = msgs.othersButtonVolver;
            if (menuStartLabel != null) menuStartLabel.text = msgs.othersButtonMenuStart;
        }

        /// <summary>
        /// Exactly one assigned content ends up active. For example, SelectTab(Tab.Credits) hides
        /// Options, SaveLoad and Achievements, and any unassigned content is skipped.
        /// </summary>
        private void SelectTab(Tab tab)
        {
            if (contentOptions != null) contentOptions.SetActive(tab == Tab.Options);
            if (contentSaveLoad != null) contentSaveLoad.SetActive(tab == Tab.SaveLoad);
            if (contentAchievements != null) contentAchievements.SetActive(tab == Tab.Achievements);
            if (contentCredits != null) contentCredits.SetActive(tab == Tab.Credits);
        }

        /// <summary>
        /// Builds "label name" by looking up the active id in the service's friend list. With no
        /// Messages and a friend "ana_3f2a" named "Ana", the result is "Amigo activo: Ana". A
        /// missing service or an empty id gives an empty text.
        /// </summary>
        private void UpdateActiveFriendText()
        {
            if (activeFriendText == null) return;

            var app = AppRoot.Instance;
            if (app == null || app.Friends == null)
            {
                activeFriendText.text = "";

                return;
            }

            var id = app.Friends.ActiveFriendId;
            if (string.IsNullOrEmpty(id))
            {
                activeFriendText.text = "";

                return;
            }

            // If the id matches no friend, name stays "" and the text becomes the label followed
            // by a trailing space.
            var name = "";
            var friends = app.Friends.Friends;
            for (var i = 0; i < friends.Count; i++)
            {
                if (friends[i].friendId != id) continue;

                name = friends[i].displayName;

                break;
            }

            var label = app.Messages != null
                ? app.Messages.othersActiveFriendLabel
                : "Amigo activo:";

            activeFriendText.text = $"{label} {name}";
        }

        /// <summary>
        /// Closing goes through MenuFlow.CloseOthers rather than Hide. Nothing happens when AppRoot
        /// does not exist.
        /// </summary>
        private void OnClickVolver()
        {
            if (AppRoot.Exists) AppRoot.Instance.MenuFlow.CloseOthers();
        }

        private void OnClickMenuStart()
        {
            // Reachable only in the InGame context, because Show hides this button everywhere
            // else.
            if (AppRoot.Exists) AppRoot.Instance.MenuFlow.RequestReturnToMainMenu();
        }

        #endregion
    }
}
