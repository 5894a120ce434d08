/*
 * Holds every text the player sees as fields of one ScriptableObject asset, so wording is edited
 * in the inspector rather than in code. The fields are plain public strings, grouped by Header
 * attributes per screen, and callers read them directly. Several fields are templates whose {0}
 * the save/load panel fills with string.Format. Field initializers are only the starting values of
 * a newly created asset. After that, the values stored in the asset take precedence.
 */
using UnityEngine;

namespace NORDERIA.Messages
{
    /// <summary>
    /// ScriptableObject global con TODOS los textos del juego.
    ///
    /// Se accede vía AppRoot.Messages.
    ///
    /// Uso:
    ///   var msgs = AppRoot.Instance.Messages;
    ///   label.text = msgs.mainMenuButtonFriends;
    /// </summary>
    [CreateAssetMenu(fileName = "MessagesData", menuName = "NORDERIA/Messages Data")]
    public sealed class MessagesData : ScriptableObject
    {
        // ═══════════════════════════════════════════════════════════
        // MainMenu
        // ═══════════════════════════════════════════════════════════

        [Header("MainMenu — Botones")]
        public string mainMenuButtonStart = "Iniciar";
        /// <summary>
        /// Unity matches serialized values by field name, so renaming any field here drops the text
        /// already stored for it in existing assets.
        /// </summary>
        public string mainMenuButtonFriends = "Amigos de Chaval";
        public string mainMenuButtonOthers = "Otros";
        public string mainMenuButtonExit = "Salir";

        /// <summary>
        /// These two texts repeat friendsNoneFeedback and friendsPresentFeedback word for word, but
        /// they are separate fields, so editing one leaves the other unchanged.
        /// </summary>
        [Header("MainMenu — Estado de amigos")]
        public string mainMenuFriendsNone = "Necesito, al menos, un amigo en esta vida...";
        public string mainMenuFriendsPresent = "Gracias a los amigos, que se cuentan con 1 mano";

        // ═══════════════════════════════════════════════════════════
        // Submenú: Amigos de Chaval (FriendsPopup)
        // ═══════════════════════════════════════════════════════════

        [Header("FriendsPopup — Título y botones")]
        public string friendsPopupTitle = "¿Qué amigos me ayudarán?";
        public string friendsPopupButtonEdit = "Editar";
        public string friendsPopupButtonApply = "Aplicar";

        /// <summary>
        /// These are display strings only; nothing in this class enforces the limits they quote (15
        /// characters, 4 friends), so changing a number here changes only the wording.
        /// </summary>
        [Header("FriendsPopup — Validación de nombre")]
        public string friendEmptyName = "Todos tenemos un nombre, por ejemplo, El Cartones";
        public string friendTooLongName = "El nombre no puede pasar de 15 caracteres.";
        public string friendForbiddenChars = "El nombre contiene caracteres no permitidos.";
        public string friendDuplicateName = "Ya existe un amigo con ese nombre.";
        public string friendMaxReached = "Máximo 4 amigos.";
        public string friendNotFound = "Amigo no encontrado.";
        public string friendServiceUnavailable = "FriendsService no disponible.";

        [Header("FriendsPopup — Feedback")]
        public string friendsNoneFeedback = "Necesito, al menos, un amigo en esta vida...";
        public string friendsPresentFeedback = "Gracias a los amigos, que se cuentan con 1 mano";

        // ═══════════════════════════════════════════════════════════
        // Submenú: Otros (Others)
        // ═══════════════════════════════════════════════════════════

        [Header("Others — Título y amigo activo")]
        public string othersTitle = "Otros";
        public string othersActiveFriendLabel = "Amigo activo:";

        [Header("Others — Pestañas")]
        public string othersTabOptions = "Opciones";
        public string othersTabSaveLoad = "Guardar/Cargar";
        public string othersTabAchievements = "Logros";
        public string othersTabCredits = "Créditos";

        [Header("Others — Botones inferiores")]
        public string othersButtonVolver = "Volver";
        public string othersButtonMenuStart = "Menú Start";

        // ═══════════════════════════════════════════════════════════
        // SaveLoadPanel (pestaña Guardar/Cargar)
        // ═══════════════════════════════════════════════════════════

        [Header("SaveLoad — Título y cassettes")]
        public string saveLoadTitle = "Selecciona Cassette:";
        /// <summary>
        /// SaveLoadPanelController.GetCassetteName picks these by slot number: slot 1 gives
        /// cassetteName1, up to slot 3. Any other slot number falls back to "Cassette N", built in
        /// code.
        /// </summary>
        public string cassetteName1 = "Cassette 1";
        public string cassetteName2 = "Cassette 2";
        public string cassetteName3 = "Cassette 3";

        /// <summary>
        /// SaveLoadPanelController.Refresh picks one of these per card. The current recording slot
        /// always shows cassetteStateActive, even when it holds data; other slots show Recorded
        /// when their metadata reports data, and Empty otherwise.
        /// </summary>
        [Header("SaveLoad — Estados de cassette")]
        public string cassetteStateActive = "Grabando...";
        public string cassetteStateRecorded = "Usado";
        public string cassetteStateEmpty = "Virgen";

