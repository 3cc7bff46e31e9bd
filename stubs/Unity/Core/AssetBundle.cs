// Stand-in for the engine's asset bundles: a bundle is the stand-in's plain text form (JSON), each asset under the name the code loads,
// with its type and serialized fields; a prefab lists its children and components. Art (meshes, textures, clips...) is a blank placeholder.
//
// { "assets": [ { "name": "Assets/X/Thing.asset", "type": "EnemyType", "fields": { "enemyName": "Thing", "enemyPrefab": "ThingPrefab" } },
//               { "name": "Assets/X/ThingPrefab.prefab", "type": "GameObject", "layer": 19, "tag": "Enemy", "active": true,
//                 "components": [ { "type": "NetworkObject" }, { "type": "ThingAI", "fields": { "creatureAnimator": "Model" } } ],
//                 "children": [ { "name": "Model", "components": [ { "type": "Animator" } ] } ] } ] }
//
// A field of an object type names another asset of the bundle, or, inside a prefab, a path from the prefab's root ("" is the root);
// a name that is neither becomes a blank object of the field's type with that name.
// An event field lists the listeners saved with it, each a target (named as above), its type, and the method called on it:
//   "onInteract": [ { "target": "Pot", "type": "PlaceableObjectsSurface", "method": "PlaceObject" } ]
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> assetNames = new List<string>();

        /// <summary>
        /// Always false in this stub, which builds no scene bundles; Unity reports true for a
        /// bundle built from scenes.
        /// </summary>
        public bool isStreamedSceneAssetBundle => false;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            using var stream = File.OpenRead(path);
            return LoadFromStream(stream, Path.GetFileName(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : LoadFromStream(new MemoryStream(binary));
        public static AssetBundle LoadFromStream(Stream stream) => LoadFromStream(stream, "stream");
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loadedBundles.ToArray();

        private static AssetBundle LoadFromStream(Stream stream, string name)
        {
            if (stream == null) return null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(stream, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }); }
            catch (JsonException) { Debug.LogError($"Failed to read data for the AssetBundle '{name}'."); return null; }
            var bundle = new AssetBundle { name = name };
            new Builder(bundle).Build(doc.RootElement.GetProperty("assets"));
            // Every load is added, even a second load of the same file; Unity refuses to load a
            // bundle whose contents are already loaded, logs an error and returns null.
            loadedBundles.Add(bundle);
            return bundle;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            // In this stub a null name gives null and an empty name is searched like any other,
            // while Unity throws for a null or empty name.
            if (name == null) return null;
            if (assets.TryGetValue(name, out var a) && type.IsInstanceOfType(a)) return a;
            foreach (var key in assetNames)
                if ((string.Equals(Path.GetFileName(key), name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase)) && type.IsInstanceOfType(assets[key]))
                    return assets[key];
            return null;
        }

        public Object[] LoadAllAssets() => assetNames.Select(n => assets[n]).ToArray();
        public T[] LoadAllAssets<T>() where T : Object => assetNames.Select(n => assets[n]).OfType<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => assetNames.Select(n => assets[n]).Where(type.IsInstanceOfType).ToArray();
        public string[] GetAllAssetNames() => assetNames.Select(n => n.ToLowerInvariant()).ToArray();
        public string[] GetAllScenePaths() => new string[0];
        public bool Contains(string name) => LoadAsset(name) != null;
        /// <summary>
        /// The flag is ignored and every asset stays alive here; in Unity, true also destroys the
        /// objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { loadedBundles.Remove(this); destroyed = true; }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in loadedBundles.ToArray()) b.Unload(unloadAllObjects); }

        private class Builder
        {
            private readonly AssetBundle bundle;
            private readonly List<Action> fills = new List<Action>();
            public Builder(AssetBundle bundle) { this.bundle = bundle; }

            public void Build(JsonElement list)
            {
                foreach (var e in list.EnumerateArray())
                {
                    string assetName = e.GetProperty("name").GetString();
                    string typeName = e.TryGetProperty("type", out var t) ? t.GetString() : "GameObject";
                    Object asset;
                    if (typeName == "GameObject") asset = BuildPrefab(e, Path.GetFileNameWithoutExtension(assetName), null, null);
                    else
                    {
                        var type = TypeByName(typeName) ?? throw new InvalidDataException($"Unknown asset type '{typeName}' in bundle {bundle.name}");
                        asset = Blank(type, Path.GetFileNameWithoutExtension(assetName));
                        if (e.TryGetProperty("fields", out var f)) fills.Add(() => Fill(asset, f, null));
                    }
                    bundle.assets[assetName] = asset;
                    bundle.assetNames.Add(assetName);
                }
                foreach (var fill in fills) fill();
                foreach (var so in bundle.assetNames.Select(n => bundle.assets[n]).OfType<ScriptableObject>())
                {
                    LifeCycle.Call(so, "Awake");
                    LifeCycle.Call(so, "OnEnable");
                }
            }

            private GameObject BuildPrefab(JsonElement e, string name, GameObject root, Transform parent)
            {
                var go = GameObject.CreateBare(e.TryGetProperty("name", out var n) && root != null ? n.GetString() : name);
                if (root == null) go.MakeAsset();
                root ??= go;
                if (parent != null) go.transform.SetParent(parent, false);
                if (e.TryGetProperty("active", out var act) && !act.GetBoolean()) go.SetActive(false);
                if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
                if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
                if (e.TryGetProperty("position", out var pos)) go.transform.localPosition = (Vector3)Value(typeof(Vector3), pos, null);
                if (e.TryGetProperty("rotation", out var rot)) go.transform.localEulerAngles = (Vector3)Value(typeof(Vector3), rot, null);
                if (e.TryGetProperty("scale", out var scale)) go.transform.localScale = (Vector3)Value(typeof(Vector3), scale, null);
                if (e.TryGetProperty("components", out var comps))
                    foreach (var c in comps.EnumerateArray())
                    {
                        var typeName = c.GetProperty("type").GetString();
                        var type = TypeByName(typeName) ?? throw new InvalidDataException($"Unknown component type '{typeName}' in bundle {bundle.name}");
                        var comp = go.AddComponent(type);
                        if (c.TryGetProperty("enabled", out var en) && comp is Behaviour b) b.enabled = en.GetBoolean();
                        var prefabRoot = root;
                        if (c.TryGetProperty("fields", out var f)) fills.Add(() => Fill(comp, f, prefabRoot));
                    }
                if (e.TryGetProperty("children", out var children))
                    foreach (var child in children.EnumerateArray()) BuildPrefab(child, null, root, go.transform);
                return go;
            }

            private void Fill(object target, JsonElement fields, GameObject root)
            {
                foreach (var p in fields.EnumerateObject())
                {
                    var field = FieldOf(target.GetType(), p.Name);
                    if (field != null) { field.SetValue(target, Value(field.FieldType, p.Value, root)); continue; }
                    var prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (prop != null && prop.CanWrite) prop.SetValue(target, Value(prop.PropertyType, p.Value, root));
                    else throw new InvalidDataException($"{target.GetType().Name} has no field '{p.Name}' (bundle {bundle.name})");
                }
            }

            private static FieldInfo FieldOf(Type type, string name)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            ?? t.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (f != null) return f;
                }
                return null;
            }

            private object Value(Type type, JsonElement e, GameObject root)
            {
                if (e.ValueKind == JsonValueKind.Null) return null;
                if (typeof(Object).IsAssignableFrom(type)) return Reference(type, e.GetString(), root);
                if (type == typeof(string)) return e.GetString();
                if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
                if (type == typeof(char)) return e.GetString()[0];
                if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(e.ValueKind == JsonValueKind.True ? true : e.ValueKind == JsonValueKind.False ? false : (object)e.GetDouble(), type);
                if (type.IsArray)
                {
                    var items = e.EnumerateArray().ToList();
                    var array = Array.CreateInstance(type.GetElementType(), items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(Value(type.GetElementType(), items[i], root), i);
                    return array;
                }
                if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in e.EnumerateArray()) list.Add(Value(type.GetGenericArguments()[0], item, root));
                    return list;
                }
                if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
                {
                    var events = (Events.UnityEventBase)Activator.CreateInstance(type);
                    foreach (var call in e.EnumerateArray())
                    {
                        var typeName = call.GetProperty("type").GetString();
                        var targetType = TypeByName(typeName) ?? throw new InvalidDataException($"Unknown listener type '{typeName}' in bundle {bundle.name}");
                        events.persistentCalls.Add((Reference(targetType, call.GetProperty("target").GetString(), root), call.GetProperty("method").GetString()));
                    }
                    return events;
                }
                var obj = type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                Fill(obj, e, root);
                return obj;
            }

            private Object Reference(Type type, string name, GameObject root)
            {
                if (root != null && (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)))
                {
                    var t = name == "" ? root.transform : root.transform.Find(name);
                    if (t != null) return type == typeof(GameObject) ? t.gameObject : type == typeof(Transform) ? t : t.GetComponent(type);
                }
                var asset = bundle.LoadAsset(name, typeof(Object));
                if (asset != null)
                    return type.IsInstanceOfType(asset) ? asset : asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
                return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract ? null : Blank(type, name);
            }

            private static Object Blank(Type type, string name)
            {
                var o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? (Object)Activator.CreateInstance(type, true)
                    : (Object)RuntimeHelpers.GetUninitializedObject(type);
                o.name = name;
                return o;
            }
        }

        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static Type TypeByName(string name)
        {
            if (typeCache.TryGetValue(name, out var cached)) return cached;
            Type found = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => t.FullName == name) ?? found ?? types.FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t));
                if (found != null && found.FullName == name) break;
            }
            if (found != null) typeCache[name] = found;
            return found;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }
    /// <summary>
    /// Operations finish at once in this stub, so isDone is always true and progress is always 1,
    /// unlike Unity, where they can run over several frames.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone => true; public float progress => 1f; public bool allowSceneActivation { get; set; } = true; }
    /// <summary>
    /// Here text can be set and bytes is its UTF-8 encoding; in Unity, text is read-only and bytes
    /// gives the asset's raw data.
    /// </summary>
    public class TextAsset : Object { public string text { get; set; } = ""; public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text); }
}
