/*
 * Polls the keyboard each frame and, when F5 is pressed in a savable context, asks the save
 * service to auto-save the active friend's active slot with the current scene name. The outcome is
 * turned into a toast message by ShowToast, which is public and static, so it can be called
 * without a handler instance. CanSave blocks saving in the Bootstrap and MainMenu scenes and while
 * the menu flow reports another panel open.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using NORDERIA.Bootstrap;

namespace NORDERIA.Save
{
    public sealed class SaveHotkeysHandler : MonoBehaviour
    {
        private void Update()
        {
            // Keyboard.current is null when no keyboard device is present, so polling stops early.
            if (Keyboard.current == null)
                return;

            if (!Keyboard.current.f5Key.wasPressedThisFrame)
                return;

            if (!CanSave())
                return;

            var appRoot = AppRoot.Instance;
            // CanSave already checked AppRoot.Instance, but the save and friends services can
            // still be missing.
            if (appRoot == null || appRoot.Save == null || appRoot.Friends == null)
                return;

            string friendId = appRoot.Friends.ActiveFriendId;
            int slotNumber = appRoot.Friends.ActiveSaveSlot;
            string currentScene = SceneManager.GetActiveScene().name;

            SaveResult result = appRoot.Save.RequestAutoSave(friendId, slotNumber, currentScene);
            ShowToast(appRoot, result);
        }

        public static void ShowToast(AppRoot appRoot, SaveResult result)
        {
            if (appRoot == null || appRoot.MenuFlow == null)
                return;

            var toast = appRoot.MenuFlow.Toast;
            if (toast == null)
            {
                Debug.LogWarning("[SaveHotkeysHandler] Toast no asignado en el MenuSceneBinder de la escena. No se muestra feedback de guardado.");
                return;
            }

            var messages = appRoot.Messages;
            if (messages == null)
            {
                Debug.LogWarning("[SaveHotkeysHandler] MessagesData no disponible. No se puede componer el mensaje del toast.");
                return;
            }

            // Success and SlotCorrupted have dedicated messages; every other result uses the fail
            // message.
            string msg = result switch
            {
                SaveResult.Success => messages.saveSuccessMessage,
                SaveResult.SlotCorrupted => messages.saveCorruptedMessage,
                _ => messages.saveFailMessage
            };

            // An empty or null configured message for that result shows no toast.
            if (!string.IsNullOrEmpty(msg))
                toast.Show(msg, -1f);
        }

        public bool CanSave()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            if (sceneName == "Bootstrap" || sceneName == "MainMenu")
                return false;

            var appRoot = AppRoot.Instance;
            if (appRoot == null)
                return false;

            if (appRoot.MenuFlow != null && appRoot.MenuFlow.IsOthersOpen)
                return false;

            return true;
        }
    }
}
