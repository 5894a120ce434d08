/*
 * Unity component that turns save records into JSON and stores them through an injected
 * ISaveRepository. Initialize must be called with a non-null repository first; until then IsReady
 * is false and calls return false, empty metadata or Failed. It handles one shared default
 * settings record and per-friend slot records, checking friend id and slot range before each
 * access. RequestAutoSave combines ExistsSlot, TryLoadSlot and TrySaveSlot: it creates a new slot
 * record, or reloads the existing one and updates only its scene, and reports unreadable slots
 * separately from write failures.
 */
using System;
using UnityEngine;

namespace NORDERIA.Save
{
    public sealed class SaveService : MonoBehaviour
    {
        /// <summary>
        /// Stamped on every settings write; loaded files with a lower version are only warned
        /// about, not migrated.
        /// </summary>
        private const int CurrentSettingsVersion = 1;
        private const int CurrentSlotVersion = 1;

        private ISaveRepository _repository;

        public bool IsReady { get; private set; }

        public void Initialize(ISaveRepository repository)
        {
            _repository = repository;
            // Passing null leaves the service not ready, so every guarded method short-circuits.
            IsReady = _repository != null;
        }

        public bool ExistsDefaultSettings()
            => IsReady && _repository.Exists(SavePaths.DefaultSettingsKey());

        public bool TryLoadDefaultSettings(out DefaultSettings settings)
        {
            settings = null;
            if (!IsReady)
            {
                Debug.LogError("[SaveService] No inicializado.");
                return false;
            }

            // No settings file yet is not an error: a fresh default record is returned with true,
            // but nothing is written.
            if (!_repository.Exists(SavePaths.DefaultSettingsKey()))
            {
                settings = CreateDefaultSettings();
                return true;
            }

            string json = _repository.Read(SavePaths.DefaultSettingsKey());
            // A file that exists but reads as null or empty reports false, unlike the missing-file
            // case.
            if (string.IsNullOrEmpty(json))
                return false;

            try
            {
                // Malformed JSON throws here and is caught below as corruption.
                settings = JsonUtility.FromJson<DefaultSettings>(json);
                if (settings == null)
                    return false;
                if (settings.settingsVersion < CurrentSettingsVersion)
                    Debug.LogWarning($"[SaveService] settingsVersion {settings.settingsVersion} < {CurrentSettingsVersion}.");
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[SaveService] JSON corrupto (defaultSettings): {ex.Message}");
                return false;
            }
        }

        public bool TrySaveDefaultSettings(DefaultSettings settings)
        {
            if (!IsReady || settings == null)
                return false;
            // The version is overwritten on the caller's object before serializing, so the passed
            // instance is modified.
            settings.settingsVersion = CurrentSettingsVersion;
            // true requests pretty-printed JSON.
            string json = JsonUtility.ToJson(settings, true);
            return _repository.Write(SavePaths.DefaultSettingsKey(), json);
        }

        private static DefaultSettings CreateDefaultSettings() => new DefaultSettings
        {
            settingsVersion = CurrentSettingsVersion,
            friends = new System.Collections.Generic.List<FriendProfileData>(),
            activeFriendId = ""
        };

        // --- Cinta (Gestión de Cintas) --------------------------------------

        public bool IsValidSlot(int slotNumber) => SavePaths.IsValidSlot(slotNumber);

        /// <summary>Alias semántico: true si ya existe un save en el slot indicado.</summary>
        public bool HasSave(string friendId, int slotNumber)
            => ExistsSlot(friendId, slotNumber);

        /// <summary>
        /// True si existe el archivo del slot. Si el archivo está corrupto igualmente
        /// devuelve true y metadatos vacíos (GetMetadata usa TryLoadSlot que puede fallar).
        /// </summary>
        public bool ExistsSlot(string friendId, int slotNumber)
        {
            // Returns false for an unready service, empty friend id or slot outside 1..3 without
            // touching the repository.
            if (!IsReady || string.IsNullOrEmpty(friendId))
                return false;
            if (!SavePaths.IsValidSlot(slotNumber))
                return false;

            string key = SavePaths.FriendSlotKey(friendId, slotNumber);
            return _repository.Exists(key);
        }

