// Stand-in for the game engine's platform services (UnityEngine): application, saved preferences,
// device information, logging, sound, physics bodies, particles, materials and editor attributes.
// Nothing is rendered or simulated: sounds, particles and opened pages are logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// The folder named by GAME_DATA_DIR, by default ./save.
        /// </summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.GetFullPath("save");

        public static void OpenURL(string url) => Debug.Log("open " + url);
    }

    /// <summary>
    /// Kept as JSON in prefs.json in the data folder, written on every Set.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static string GetString(string key) => Prefs.TryGetValue(key, out var value) ? value : "";

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs));
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        public static string deviceName => Environment.MachineName;

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;

        /// <summary>
        /// A disabled source, or one on an inactive object, plays nothing.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (enabled && gameObject.activeInHierarchy)
            {
                Debug.Log("sound " + clip.name);
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }

    public enum ForceMode
    {
        Impulse = 1,
    }

    /// <summary>
    /// No simulation: an impulse only adds to the velocity, with a mass of 1.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// A contact, made by the host.
    /// </summary>
    public class Collision
    {
        public GameObject gameObject;
    }

    public class ParticleSystem : Component
    {
        public void Play() => Debug.Log("particles " + name);
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Sprite : Object
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}
