// Stand-in for the Unity engine (written for NORDERIA, not Unity's code): attributes, Color,
// Debug, Random, Time, Application, Resources and JsonUtility.
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>Log lines go to standard error, apart from what a host prints.</summary>
    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        /// <summary>Every frame of the stand-in lasts the same fixed step.</summary>
        public static float unscaledDeltaTime => StandInHost.FrameSeconds;
    }

    public static class Application
    {
        /// <summary>The setting that says where save files go.</summary>
        public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";

        public static event Action quitting;

        public static string persistentDataPath
            => Environment.GetEnvironmentVariable(PersistentDataPathVariable) is { Length: > 0 } path
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d");

        public static void Quit() => quitting?.Invoke();

        internal static void Reset() => quitting = null;
    }

    public static class Resources
    {
        /// <summary>Reads Resources/&lt;path&gt;.json beside the program; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? JsonUtility.FromJson<T>(File.ReadAllText(file)) : null;
        }
    }

    /// <summary>Hands on to System.Text.Json over public fields.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Compact = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        static readonly JsonSerializerOptions Pretty = new JsonSerializerOptions(Compact) { WriteIndented = true };

        public static string ToJson(object obj, bool prettyPrint)
            => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Compact);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Compact);
    }
}