        /// <summary>
        /// Metadatos del slot (solo lectura). hasData = existe el archivo físico;
        /// si el JSON falla, hasData sigue true con timestamp/escena vacíos (no crashea).
        /// </summary>
        public SaveSlotMetadata GetMetadata(string friendId, int slotNumber)
        {
            // Every early exit returns this object with hasData false and empty strings.
            var meta = new SaveSlotMetadata();
            if (!IsReady || string.IsNullOrEmpty(friendId))
                return meta;
            if (!SavePaths.IsValidSlot(slotNumber))
                return meta;

            string key = SavePaths.FriendSlotKey(friendId, slotNumber);
            if (!_repository.Exists(key))
            {
                meta.hasData = false;
                return meta;
            }

            // TryLoadSlot repeats the validation and existence checks, then parses; a parse
            // failure still counts as data because the file exists.
            if (TryLoadSlot(friendId, slotNumber, out SaveSlotData slot) && slot != null)
            {
                meta.hasData = true;
                // Null-coalescing keeps the metadata strings non-null even if the JSON holds
                // nulls.
                meta.timestamp = slot.timestamp ?? "";
                meta.currentScene = slot.currentScene ?? "";
            }
            else
            {
                meta.hasData = true;
                meta.timestamp = "";
                meta.currentScene = "";
            }

            return meta;
        }

        public bool TryLoadSlot(string friendId, int slotNumber, out SaveSlotData slot)
        {
            slot = null;
            if (!IsReady || string.IsNullOrEmpty(friendId))
                return false;
            if (!SavePaths.IsValidSlot(slotNumber))
                return false;

            string key = SavePaths.FriendSlotKey(friendId, slotNumber);
            if (!_repository.Exists(key))
                return false;

            string json = _repository.Read(key);
            if (string.IsNullOrEmpty(json))
                return false;

            try
            {
                var data = JsonUtility.FromJson<SaveSlotData>(json);
                if (data == null)
                    return false;
                // Older versions load anyway after a warning; newer versions pass silently.
                if (data.saveVersion < CurrentSlotVersion)
                    Debug.LogWarning($"[SaveService] saveVersion {data.saveVersion} < {CurrentSlotVersion} en {friendId}/{slotNumber}.");
                // slot is assigned only on success, so it stays null on every false return.
                slot = data;
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[SaveService] JSON corrupto (slot {friendId}/{slotNumber}): {ex.Message}");
                return false;
            }
        }

        public bool TrySaveSlot(SaveSlotData slot)
        {
            if (!IsReady || slot == null)
                return false;
            if (string.IsNullOrEmpty(slot.friendId))
                return false;
            if (!SavePaths.IsValidSlot(slot.slotNumber))
                return false;

            // Version and a UTC round-trip ("o") timestamp are stamped onto the caller's object
            // before writing, so each save refreshes the date shown in metadata.
            slot.saveVersion = CurrentSlotVersion;
            slot.timestamp = DateTime.UtcNow.ToString("o");
            string json = JsonUtility.ToJson(slot, true);
            // The target file comes from the slot's own friendId and slotNumber, so these fields
            // decide where it is written.
            return _repository.Write(SavePaths.FriendSlotKey(slot.friendId, slot.slotNumber), json);
        }

        public bool TryDeleteSlot(string friendId, int slotNumber)
        {
            if (!IsReady || string.IsNullOrEmpty(friendId))
                return false;
            if (!SavePaths.IsValidSlot(slotNumber))
                return false;

            string key = SavePaths.FriendSlotKey(friendId, slotNumber);
            // Deleting a slot with no file returns true, since the repository treats it as already
            // deleted.
            return _repository.Delete(key);
        }

        public SaveResult RequestAutoSave(string friendId, int slotNumber, string currentScene)
        {
            // Each invalid input maps to Failed, never to SlotCorrupted.
            if (!IsReady)
                return SaveResult.Failed;
            if (string.IsNullOrEmpty(friendId))
                return SaveResult.Failed;
            if (!SavePaths.IsValidSlot(slotNumber))
                return SaveResult.Failed;
            if (string.IsNullOrEmpty(currentScene))
                return SaveResult.Failed;

            SaveSlotData slot;
            // ExistsSlot repeats the checks above; here it only decides between creating and
            // updating.
            if (!ExistsSlot(friendId, slotNumber))
            {
                // saveId reuses the slot file name, for example slot_02 for slot 2.
                slot = new SaveSlotData
                {
                    saveId = SavePaths.FriendSlotFileName(slotNumber),
                    friendId = friendId,
                    slotNumber = slotNumber,
                    currentScene = currentScene,
                    gameState = new GameStateData()
                };
                if (!TrySaveSlot(slot))
                    return SaveResult.Failed;
                return SaveResult.Success;
            }

            // An existing file that cannot be parsed is left untouched and reported as
            // SlotCorrupted rather than overwritten.
            if (!TryLoadSlot(friendId, slotNumber, out slot) || slot == null)
                return SaveResult.SlotCorrupted;

            // Only the scene changes; the stored game state is written back as loaded.
            slot.currentScene = currentScene;

            if (!TrySaveSlot(slot))
                return SaveResult.Failed;

            return SaveResult.Success;
        }
    }
}
