/*
 * Binds a menu scene to the persistent MenuFlowController. On Awake it registers the context and
 * UI references set in the inspector, and on destruction it unregisters itself.
 */
#nullable enable

using NORDERIA.Bootstrap;
using UnityEngine;

namespace NORDERIA.Menu
{
    /// <summary>
    /// Único componente necesario en cada escena de menú.
    /// Al despertar, registra sus referencias en MenuFlowController (AppRoot).
    /// </summary>
    public sealed class MenuSceneBinder : MonoBehaviour
    {
        [SerializeField] MenuContext context;
        [SerializeField] OthersPanelController? othersPanel;
        [SerializeField] ConfirmationPopupController? confirmationPopup;
        [SerializeField] NORDERIA.Friends.UI.FriendsPopupController? friendsPopup;
        [SerializeField] NORDERIA.UI.ToastView? toast;

        void Awake()
        {
            // Without AppRoot the scene only logs a warning, and no menu navigation or Esc
            // handling is wired to it.
            if (!AppRoot.Exists)
            {
                Debug.LogWarning($"[MenuSceneBinder] No hay AppRoot en '{gameObject.scene.name}'.");
                return;
            }

            AppRoot.Instance.MenuFlow.RegisterScene(
                this, context, othersPanel, confirmationPopup, friendsPopup, toast);
        }

        void OnDestroy()
        {
            // MenuFlowController ignores this call if another binder has registered since.
            if (!AppRoot.Exists) return;
            AppRoot.Instance.MenuFlow.UnregisterScene(this);
        }
    }
}
