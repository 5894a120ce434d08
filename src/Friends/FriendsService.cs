using System;
using System.Collections.Generic;
using UnityEngine;
using NORDERIA.Messages;
using NORDERIA.Save;

namespace NORDERIA.Friends
{
    /// <summary>
    /// Servicio centralizado de gestión de amigos: lee y persiste el array "friends" y
    /// "activeFriendId" de defaultSettings.json, expone los eventos de cambio y gestiona
    /// el slot de guardado activo de cada amigo.
    /// </summary>
    public sealed class FriendsService : MonoBehaviour
    {
        /// <summary>
        /// Enforced only when creating; profiles loaded from disk are not capped.
        /// </summary>
        public const int MaxFriends = 4;

        public event Action OnFriendsChanged;
        public event Action OnActiveFriendChanged;
        public event Action OnActiveSaveSlotChanged;

        public IReadOnlyList<FriendProfileData> Friends => _friends;
        public string ActiveFriendId => _activeFriendId;
        public bool IsReady { get; private set; }

        public int ActiveSaveSlot
        {
            get
            {
                var active = GetActiveFriend();

                return active == null ? 0 : active.activeSaveSlot;
            }
        }

        private readonly List<FriendProfileData> _friends = new();

        private SaveService _save;
        private MessagesData _messages;
        private string _activeFriendId = "";

        public void Initialize(SaveService save, MessagesData messages)
        {
            _save = save;
            _messages = messages;

            // When the save service is not ready, no data is loaded and the list stays as it was,
            // so every operation that relies on _save must not run before a successful Initialize.
            IsReady = (_save != null) && _save.IsReady;
            if (!IsReady)
            {
                Debug.LogError("[FriendsService] SaveService no listo.");

                return;
            }

            Load();
        }

        /// <summary>
        /// Lee el array "friends" y "activeFriendId" de defaultSettings.json.
        /// </summary>
        private void Load()
        {
            // Reset previo (permite re-Initialize tras un wipe / reset de carpeta).
            _friends.Clear();
            _activeFriendId = "";

            if (!_save.ExistsDefaultSettings())
            {
                // Arranque limpio: no se crea nada hasta el primer TryCreateFriend.
                // Los campos "activeFriendId" y "friends" se materializan en el primer Persist().
                return;
            }

            DefaultSettings data;
            if (!_save.TryLoadDefaultSettings(out data) || data == null)
            {
                Debug.LogError("[FriendsService] No se pudo cargar defaultSettings.");

                return;
            }

            // The stored list is added as is, so null entries and duplicate ids are kept; several
            // lookups below dereference entries without checking for null.
            if (data.friends != null) _friends.AddRange(data.friends);

            // An active id pointing to no profile is kept, and GetActiveFriend then returns null,
            // which makes ActiveSaveSlot 0.
            _activeFriendId = data.activeFriendId ?? "";

            // El "slot activo" solo se mueve por SetActiveSaveSlot y por el cascade del Delete.
            // En el arranque nos limitamos a corregir valores inválidos.
            var correctedAny = false;
            for (var i = 0; i < _friends.Count; i++)
            {
                var f = _friends[i];
                if (f == null) continue;

                if (!SavePaths.IsValidSlot(f.activeSaveSlot))
                {
                    Debug.LogWarning(
                        $"[FriendsService] activeSaveSlot inválido ({f.activeSaveSlot}) " +
                        $"en amigo '{f.friendId}'. Corregido a 1.");

                    f.activeSaveSlot = 1;
                    correctedAny = true;
                }
            }

            // Corrections are written back once after the loop, not for each friend.
            if (correctedAny) Persist();
        }

        #region CRUD

