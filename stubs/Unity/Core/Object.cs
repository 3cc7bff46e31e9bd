// Stand-in for the engine's UnityEngine.Object: names, instance ids, destruction that compares equal to null, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int nextId = 1;
        private readonly int instanceId = nextId++;
        internal bool destroyed;

        private string objectName = "";
        /// <summary>A component's name is its GameObject's name, as in the engine.</summary>
        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : objectName;
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0f) { FrameClock.Schedule(t, () => DestroyImmediate(obj)); return; }
            FrameClock.EndOfFrame(() => DestroyImmediate(obj));
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// This stub ignores allowDestroyingAssets, so an asset is destroyed like any other object.
        /// Unity refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!obj) return;
            obj.OnDestroyObject();
        }

        internal virtual void OnDestroyObject() => destroyed = true;

        /// <summary>
        /// This does nothing in this stub. In Unity it moves the object's root into a separate
        /// scene so that it survives later scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        /// <summary>
        /// The sort mode is ignored in this stub, so results come in scan order. Unity sorts them
        /// by instance ID when InstanceID is passed.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object => FindObjectsOfType<T>(false);
        /// <summary>
        /// The sort mode is ignored here too. Only the inactive choice is passed on.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode mode) where T : Object => FindObjectsOfType<T>(inactive == FindObjectsInactive.Include);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go || go.InAsset || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (var c in go.components)
                    if (c && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Clone(original, parent, null, null, instantiateInWorldSpace);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation, true);
        public static Object Instantiate(Object original) => Clone(original, null, null, null, false);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, null, null, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, position, rotation, true);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, position, rotation, true);

        private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.ResetIdentity();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = sourceGo.CloneHierarchy(map);
            clone.name = sourceGo.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
                if (worldSpace) { clone.transform.position = sourceGo.transform.position; clone.transform.rotation = sourceGo.transform.rotation; }
            }
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) RemapReferences(c, map);
            clone.AwakeHierarchy();
            return original is GameObject ? clone : map[original];
        }

        internal void ResetIdentity() => typeof(Object).GetField(nameof(instanceId), BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, nextId++);

        private static bool IsSerializedClass(Type t) => t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        private static object CopySerialized(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            RemapReferences(copy, map);
            return copy;
        }

        private static void RemapReferences(object target, Dictionary<Object, Object> map)
        {
            for (var t = target.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly && field.FieldType.IsValueType) continue;
                    var value = field.GetValue(target);
                    if (value is Object o) { if (map.TryGetValue(o, out var mapped)) field.SetValue(target, mapped); }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType()))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                        field.SetValue(target, copy);
                    }
                    else if (value is IList list && field.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                        field.SetValue(target, copy);
                    }
                    // An event's listeners added at run time are not serialized: the copy starts with none of its own,
                    // and with the saved ones pointed at the copy's objects.
                    else if (value is Events.UnityEventBase events)
                    {
                        var copy = (Events.UnityEventBase)Activator.CreateInstance(value.GetType());
                        copy.persistentCalls.AddRange(events.persistentCalls.Select(c => (c.target is Object t && map.TryGetValue(t, out var m) ? m : c.target, c.method)));
                        field.SetValue(target, copy);
                    }
                    // Serialized plain classes (alone or in a list) are copied with the object, their references remapped like its own.
                    else if (value is IList items && field.FieldType.IsGenericType && IsSerializedClass(field.FieldType.GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (var e in items) copy.Add(CopySerialized(e, map));
                        field.SetValue(target, copy);
                    }
                    else if (value != null && !(value is IEnumerable) && IsSerializedClass(value.GetType())) field.SetValue(target, CopySerialized(value, map));
                }
            }
        }
    }

    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            LifeCycle.Call(so, "Awake");
            LifeCycle.Call(so, "OnEnable");
            return so;
        }
    }
}
