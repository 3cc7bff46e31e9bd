// Stand-in for smaller engine pieces the parts touch: PlayerPrefs (kept in a file across runs), Resources, Gizmos, Input, GUI types and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }

        /// <summary>Forgets what was read, so the next read comes from the file (as after a restart).</summary>
        public static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>
        /// Each setter and delete here writes the whole file at once through Save; Unity keeps
        /// changes in memory and writes them only when Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetFloat(string key, float value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); Save(); }
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfType(type, true);
        /// <summary>
        /// This stub always gives null, whatever the path; Unity loads the asset at that path from
        /// a Resources folder.
        /// </summary>
        public static T Load<T>(string path) where T : Object => null;
        /// <summary>The loaded assets of that type (those of the loaded bundles).</summary>
        public static T[] LoadAll<T>(string path) where T : Object => AssetBundle.GetAllLoadedAssetBundles().SelectMany(b => b.LoadAllAssets<T>()).ToArray();
        /// <summary>
        /// This stub does nothing and returns nothing, where Unity starts unloading unused assets
        /// and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// The draw calls here draw nothing; Unity draws these shapes in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>What the events share: the listeners saved with the object (a target and its method's name), run before those added at run time.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method)> persistentCalls = new List<(Object target, string method)>();
        public int GetPersistentEventCount() => persistentCalls.Count;

        /// <summary>A saved listener's method taking the event's arguments gets them; one taking none is called bare.</summary>
        protected void InvokePersistent(Type[] types, params object[] args)
        {
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            foreach (var (target, name) in persistentCalls.ToArray())
            {
                if (!target) continue;
                var method = target.GetType().GetMethod(name, flags, null, types, null) ?? target.GetType().GetMethod(name, flags, null, Type.EmptyTypes, null);
                method?.Invoke(target, System.Reflection.BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { InvokePersistent(Type.EmptyTypes); foreach (var l in listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { InvokePersistent(new[] { typeof(T0) }, arg0); foreach (var l in listeners.ToArray()) l(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(new[] { typeof(T0), typeof(T1) }, arg0, arg1); foreach (var l in listeners.ToArray()) l(arg0, arg1); }
    }
}
