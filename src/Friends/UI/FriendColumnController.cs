/*
 * Drives one friend column through three mutually exclusive visual states, and keeps CurrentFriend
 * beside the current state. It never reads or writes friend data itself. Clicks, and Enter in an
 * input, become OnSubmitName, OnEditRequested or OnDeleteRequested. Whoever listens decides what
 * happens and then calls SetEmpty, SetFriend or SetEditing to move the column. Each setter writes
 * the state first and then calls ApplyStateVisibility, so the active root always follows
 * CurrentState.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NORDERIA.Save;

namespace NORDERIA.Friends.UI
{
    /// <summary>
    /// Controla la columna de un amigo dentro de la grilla del overlay (4 columnas fijas).
    /// Tres estados mutuamente excluyentes según el dato en defaultSettings:
    ///   - Empty: hueco libre con input para crear
    ///   - View: solo display name, clicable
    ///   - Edit: input editable + Thumbs Up / Broken Heart
    /// </summary>
    public sealed class FriendColumnController : MonoBehaviour
    {
        public enum ColumnState { Empty, View, Edit }

        #region Inspector

        [Header("Raíces de estado")]
        [SerializeField] private GameObject stateEmptyRoot;
        [SerializeField] private GameObject stateViewRoot;
        [SerializeField] private GameObject stateEditRoot;

        [Header("State Empty")]
        [SerializeField] private TMP_InputField emptyInput;
        [SerializeField] private Button emptyThumbsUp;

        [Header("State View")]
        [SerializeField] private TMP_Text viewNameText;
        [SerializeField] private Button viewNameButton;
        [SerializeField] private Button viewEditButton;

        [Header("State Edit")]
        [SerializeField] private TMP_InputField editInput;
        [SerializeField] private Button editThumbsUp;
        [SerializeField] private Button editBrokenHeart;

        #endregion

        #region Public API

        public ColumnState CurrentState { get; private set; } = ColumnState.Empty;
        public FriendProfileData CurrentFriend { get; private set; }

        /// <summary>
        /// Reads the input that belongs to the current state. In Edit that is the edit input; in
        /// every other state, View included, it is the empty-slot input. An unassigned field yields
        /// "" rather than null.
        /// </summary>
        public string CurrentInputText
        {
            get
            {
                if (CurrentState == ColumnState.Edit)
                {
                    return editInput != null ? editInput.text : "";
                }

                return emptyInput != null ? emptyInput.text : "";
            }
        }

        public event Action<string, FriendColumnController> OnSubmitName;
        public event Action<FriendColumnController> OnEditRequested;
        public event Action<FriendColumnController> OnDeleteRequested;

        #endregion

        #region Lifecycle

        /// <summary>
        /// Both thumbs-up buttons, and Enter in either input, go through SubmitCurrentInput. The
        /// name button and the edit button raise the same edit request, so listeners cannot tell
        /// these sources apart. The text is sent as typed and untrimmed, and checking it is left to
        /// the listener.
        /// </summary>
        private void Awake()
        {
            if (emptyThumbsUp != null) emptyThumbsUp.onClick.AddListener(() => SubmitCurrentInput());
            if (editThumbsUp != null) editThumbsUp.onClick.AddListener(() => SubmitCurrentInput());
            if (viewNameButton != null) viewNameButton.onClick.AddListener(() => RaiseEditRequested());
            if (viewEditButton != null) viewEditButton.onClick.AddListener(() => RaiseEditRequested());
            if (editBrokenHeart != null) editBrokenHeart.onClick.AddListener(() => OnDeleteRequested?.Invoke(this));

            // Submit pulsando Enter dentro del input además del Thumbs Up.
            if (emptyInput != null) emptyInput.onSubmit.AddListener(_ => SubmitCurrentInput());
            if (editInput != null) editInput.onSubmit.AddListener(_ => SubmitCurrentInput());
        }

        /// <summary>
        /// RemoveAllListeners clears every runtime listener on these buttons and inputs, including
        /// any added by other scripts, not only the ones registered in Awake.
        /// </summary>
        private void OnDestroy()
        {
            if (emptyThumbsUp != null) emptyThumbsUp.onClick.RemoveAllListeners();
            if (editThumbsUp != null) editThumbsUp.onClick.RemoveAllListeners();
            if (viewNameButton != null) viewNameButton.onClick.RemoveAllListeners();
            if (viewEditButton != null) viewEditButton.onClick.RemoveAllListeners();
            if (editBrokenHeart != null) editBrokenHeart.onClick.RemoveAllListeners();
            if (emptyInput != null) emptyInput.onSubmit.RemoveAllListeners();
            if (editInput != null) editInput.onSubmit.RemoveAllListeners();
        }

        #endregion

        #region Setters

        public void SetEmpty()
        {
            CurrentState = ColumnState.Empty;
            CurrentFriend = null;
            // SetTextWithoutNotify clears the field without firing its change events, so a reset
            // does not look like user typing.
            if (emptyInput != null) emptyInput.SetTextWithoutNotify("");
            ApplyStateVisibility();
        }

        /// <summary>
        /// A null profile switches the column to Empty instead of View. The edit input is not
        /// touched here, so it keeps whatever text it last had.
        /// </summary>
        public void SetFriend(FriendProfileData data)
        {
            if (data == null)
            {
                SetEmpty();

                return;
            }

            CurrentState = ColumnState.View;
            CurrentFriend = data;

            if (viewNameText != null) viewNameText.text = data.displayName;
            ApplyStateVisibility();
        }

        public void SetEditing(FriendProfileData data)
        {
            if (data == null)
            {
                SetEmpty();

                return;
            }

            CurrentState = ColumnState.Edit;
            CurrentFriend = data;

            if (editInput != null)
            {
                editInput.SetTextWithoutNotify(data.displayName);
                // Visibility is applied first so the Edit root is already active when the focus
                // coroutine starts working on it.
                ApplyStateVisibility();

                // Foco y selección total del texto tras activar la rama (un frame).
                if (_focusRoutine != null) StopCoroutine(_focusRoutine);
                _focusRoutine = StartCoroutine(FocusAndSelectAllNextFrame());
            }
            else
            {
                ApplyStateVisibility();
            }
        }

        private Coroutine _focusRoutine;

        /// <summary>
        /// Runs over two frames. It first activates and selects the input; after one more frame it
        /// selects from 0 to the text length, e.g. 0 to 3 for "Ana", so typing replaces the whole
        /// name. editInput is checked again after each yield because it can compare equal to null
        /// once destroyed.
        /// </summary>
        private IEnumerator FocusAndSelectAllNextFrame()
        {
            // Esperar al frame siguiente para que el root del state Edit esté activo y
            // el ViewportCaret esté asignado.
            yield return null;

            if (editInput == null) yield break;

            editInput.ActivateInputField();
            editInput.Select();

            yield return null;

            if (editInput != null)
            {
                editInput.selectionAnchorPosition = 0;
                editInput.selectionFocusPosition = editInput.text.Length;
                editInput.ActivateInputField();
            }
        }

        /// <summary>
        /// Clears both inputs without changing CurrentState or CurrentFriend.
        /// </summary>
        public void ClearInput()
        {
            if (emptyInput != null) emptyInput.SetTextWithoutNotify("");
            if (editInput != null) editInput.SetTextWithoutNotify("");
        }

        #endregion

        #region Internals

        private void SubmitCurrentInput()
        {
            OnSubmitName?.Invoke(CurrentInputText, this);
        }

        private void RaiseEditRequested()
        {
            OnEditRequested?.Invoke(this);
        }

        /// <summary>
        /// A null root is skipped, so an unassigned branch simply keeps its current active flag.
        /// </summary>
        private void ApplyStateVisibility()
        {
            if (stateEmptyRoot != null) stateEmptyRoot.SetActive(CurrentState == ColumnState.Empty);
            if (stateViewRoot != null) stateViewRoot.SetActive(CurrentState == ColumnState.View);
            if (stateEditRoot != null) stateEditRoot.SetActive(CurrentState == ColumnState.Edit);
        }

        #endregion
    }
}
