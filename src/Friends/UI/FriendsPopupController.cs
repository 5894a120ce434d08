/*
 * Shows a panel of friend columns over the friends service held by AppRoot. It turns each column's
 * submit, edit and delete events into service calls, then redraws. Awake subscribes to the Apply
 * button and the column events, and OnDestroy removes those subscriptions. Show switches the panel
 * on, sets its texts from MessagesData and refreshes. A successful change refreshes every column,
 * while a refusal shows the service's error in the feedback text. Deleting asks the confirmation
 * popup first, and Apply hands the closing to MenuFlow.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NORDERIA.Bootstrap;
using NORDERIA.Menu;
using NORDERIA.Messages;

namespace NORDERIA.Friends.UI
{
    /// <summary>
    /// Popup "Amigos de Chaval": grilla de 4 columnas (FriendColumnController) sobre FriendsService.
    /// Crea, renombra, activa y borra amigos; se cierra con Aplicar o con Esc vía MenuFlow.
    /// </summary>
    public sealed class FriendsPopupController : MonoBehaviour
    {
        #region Inspector

        [Header("Raíz")]
        [SerializeField] private GameObject panelRoot;

        [Header("Textos")]
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text feedbackText;

        [Header("Columnas (4 fijas)")]
        [SerializeField] private FriendColumnController[] columns = new FriendColumnController[FriendsService.MaxFriends];

        [Header("Botón Aplicar")]
        [SerializeField] private Button buttonApply;
        [SerializeField] private TMP_Text applyLabel;

        [Header("Popup de confirmación")]
        [SerializeField] private ConfirmationPopupController confirmationPopup;

        #endregion

        #region Public API

        /// <summary>
        /// Without a panel the popup never counts as open.
        /// </summary>
        public bool IsOpen => panelRoot != null && panelRoot.activeSelf;

        public void Show()
        {
            if (panelRoot != null) panelRoot.SetActive(true);
            ApplyTexts();
            Refresh();
        }

        public void Hide()
        {
            if (panelRoot != null) panelRoot.SetActive(false);
        }

        #endregion

        #region Lifecycle

        private void Awake()
        {
            if (buttonApply != null) buttonApply.onClick.AddListener(OnClickApply);

            foreach (var column in columns)
            {
                if (column == null) continue;
                column.OnSubmitName += OnColumnSubmit;
                column.OnEditRequested += OnColumnEditRequested;
                column.OnDeleteRequested += OnColumnDeleteRequested;
            }
        }

        private void OnDestroy()
        {
            if (buttonApply != null) buttonApply.onClick.RemoveListener(OnClickApply);

            foreach (var column in columns)
            {
                if (column == null) continue;
                column.OnSubmitName -= OnColumnSubmit;
                column.OnEditRequested -= OnColumnEditRequested;
                column.OnDeleteRequested -= OnColumnDeleteRequested;
            }
        }

        #endregion

        #region Internals

        private static FriendsService Friends => AppRoot.Exists ? AppRoot.Instance.Friends : null;
        private static MessagesData Messages => AppRoot.Exists ? AppRoot.Instance.Messages : null;

        private void ApplyTexts()
        {
            var msgs = Messages;
            // Sin MessagesData los textos de la escena se quedan como están.
            if (msgs == null) return;

            if (titleText != null) titleText.text = msgs.friendsPopupTitle;
            if (applyLabel != null) applyLabel.text = msgs.friendsPopupButtonApply;
        }

        /// <summary>
        /// Columna i = amigo i; el resto quedan vacías. El feedback vuelve al mensaje de estado.
        /// </summary>
        private void Refresh()
        {
            var friends = Friends;
            // Without a service the columns keep whatever they showed last. Only the feedback
            // changes.
            if (friends == null)
            {
                SetFeedback(Messages != null ? Messages.friendServiceUnavailable : "FriendsService no disponible.");

                return;
            }

            for (var i = 0; i < columns.Length; i++)
            {
                if (columns[i] == null) continue;

                // Columns follow the list order. With two friends, columns 0 and 1 show them and
                // columns 2 and 3 are emptied. Friends beyond the last column are not shown.
                if (i < friends.Friends.Count) columns[i].SetFriend(friends.Friends[i]);
                else columns[i].SetEmpty();
            }

            var msgs = Messages;
            if (friends.Friends.Count == 0)
                SetFeedback(msgs != null ? msgs.friendsNoneFeedback : "Necesito, al menos, un amigo en esta vida...");
            else
                SetFeedback(msgs != null ? msgs.friendsPresentFeedback : "Gracias a los amigos, que se cuentan con 1 mano");
        }

        private void SetFeedback(string text)
        {
            if (feedbackText != null) feedbackText.text = text;
        }

        /// <summary>
        /// Enter o Thumbs Up: en Edit renombra al amigo de la columna; si no, crea uno nuevo.
        /// Un rechazo deja la columna como está y muestra el motivo.
        /// </summary>
        private void OnColumnSubmit(string name, FriendColumnController column)
        {
            var friends = Friends;
            if (friends == null)
            {
                Refresh();

                return;
            }

            string error;
            // A rename happens only when the column is in Edit and holds a friend. A name
            // submitted from an empty column creates a friend.
            var ok = column.CurrentState == FriendColumnController.ColumnState.Edit && column.CurrentFriend != null
                ? friends.TryRenameFriend(column.CurrentFriend.friendId, name, out error)
                : friends.TryCreateFriend(name, out error);

            if (ok) Refresh();
            else SetFeedback(error);
        }

        /// <summary>
        /// Pulsar un amigo lo hace amigo activo y abre su estado Edit.
        /// </summary>
        private void OnColumnEditRequested(FriendColumnController column)
        {
            var friends = Friends;
            var friend = column.CurrentFriend;
            if (friends == null || friend == null) return;

            // The result is ignored, so the column opens in Edit even if activation was refused.
            friends.TrySetActiveFriend(friend.friendId);
            // Solo una columna en Edit a la vez.
            Refresh();
            // This must come after Refresh, which redraws every column and would otherwise undo
            // the Edit state.
            column.SetEditing(friend);
        }

        private void OnColumnDeleteRequested(FriendColumnController column)
        {
            var friend = column.CurrentFriend;
            var msgs = Messages;
            // Without a friend, a popup or messages, the request is dropped and nothing is shown.
            if (friend == null || confirmationPopup == null || msgs == null) return;

            // The callback keeps the friend from this moment and deletes by its id. It refreshes
            // even when the service is gone, which then shows the unavailable message. Declining
            // does nothing.
            confirmationPopup.Show(
                msgs.deleteFriendTitle,
                msgs.deleteFriendMessage,
                () =>
                {
                    if (Friends != null) Friends.TryDeleteFriend(friend.friendId);
                    Refresh();
                },
                null);
        }

        private void OnClickApply()
        {
            // The popup does not hide itself. MenuFlow decides how it closes.
            if (AppRoot.Exists) AppRoot.Instance.MenuFlow.CloseFriendsPopup();
        }

        #endregion
    }
}
