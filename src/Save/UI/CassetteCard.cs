/*
 * UI card showing one save slot, driven entirely by callers through SetData, SetOutline and
 * SetRec. Awake wires the container button and the REC button to raise C# events carrying the
 * card, and OnDestroy clears those button listeners. SetData stores the slot number and writes the
 * name, state, date and scene texts, then applies colors and styles chosen by the active flag, the
 * state kind and whether the slot has data. Every serialized reference is optional: each is
 * null-checked before use, so a missing field only disables that part of the display.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NORDERIA.Save.UI
{
    /// <summary>
    /// Una tarjeta = un slot de cinta (una cinta = un archivo físico).
    /// El contenedor es un botón que lanza <see cref="OnSelected"/>; el botón REC
    /// lanza <see cref="OnRecPressed"/> y su indicador se muestra con <see cref="RecButtonView"/>.
    /// </summary>
    public sealed class CassetteCard : MonoBehaviour
    {
        /// <summary>
        /// Picks the state label color in ApplyStateColor; the state text itself comes from the
        /// caller.
        /// </summary>
        public enum StateKind
        {
            Active,
            Used,
            Empty
        }

        [Header("Cassette REFERENCIAS")]
        [SerializeField] private Button button;
        [SerializeField] private Image background;
        [SerializeField] private Image thumbnail;
        [SerializeField] private TMP_Text cassetteName;
        [SerializeField] private TMP_Text stateLabel;
        [SerializeField] private TMP_Text dateText;
        [SerializeField] private TMP_Text sceneText;

        [Header("Cassette CONTORNO")]
        [SerializeField] private Outline outline;
        /// <summary>
        /// Used when the card is the active slot; takes priority over the selected color.
        /// </summary>
        [SerializeField] private Color activeOutlineColor = Color.red;
        [SerializeField] private Color selectedOutlineColor = Color.black;

        [Header("Cassette ESTADO (color)")]
        [SerializeField] private Color activeStateColor = Color.red;
        [SerializeField] private Color usedStateColor = Color.black;
        [SerializeField] private Color emptyStateColor = new Color(0.1f, 0.6f, 0.1f, 1f);

        [Header("Cassette NOMBRE (color)")]
        [SerializeField] private Color activeNameColor = Color.white;
        [SerializeField] private Color usedNameColor = new Color(0.8f, 0.8f, 0.8f, 1f);

        [Header("Cassette FECHA")]
        [SerializeField] private Color activeDateColor = Color.white;
        [SerializeField] private Color usedDateColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        [Header("Cassette ROOM")]
        [SerializeField] private Color activeSceneColor = Color.white;
        [SerializeField] private Color usedSceneColor = new Color(0.8f, 0.8f, 0.8f, 1f);

        [Header("REC")]
        [SerializeField] private Button recButton;
        [SerializeField] private RecButtonView recView;

        /// <summary>
        /// Set by SetData so event handlers can tell which slot the card represents.
        /// </summary>
        public int SlotNumber { get; private set; }

        public event Action<CassetteCard> OnSelected;
        public event Action<CassetteCard> OnRecPressed;

        private void Awake()
        {
            if (button != null)
                button.onClick.AddListener(() => OnSelected?.Invoke(this));
            if (recButton != null)
                recButton.onClick.AddListener(() => OnRecPressed?.Invoke(this));
        }

        private void OnDestroy()
        {
            // RemoveAllListeners drops every listener on these buttons, including any added
            // outside Awake.
            if (button != null) button.onClick.RemoveAllListeners();
            if (recButton != null) recButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Parameters are applied as given with no cross-checks; isActive and stateKind are
        /// independent, and recActive both shows the REC indicator and disables the REC button.
        /// </summary>
        public void SetData(int slotNumber, string cassetteDisplayName, bool hasData, string timestamp, string currentScene, bool recActive, bool isActive, bool outlineActive, bool outlineSelected, string stateText, StateKind stateKind)
        {
            SlotNumber = slotNumber;

            if (cassetteName != null) cassetteName.text = cassetteDisplayName;
            ApplyNameColor(isActive);

            if (stateLabel != null) stateLabel.text = stateText;
            ApplyStateColor(stateKind);

            // Date and scene text are cleared when the slot has no data, even if strings are
            // passed.
            if (dateText != null) dateText.text = (hasData && !string.IsNullOrEmpty(timestamp)) ? timestamp : "";
            if (sceneText != null) sceneText.text = (hasData && !string.IsNullOrEmpty(currentScene)) ? currentScene : "";

            // The thumbnail shows only for slots with data and an already assigned sprite; this
            // method never sets the sprite.
            if (thumbnail != null)
                thumbnail.gameObject.SetActive(hasData && thumbnail.sprite != null);

            ApplyOutline(outlineActive, outlineSelected);
            // On a slot without data, date and scene keep whatever color and font style they had
            // before.
            ApplyDateStyle(isActive, hasData);
            ApplySceneStyle(isActive, hasData);

            if (recView != null) recView.SetActive(recActive);
            // While recording is active the REC button cannot be pressed again.
            if (recButton != null) recButton.interactable = !recActive;
        }

        /// <summary>
        /// Updates only the outline, leaving texts and colors as set by the last SetData.
        /// </summary>
        public void SetOutline(bool outlineActive, bool outlineSelected)
        {
            ApplyOutline(outlineActive, outlineSelected);
        }

        /// <summary>
        /// Same REC logic as the end of SetData, for toggling without redrawing the card.
        /// </summary>
        public void SetRec(bool recActive)
        {
            if (recView != null) recView.SetActive(recActive);
            if (recButton != null) recButton.interactable = !recActive;
        }

        private void ApplyOutline(bool outlineActive, bool outlineSelected)
        {
            if (outline == null)
                return;

            // Active wins over selected: with both true the outline uses activeOutlineColor; with
            // neither it is hidden.
            if (outlineActive)
            {
                outline.enabled = true;
                outline.effectColor = activeOutlineColor;
            }
            else if (outlineSelected)
            {
                outline.enabled = true;
                outline.effectColor = selectedOutlineColor;
            }
            else
            {
                outline.enabled = false;
            }
        }

        private void ApplyStateColor(StateKind kind)
        {
            if (stateLabel == null) return;
            switch (kind)
            {
                case StateKind.Active: stateLabel.color = activeStateColor; break;
                case StateKind.Used:   stateLabel.color = usedStateColor;   break;
                case StateKind.Empty:  stateLabel.color = emptyStateColor;  break;
            }
        }

        private void ApplyNameColor(bool isActive)
        {
            if (cassetteName == null) return;
            // Any non-active card, including empty ones, uses the used name color.
            cassetteName.color = isActive ? activeNameColor : usedNameColor;
        }

        // Fecha solo se pinta (y se pone en negrita) cuando el slot tiene datos.
        private void ApplyDateStyle(bool isActive, bool hasData)
        {
            if (dateText == null) return;
            if (!hasData) return;
            dateText.color = isActive ? activeDateColor : usedDateColor;
            dateText.fontStyle = isActive ? FontStyles.Bold : FontStyles.Normal;
        }

        // ROOM solo se pinta (y se pone en negrita) cuando el slot tiene datos.
        private void ApplySceneStyle(bool isActive, bool hasData)
        {
            if (sceneText == null) return;
            if (!hasData) return;
            sceneText.color = isActive ? activeSceneColor : usedSceneColor;
            sceneText.fontStyle = isActive ? FontStyles.Bold : FontStyles.Normal;
        }
    }
}