        public bool TryCreateFriend(string displayName, out string errorMessage)
        {
            errorMessage = null;

            // The count is checked before the name, so a full list reports "max reached" even for
            // an invalid name.
            if (_friends.Count >= MaxFriends)
            {
                errorMessage = _messages != null ? _messages.friendMaxReached : "Máximo alcanzado.";

                return false;
            }

            var code = FriendNameValidator.Validate(displayName, out var trimmed);
            if (code != FriendNameValidator.ValidationCode.Ok)
            {
                errorMessage = CodeToMessage(code);

                return false;
            }

            foreach (var existing in _friends)
            {
                if (!FriendNameValidator.NamesAreEqual(existing.displayName, trimmed)) continue;

                errorMessage = _messages != null ? _messages.friendDuplicateName : "Duplicado.";

                return false;
            }

            var newProfile = new FriendProfileData
            {
                friendId = FriendIdGenerator.Generate(trimmed),
                displayName = trimmed,
                createdAt = DateTime.UtcNow.ToString("o"),
                activeSaveSlot = 1
            };

            // The profile is added before it may be made active, so the first created friend
            // becomes active automatically.
            _friends.Add(newProfile);

            var activeChanged = false;
            if (string.IsNullOrEmpty(_activeFriendId))
            {
                _activeFriendId = newProfile.friendId;
                activeChanged = true;
            }

            // Persist runs before the events fire, so listeners that reload from disk see the new
            // state. A save failure is only logged; the in-memory change and the true result
            // stand.
            Persist();
            OnFriendsChanged?.Invoke();
            if (activeChanged) OnActiveFriendChanged?.Invoke();

            return true;
        }

        public bool TryDeleteFriend(string friendId)
        {
            var idx = _friends.FindIndex(f => f.friendId == friendId);
            if (idx < 0) return false;

            var wasActive = _activeFriendId == friendId;
            _friends.RemoveAt(idx);

            if (wasActive)
            {
                // When the active friend is removed, the first remaining friend in list order
                // takes over. That friend's save slot files are not deleted here.
                _activeFriendId = _friends.Count > 0 ? _friends[0].friendId : "";
            }

            Persist();
            OnFriendsChanged?.Invoke();
            if (wasActive) OnActiveFriendChanged?.Invoke();

            return true;
        }

        public bool TrySetActiveFriend(string friendId)
        {
            var idx = _friends.FindIndex(f => f.friendId == friendId);
            if (idx < 0) return false;

            // Reselecting the current friend succeeds without writing or raising events.
            if (_activeFriendId == friendId) return true;

            _activeFriendId = friendId;
            Persist();
            OnActiveFriendChanged?.Invoke();

            return true;
        }

        public bool TryRenameFriend(string friendId, string newName, out string errorMessage)
        {
            errorMessage = null;

            var idx = _friends.FindIndex(f => f.friendId == friendId);
            if (idx < 0)
            {
                errorMessage = _messages != null ? _messages.friendNotFound : "No encontrado.";

                return false;
            }

            var code = FriendNameValidator.Validate(newName, out var trimmed);
            if (code != FriendNameValidator.ValidationCode.Ok)
            {
                errorMessage = CodeToMessage(code);

                return false;
            }

            // Duplicado: comparar contra otros amigos (excluyendo el que se está renombrando).
            for (var i = 0; i < _friends.Count; i++)
            {
                if (i == idx) continue;
                if (!FriendNameValidator.NamesAreEqual(_friends[i].displayName, trimmed)) continue;

                errorMessage = _messages != null ? _messages.friendDuplicateName : "Duplicado.";

                return false;
            }

            // The friendId is kept on rename, so the slug may no longer match the display name.
            _friends[idx].displayName = trimmed;
            Persist();
            OnFriendsChanged?.Invoke();

            return true;
        }

        #endregion

        #region Save Slots

        /// <summary>
        /// Indica si existe data de guardado en el slot indicado del amigo activo.
        /// </summary>
        public bool HasSlotData(int slotNumber)
        {
            var active = GetActiveFriend();
            if (active == null || !SavePaths.IsValidSlot(slotNumber)) return false;

            return _save.ExistsSlot(active.friendId, slotNumber);
        }

