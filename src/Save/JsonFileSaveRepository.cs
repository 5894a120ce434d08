/*
 * Implements ISaveRepository on the local file system, mapping each key to a .json file under a
 * root folder. Every operation builds its path through GetPath and catches any exception, logging
 * it and returning a failure value (false or null) instead of throwing. Write creates missing
 * folders first, so nested keys such as per-friend slot keys work on the first save.
 */
using System;
using System.IO;
using UnityEngine;

namespace NORDERIA.Save
{
    public sealed class JsonFileSaveRepository : ISaveRepository
    {
        private readonly string _rootPath;

        public JsonFileSaveRepository(string rootPath)
        {
            _rootPath = rootPath;
        }

        public bool Exists(string key)
        {
            try
            {
                return File.Exists(GetPath(key));
            }
            catch (Exception ex)
            {
                Debug.LogError($"[SaveRepo] Exists('{key}') falló: {ex.Message}");
                return false;
            }
        }

        public string Read(string key)
        {
            try
            {
                string path = GetPath(key);
                // Callers get null both for a missing file and for a read failure.
                if (!File.Exists(path))
                    return null;
                return File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                Debug.LogError($"[SaveRepo] Read('{key}') falló: {ex.Message}");
                return null;
            }
        }

        public bool Write(string key, string content)
        {
            try
            {
                string path = GetPath(key);
                string dir = Path.GetDirectoryName(path);

                // Skips folder creation when the path has no directory part or the folder already
                // exists.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                File.WriteAllText(path, content);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[SaveRepo] Write('{key}') falló: {ex.Message}");
                return false;
            }
        }

        public bool Delete(string key)
        {
            try
            {
                string path = GetPath(key);
                // Deleting a key that has no file counts as success, so repeated deletes return
                // true.
                if (!File.Exists(path))
                    return true;
                File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[SaveRepo] Delete('{key}') falló: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Keys carry no extension: ".json" is appended, so "defaultSettings" becomes
        /// &lt;root&gt;/defaultSettings.json.
        /// </summary>
        private string GetPath(string key) => Path.Combine(_rootPath, $"{key}.json");
    }
}