        [Header("SaveLoad — Botones de acción")]
        public string saveLoadButtonSave = "Guardar";
        public string saveLoadButtonLoad = "Cargar";
        public string saveLoadButtonDelete = "Borrar";

        /// <summary>
        /// saveLoadNoSelection is shown when Save, Load or Delete is pressed while the selected
        /// slot is 0; the controller keeps its own literal copy as a fallback for when no asset
        /// exists.
        /// </summary>
        [Header("SaveLoad — Feedback")]
        public string saveLoadNoSelection = "Selecciona un cassette primero.";
        /// <summary>
        /// Shown instead of a confirmation popup when Load or Delete targets a slot that has no
        /// saved data.
        /// </summary>
        public string cassetteEmptyFeedback = "Esta cinta está virgen.";

        [Header("SaveLoad — Cambio de cassette activo (REC)")]
        public string confirmChangeRecordingTitle = "Cambiar cassette de grabado";
        public string confirmChangeRecordingMessage = "¿Cambiar cassette de grabado?";
        /// <summary>
        /// {0} receives the old active slot as an int, not as a cassette name, so with slot 2
        /// recording it reads "... (2)".
        /// </summary>
        public string confirmChangeRecordingSaveToggleLabel = "Guardar progreso en cassette actual ({0})";
        /// <summary>
        /// {0} receives the name from GetCassetteName, so switching to slot 3 shows "Grabando en
        /// Cassette 3" with the default texts.
        /// </summary>
        public string toastRecordingIn = "Grabando en {0}";

        [Header("SaveLoad — Grabar")]
        public string confirmSaveToCassetteTitle = "Grabar progreso";
        /// <summary>
        /// Both templates take the cassette name in {0}; the controller uses the "(activo)" variant
        /// only when the selected slot is the current recording slot.
        /// </summary>
        public string confirmSaveToCassetteMessage = "¿Grabar en {0}?";
        public string confirmSaveToActiveMessage = "¿Grabar en {0} (activo)?";
        /// <summary>
        /// Appended straight onto the formatted message when the slot already has data; the leading
        /// newline is what puts it on its own line.
        /// </summary>
        public string confirmSaveOverwriteSuffix = "\n(Se sobrescribirá)";

        [Header("SaveLoad — Cargar")]
        public string confirmLoadFromCassetteTitle = "Cargar progreso";
        public string confirmLoadFromCassetteMessage = "¿Cargar progreso de {0}?";
        public string confirmLoadLastTitle = "Cargar último progreso";
        public string confirmLoadLastMessage = "¿Cargar último progreso grabado?";
        /// <summary>
        /// Appended to every in-game load confirmation, whether the message came from
        /// confirmLoadLastMessage or the formatted cassette message.
        /// </summary>
        public string confirmLoadWarning = "\nPerderás tu progreso actual";

        [Header("SaveLoad — Borrar")]
        public string confirmDeleteTitle = "Borrar cassette";
        /// <summary>
        /// {0} is the cassette name, so slot 1 yields "Vas a borrar la Cassette 1 y empezar un
        /// nuevo progreso".
        /// </summary>
        public string confirmDeleteMessage = "Vas a borrar la {0} y empezar un nuevo progreso";

        // ═══════════════════════════════════════════════════════════
        // Popups de confirmación genéricos
        // ═══════════════════════════════════════════════════════════

        [Header("Popups — Confirmación genérica")]
        public string popupDefaultTitle = "Confirmación";
        public string popupDefaultMessage = "¿Estás seguro?";
        public string popupDefaultYesLabel = "Sí";
        public string popupDefaultNoLabel = "No";

        [Header("Popups — Exit")]
        public string exitTitle = "Salir del juego";
        public string exitMessage = "¿Seguro que quieres cerrar el juego?";

        [Header("Popups — Return to MainMenu")]
        public string returnToMainMenuTitle = "Volver al Menú Start";
        public string returnToMainMenuMessage = "¿Volver al Menú Start?";
        public string returnToMainMenuSaveToggleLabel = "Guardar progreso al volver al Menú Start";

        [Header("Popups — Borrar amigo")]
        public string deleteFriendTitle = "¿Seguro?";
        public string deleteFriendMessage = "Las amistades son eternas... pero se cuentan con los dedos de 1 mano.";

        // ═══════════════════════════════════════════════════════════
        // HUD
        // ═══════════════════════════════════════════════════════════

        [Header("HUD — Botones")]
        public string hudButtonPause = "Pausa";
        public string hudButtonBloc = "Bloc";
        public string hudButtonInventory = "Inventario";

        // ═══════════════════════════════════════════════════════════
        // Toasts globales
        // ═══════════════════════════════════════════════════════════

        [Header("HUD — Toasts")]
        public string saveSuccessMessage = "Partida guardada";
        public string saveFailMessage = "No se pudo guardar";
        public string saveCorruptedMessage = "No se pudo guardar (slot dañado)";
        /// <summary>
        /// Shown by SaveLoadPanelController.LoadSlot when TryLoadSlot fails or returns no data.
        /// </summary>
        public string loadFailMessage = "No se pudo cargar";

        public string saveLoadSaved = "Progreso guardado";
        public string saveLoadLoaded = "Cassette cargado";
        public string saveLoadDeleted = "Cassette borrado";
    }
}
