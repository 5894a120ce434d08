#nullable enable

using TMPro;
using UnityEngine;

namespace NORDERIA.UI
{
    /// <summary>
    /// Aviso breve en pantalla. Lo registra MenuSceneBinder y se usa vía
    /// AppRoot.Instance.MenuFlow.Toast; se oculta solo al acabar su tiempo.
    /// </summary>
    public sealed class ToastView : MonoBehaviour
    {
        [Header("Referencias UI")]
        [SerializeField] GameObject root = null!;
        [SerializeField] TMP_Text messageText = null!;

        [Header("Duración")]
        [SerializeField] float defaultSeconds = 2f;

        float _remaining;

        void Update()
        {
            if (_remaining <= 0f) return;

            _remaining -= Time.unscaledDeltaTime;
            if (_remaining <= 0f) HideImmediate();
        }

        /// <summary>Muestra el texto; con seconds &lt;= 0 usa la duración por defecto.</summary>
        public void Show(string text, float seconds)
        {
            if (messageText != null) messageText.text = text;
            if (root != null) root.SetActive(true);
            _remaining = seconds > 0f ? seconds : defaultSeconds;
        }

        public void HideImmediate()
        {
            _remaining = 0f;
            if (root != null) root.SetActive(false);
        }
    }
}
