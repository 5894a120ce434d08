/*
 * Draws a REC button from two flags, active and hovering, which combine into one of three looks
 * for its background, outline, LED and label. EventSystem pointer enter and exit events set the
 * hover flag, and callers set the active flag through SetActive. Every change goes through Apply,
 * which recomputes all visuals from both flags rather than adjusting them step by step. Each
 * referenced component is optional; a missing one is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace NORDERIA.Save.UI
{
    /// <summary>
    /// Vista de un botón REC (Rec-Button-Prefab) con 3 estados visuales:
    /// - Normal
    /// - Hover
    /// - Activo (tiene prioridad sobre hover)
    ///
    /// Colores de botón, LED y texto configurables por estado vía inspector.
    /// </summary>
    public sealed class RecButtonView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        // ─── Referencias ───

        [Header("Botón (fondo + outline)")]
        [SerializeField] private Image buttonImage;
        [SerializeField] private Outline buttonOutline;

        [Header("LED (imagen + outline)")]
        [SerializeField] private Image ledImage;
        [SerializeField] private Outline ledOutline;
        /// <summary>
        /// Only the active flag chooses the LED sprite; hover changes the LED's tint but never its
        /// sprite.
        /// </summary>
        [SerializeField] private Sprite ledActiveSprite;
        [SerializeField] private Sprite ledInactiveSprite;

        [Header("Texto")]
        [SerializeField] private TMP_Text label;

        // ─── Colores por estado ───

        [Header("Botón — normal")]
        [SerializeField] private Color buttonNormalColor = Color.white;
        [SerializeField] private Color buttonNormalOutline = Color.black;

        [Header("Botón — hover")]
        [SerializeField] private Color buttonHoverColor = Color.white;
        [SerializeField] private Color buttonHoverOutline = Color.red;

        [Header("Botón — activo")]
        [SerializeField] private Color buttonActiveColor = Color.white;
        [SerializeField] private Color buttonActiveOutline = Color.red;

        [Header("LED — normal")]
        [SerializeField] private Color ledNormalColor = Color.white;
        [SerializeField] private Color ledNormalOutline = Color.black;

        [Header("LED — hover")]
        [SerializeField] private Color ledHoverColor = Color.red;
        [SerializeField] private Color ledHoverOutline = Color.red;

        [Header("LED — activo")]
        [SerializeField] private Color ledActiveColor = Color.red;
        [SerializeField] private Color ledActiveOutline = Color.red;

        /// <summary>
        /// These text colors have no Header of their own, so the inspector lists them under "LED —
        /// activo".
        /// </summary>
        [SerializeField] private Color textNormalColor = Color.black;
        [SerializeField] private Color textHoverColor = Color.red;
        [SerializeField] private Color textActiveColor = Color.red;

        // ─── Estado interno ───

        private bool _isActive;
        /// <summary>
        /// Both flags start false, and Apply does not run until one of them changes, so until then
        /// the components keep the colors and sprite authored on the prefab.
        /// </summary>
        private bool _isHovering;

        /// <summary>Marca visual de REC activo. Actualiza aspecto inmediatamente.</summary>
        public void SetActive(bool isActive)
        {
            // There is no early return for an unchanged value; the visuals are reapplied every
            // time.
            _isActive = isActive;
            Apply();
        }

        // ─── IPointerEnter / IPointerExit ───

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHovering = true;
            Apply();
        }

        /// <summary>
        /// Hover is tracked even while the button is active, so calling SetActive(false) with the
        /// pointer still over it shows the hover look at once.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            _isHovering = false;
            Apply();
        }

        // ─── Aplicar estado visual ───

        private void Apply()
        {
            // ── Botón ──

            if (buttonImage != null)
            {
                // Every element uses the same priority, active over hover over normal, so hovering
                // an active button changes nothing visible.
                if (_isActive)
                    buttonImage.color = buttonActiveColor;
                else if (_isHovering)
                    buttonImage.color = buttonHoverColor;
                else
                    buttonImage.color = buttonNormalColor;
            }

            if (buttonOutline != null)
            {
                if (_isActive)
                    buttonOutline.effectColor = buttonActiveOutline;
                else if (_isHovering)
                    buttonOutline.effectColor = buttonHoverOutline;
                else
                    buttonOutline.effectColor = buttonNormalOutline;
            }

            // ── LED ──

            if (ledImage != null)
            {
                // Sprite: LD_Active_Sprite si activo, LD_Inactive_Sprite si no
                ledImage.sprite = _isActive ? ledActiveSprite : ledInactiveSprite;

                // For example, with active false and hovering true, the LED gets the inactive
                // sprite tinted ledHoverColor, which is red by default.
                if (_isActive)
                    ledImage.color = ledActiveColor;
                else if (_isHovering)
                    ledImage.color = ledHoverColor;
                else
                    ledImage.color = ledNormalColor;
            }

            if (ledOutline != null)
            {
                if (_isActive)
                    ledOutline.effectColor = ledActiveOutline;
                else if (_isHovering)
                    ledOutline.effectColor = ledHoverOutline;
                else
                    ledOutline.effectColor = ledNormalOutline;
            }

            // ── Texto ──

            if (label != null)
            {
                if (_isActive)
                    label.color = textActiveColor;
                else if (_isHovering)
                    label.color = textHoverColor;
                else
                    label.color = textNormalColor;

                // Bold marks only the active state, whatever the hover flag; inactive labels are
                // set back to Normal, overwriting any style authored on the prefab.
                label.fontStyle = _isActive ? FontStyles.Bold : FontStyles.Normal;
            }
        }
    }
}
