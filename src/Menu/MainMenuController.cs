/*
 * Connects the main menu buttons to the shared MenuFlowController reached through AppRoot, and
 * keeps the Start button and the status line in sync with the friends list. Awake and OnDestroy
 * add and remove the click listeners. OnEnable and OnDisable subscribe to and unsubscribe from the
 * friends-changed event. Each enable reapplies the localized labels and reevaluates the
 * friends-dependent UI. Every click only forwards to the flow controller, so navigation state
 * lives there and not here.
 */
#nullable enable

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NORDERIA.Bootstrap;
using NORDERIA.Save;

namespace NORDERIA.Menu
{
    /// <summary>
    /// Botones del MainMenu, estado visual de Start y texto del mensaje inferior.
    /// </summary>
    public sealed class MainMenuController : MonoBehaviour
    {
        /// <summary>
        /// Each button has a label that ApplyTexts overwrites; any reference left unassigned is
        /// skipped by the null checks.
        /// </summary>
        [SerializeField] Button buttonIniciar = null!;
        [SerializeField] TMP_Text buttonIniciarLabel = null!;
        [SerializeField] Button buttonAmigos = null!;
        [SerializeField] TMP_Text buttonAmigosLabel = null!;
        [SerializeField] Button buttonOtros = null!;
        [SerializeField] TMP_Text buttonOtrosLabel = null!;
        [SerializeField] Button buttonExit = null!;
        [SerializeField] TMP_Text buttonExitLabel = null!;

        [Header("Mensaje de estado")]
        [SerializeField] TMP_Text friendsStatusMessage = null!;

        void Awake()
        {
            if (buttonIniciar != null) buttonIniciar.onClick.AddListener(OnClickIniciar);
            if (buttonAmigos != null) buttonAmigos.onClick.AddListener(OnClickAmigos);
            if (buttonOtros != null) buttonOtros.onClick.AddListener(OnClickOtros);
            if (buttonExit != null) buttonExit.onClick.AddListener(OnClickExit);
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps one handler attached while the
        /// menu is active. Refreshing on every enable picks up friend changes made while the object
        /// was disabled.
        /// </summary>
        void OnEnable()
        {
            if (AppRoot.Exists && AppRoot.Instance.Friends != null)
                AppRoot.Instance.Friends.OnFriendsChanged += OnFriendsChanged;

            ApplyTexts();
            UpdateFriendsDependentUI();
        }

        void OnDisable()
        {
            if (AppRoot.Exists && AppRoot.Instance.Friends != null)
                AppRoot.Instance.Friends.OnFriendsChanged -= OnFriendsChanged;
        }

        void OnDestroy()
        {
            if (buttonIniciar != null) buttonIniciar.onClick.RemoveListener(OnClickIniciar);
            if (buttonAmigos != null) buttonAmigos.onClick.RemoveListener(OnClickAmigos);
            if (buttonOtros != null) buttonOtros.onClick.RemoveListener(OnClickOtros);
            if (buttonExit != null) buttonExit.onClick.RemoveListener(OnClickExit);
        }

        // ------------------------------------------------------------------ //
        //  Textos
        // ------------------------------------------------------------------ //

        void ApplyTexts()
        {
            // Without AppRoot or a MessagesData asset, the method returns before touching any
            // label, so the labels keep the text authored in the scene.
            NORDERIA.Messages.MessagesData? m = AppRoot.Exists ? AppRoot.Instance.Messages : null;
            if (m == null) return;

            if (buttonIniciarLabel != null) buttonIniciarLabel.text = m.mainMenuButtonStart;
            if (buttonAmigosLabel != null) buttonAmigosLabel.text = m.mainMenuButtonFriends;
            if (buttonOtrosLabel != null) buttonOtrosLabel.text = m.mainMenuButtonOthers;
            if (buttonExitLabel != null) buttonExitLabel.text = m.mainMenuButtonExit;
        }

        // ------------------------------------------------------------------ //
        //  Amigos
        // ------------------------------------------------------------------ //

        void OnFriendsChanged() => UpdateFriendsDependentUI();

        void UpdateFriendsDependentUI()
        {
            AppRoot app = AppRoot.Instance;
            NORDERIA.Friends.FriendsService? friends = AppRoot.Exists ? app.Friends : null;
            // A missing FriendsService counts as zero friends, which disables Start and shows the
            // "none" message.
            int count = friends != null ? friends.Friends.Count : 0;

            // Start is clickable only with at least one friend. A count of 0 gives interactable
            // false; a count of 2 gives true.
            if (buttonIniciar != null)
                buttonIniciar.interactable = count > 0;

            if (friendsStatusMessage != null)
            {
                NORDERIA.Messages.MessagesData? m = app != null ? app.Messages : null;
                if (count == 0)
                {
                    // The hardcoded string is used only when no MessagesData is available. Red
                    // marks the blocking state and black marks the normal state.
                    friendsStatusMessage.text = m != null
                        ? m.mainMenuFriendsNone
                        : "Necesito, al menos, un amigo en esta vida...";
                    friendsStatusMessage.color = Color.red;
                }
                else
                {
                    friendsStatusMessage.text = m != null
                        ? m.mainMenuFriendsPresent
                        : "Gracias a los amigos, que se cuentan con 1 mano";
                    friendsStatusMessage.color = Color.black;
                }
            }
        }

        // ------------------------------------------------------------------ //
        //  Clicks
        // ------------------------------------------------------------------ //

        void OnClickIniciar()
        {
            // Every click handler does nothing when AppRoot is absent, because all navigation goes
            // through MenuFlowController.
            if (AppRoot.Exists)
                AppRoot.Instance.MenuFlow.StartGame();
        }

        void OnClickAmigos()
        {
            if (AppRoot.Exists)
                AppRoot.Instance.MenuFlow.OpenFriendsPopup();
        }

        void OnClickOtros()
        {
            if (AppRoot.Exists)
                AppRoot.Instance.MenuFlow.OpenOthers();
        }

        void OnClickExit()
        {
            if (AppRoot.Exists)
                AppRoot.Instance.MenuFlow.RequestExit();
        }
    }
}
