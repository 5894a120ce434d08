// Stand-in for the Unity engine (written for NORDERIA, not Unity's code): the keyboard of the
// Input System and scene loading. A host presses a key with StandInHost.PressKey.
using System;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public sealed class KeyControl
    {
        public bool wasPressedThisFrame => StandInHost.pressed.Contains(this);
    }
}

namespace UnityEngine.InputSystem
{
    public sealed class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl escapeKey { get; } = new KeyControl();
        public KeyControl enterKey { get; } = new KeyControl();
        public KeyControl numpadEnterKey { get; } = new KeyControl();
        public KeyControl spaceKey { get; } = new KeyControl();
        public KeyControl f5Key { get; } = new KeyControl();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public readonly struct Scene
    {
        internal Scene(string name) => this.name = name;

        public string name { get; }
    }

    public static class SceneManager
    {
        static string activeScene = "";
        static string pendingScene;

        /// <summary>Raised when a load takes effect; the host builds the scene there.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(activeScene);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pendingScene = sceneName;

        internal static void FinishLoad()
        {
            if (pendingScene == null) return;
            foreach (var root in StandInHost.roots.Where(r => !r.keepOnLoad).ToList()) StandInHost.DestroyNow(root);
            activeScene = pendingScene;
            pendingScene = null;
            sceneLoaded?.Invoke(new Scene(activeScene), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            activeScene = "";
            pendingScene = null;
            sceneLoaded = null;
        }
    }
}
