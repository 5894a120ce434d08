/*
 * Persistent singleton that, on Awake, loads message data and game config from Resources, then
 * adds the menu flow, save, friends and debug save hotkey components to its own GameObject. Save
 * is initialized before Friends, which receives it with the messages. Other code reaches these
 * through the static Instance.
 */
using UnityEngine;

// ================================
// AppRoot Sistema principal de juego.
// ================================

namespace NORDERIA.Bootstrap
{
	public sealed class AppRoot : MonoBehaviour
	{
		public static AppRoot Instance { get; private set; }
		public static bool Exists => Instance != null;

		public NORDERIA.Menu.MenuFlowController MenuFlow { get; private set; }
		public NORDERIA.Save.SaveService Save { get; private set; }
		public NORDERIA.Friends.FriendsService Friends { get; private set; }

		public NORDERIA.Messages.MessagesData Messages { get; private set; }
		public NORDERIA.Config.GameConfig Config { get; private set; }

		private void Awake()
		{
			// A duplicate destroys its whole GameObject and returns before any setup, so only the
			// first instance builds the services.
			if (Instance != null && Instance != this) { Destroy(gameObject); return; }
			Instance = this;
			DontDestroyOnLoad(gameObject);

			// ---- Cargar MessagesData ----
			Messages = Resources.Load<NORDERIA.Messages.MessagesData>("MessagesData");
			// A missing asset only logs a warning; Messages stays null and is still passed to
			// Friends.
			if (Messages == null)
			{
				Debug.LogWarning("[AppRoot] MessagesData no encontrado.");
			}

			// ---- Cargar GameConfig ----
			Config = Resources.Load<NORDERIA.Config.GameConfig>("GameConfig");
			if (Config == null)
			{
				Debug.LogWarning("[AppRoot] GameConfig no encontrado.");
			}

			// ---- Menu flow ----
			MenuFlow = gameObject.AddComponent<NORDERIA.Menu.MenuFlowController>();

			// ---- Sistema de guardado (JSON en persistentDataPath) ----
			Save = gameObject.AddComponent<NORDERIA.Save.SaveService>();
			var repo = new NORDERIA.Save.JsonFileSaveRepository(Application.persistentDataPath);
			Save.Initialize(repo);

			// ---- Motor de amigos ----
			Friends = gameObject.AddComponent<NORDERIA.Friends.FriendsService>();
			// Save was initialized just above, so Friends gets a ready repository-backed service.
			Friends.Initialize(Save, Messages);

			// ---- Hotkeys de debug para guardado ----
			gameObject.AddComponent<NORDERIA.Save.SaveHotkeysHandler>();
		}

		private void OnDestroy()
		{
			// Only the live instance clears the static reference, so destroying a duplicate leaves
			// it intact.
			if (Instance == this) Instance = null;
		}
	}
}