        /// <summary>
        /// Fija el slot activo del amigo actual y emite OnActiveSaveSlotChanged.
        /// No crea ficheros.
        /// </summary>
        public bool TrySetActiveSaveSlot(int slotNumber, out string errorMessage)
        {
            errorMessage = null;

            var active = GetActiveFriend();
            if (active == null)
            {
                errorMessage = "No hay amigo activo.";

                return false;
            }

            if (!SavePaths.IsValidSlot(slotNumber))
            {
                errorMessage = "Número de slot inválido (1-3).";

                return false;
            }

            // Returning early on the same slot avoids a redundant write and event.
            if (active.activeSaveSlot == slotNumber) return true;

            active.activeSaveSlot = slotNumber;
            Persist();
            OnActiveSaveSlotChanged?.Invoke();

            return true;
        }

        /// <summary>
        /// Borra los ficheros del slot indicado del amigo activo vía SaveService.
        /// Si era el slot activo y no queda otro slot con data, lo resetea a 1.
        /// </summary>
        public bool TryDeleteSlot(int slotNumber, out string errorMessage)
        {
            errorMessage = null;

            var active = GetActiveFriend();
            if (active == null)
            {
                errorMessage = "No hay amigo activo.";

                return false;
            }

            if (!SavePaths.IsValidSlot(slotNumber))
            {
                errorMessage = "Número de slot inválido (1-3).";

                return false;
            }

            // If the file deletion fails, the active slot and settings stay untouched.
            if (!_save.TryDeleteSlot(active.friendId, slotNumber))
            {
                errorMessage = "No se pudo borrar el slot.";

                return false;
            }

            // Decisión del slot activo tras el delete:
            //   - Si se borró un slot distinto al activo → activo no se toca.
            //   - Si se borró el activo:
            //       - Sigue habiendo al menos otro slot con data → el activo apunta a un slot vacío.
            //       - No queda otro slot con data → resetear activo a 1.
            var wasActive = active.activeSaveSlot == slotNumber;

            var activeChanged = false;
            // When other slots still hold data, the active slot is left pointing at the now-empty
            // slot; otherwise it is reset to 1, even if 1 was the deleted slot.
            if (wasActive && !HasAnyOtherSlotData(active.friendId, slotNumber))
            {
                active.activeSaveSlot = 1;
                activeChanged = true;
            }

            // Persist runs even when nothing changed in the settings.
            Persist();
            if (activeChanged) OnActiveSaveSlotChanged?.Invoke();

            return true;
        }

        private FriendProfileData GetActiveFriend()
        {
            return _friends.Find(f => f.friendId == _activeFriendId);
        }

        /// <summary>
        /// ¿Existe alguna data en algún slot distinto al excluido? Usado tras borrar el activo
        /// para decidir si se resetea el slot activo.
        /// </summary>
        private bool HasAnyOtherSlotData(string friendId, int excludedSlotNumber)
        {
            for (var s = 1; s <= SavePaths.MaxSaveSlots; s++)
            {
                if (s == excludedSlotNumber) continue;
                if (_save.ExistsSlot(friendId, s)) return true;
            }

            return false;
        }

        #endregion

        #region Internals

        private string CodeToMessage(FriendNameValidator.ValidationCode code)
        {
            // Without messages, the enum name, such as "TooLong", is shown as the error text.
            if (_messages == null) return code.ToString();

            switch (code)
            {
                case FriendNameValidator.ValidationCode.Empty:
                    return _messages.friendEmptyName;

                case FriendNameValidator.ValidationCode.TooLong:
                    return _messages.friendTooLongName;

                case FriendNameValidator.ValidationCode.ForbiddenChars:
                    return _messages.friendForbiddenChars;

                default:
                    return code.ToString();
            }
        }

        private void Persist()
        {
            // A copy of the list is stored, but the profile objects inside it are shared with the
            // in-memory list.
            var data = new DefaultSettings
            {
                settingsVersion = 1,
                friends = new List<FriendProfileData>(_friends),
                activeFriendId = _activeFriendId
            };

            if (!_save.TrySaveDefaultSettings(data))
            {
                Debug.LogError("[FriendsService] Fallo al persistir.");
            }
        }

        #endregion
    }
}
