// Stand-in for the engine's GameObject and Component: the object tree, components, activation and lookup by path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }

        private GameObject(string name, bool register)
        {
            this.name = name;
            scene = SceneManager.GetActiveScene();
            All.Add(this);
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
        }

        internal static GameObject CreateBare(string name) => new GameObject(name, true);

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws a UnityException when the tag
        /// is not defined in the project's tag settings.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A prefab loaded from a bundle: never live itself, only its copies are.</summary>
        internal bool isAsset;
        internal void MakeAsset() => isAsset = true;
        internal bool InAsset => transform.root.gameObject.isAsset;

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) PropagateActivation(isActive);
        }

        internal void PropagateActivation(bool nowActive)
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && b.enabled)
                {
                    if (nowActive) { LifeCycle.EnsureAwake(b); if (b.enabled) LifeCycle.Call(b, "OnEnable"); }
                    else { LifeCycle.Call(b, "OnDisable"); }
                }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.PropagateActivation(nowActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (activeInHierarchy) LifeCycle.Created(c);
            return c;
        }

        internal void AwakeHierarchy()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) LifeCycle.Created(c);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.AwakeHierarchy();
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => c && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => c && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            void Walk(GameObject go)
            {
                if (!includeInactive && !(go.InAsset ? go.activeSelf : go.activeInHierarchy)) return;
                result.AddRange(go.components.Where(c => c && type.IsInstanceOfType(c)));
                foreach (Transform child in go.transform.children) Walk(child.gameObject);
            }
            Walk(this);
            return result.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInParent(Type type) => GetComponentsInParent(type, false).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    result.AddRange(t.gameObject.components.Where(c => c && type.IsInstanceOfType(c)));
            return result.ToArray();
        }

        /// <summary>
        /// The options argument is ignored, so nothing is reported when no component has the
        /// method. Unity logs an error in that case under RequireReceiver, which is the default.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
                LifeCycle.Invoke(c, methodName, value);
        }

        /// <summary>
        /// The options argument is ignored here too, so a missing receiver goes unreported, unlike
        /// Unity under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>(true)) LifeCycle.Invoke(c, methodName, value);
        }

        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var go in All.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.gameObject.name == parts[i];
                }
                if (ok && (!rooted || t.parent == null)) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag that is not defined just matches nothing here. That gives an empty array, or null
        /// through FindGameObjectWithTag; Unity throws a UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => All.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        /// <summary>
        /// The colliders differ from Unity. Sphere and Capsule match, but Cylinder, Plane and Quad
        /// get a BoxCollider here, whereas Unity gives Cylinder a CapsuleCollider and gives Plane
        /// and Quad a MeshCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, true) { active = active, tag = tag, layer = layer, scene = SceneManager.GetActiveScene() };
            map[this] = copy;
            copy.transform.CopyLocalFrom(transform);
            map[transform] = copy.transform;
            foreach (var c in components)
            {
                if (c is Transform || !c) continue;
                var cc = c.CloneFor(copy);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                var childCopy = child.gameObject.CloneHierarchy(map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal override void OnDestroyObject()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.OnDestroyObject();
            bool wasActive = activeInHierarchy;
            var ownTransform = transform;
            foreach (var c in components.ToArray())
            {
                if (c is Transform) continue;
                if (c is Behaviour b && b.enabled && wasActive) LifeCycle.Call(b, "OnDisable");
                c.OnDestroyObject();
            }
            ownTransform.SetParent(null, false);
            ownTransform.destroyed = true;
            destroyed = true;
            All.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        internal virtual Component CloneFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.ResetIdentity();
            copy.gameObject = owner;
            copy.OnCloned();
            return copy;
        }

        internal virtual void OnCloned() { }

        internal override void OnDestroyObject()
        {
            if (destroyed) return;
            if (this is MonoBehaviour mb && mb.awoken) LifeCycle.Call(this, "OnDestroy");
            destroyed = true;
            if (!(this is Transform)) gameObject?.components.RemoveAll(c => ReferenceEquals(c, this));
        }

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => gameObject.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => gameObject.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject == null || !gameObject.activeInHierarchy) return;
                if (value) { LifeCycle.EnsureAwake(this); LifeCycle.Call(this, "OnEnable"); }
                else LifeCycle.Call(this, "OnDisable");
            }
        }

        public bool isActiveAndEnabled => this && enabled && gameObject.activeInHierarchy;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
}
