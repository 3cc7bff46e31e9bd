// Stand-in for the engine's rendering objects: meshes, materials, textures, renderers, lights and cameras hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public int subMeshCount { get; set; } = 1;
        public bool isReadable => true;
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture { }
    public class Sprite : Object { public Texture2D texture { get; set; } }
    public class Cubemap : Texture { }

    public class Material : Object
    {
        private readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        private Material() { }
        public Material(Material source) { name = source.name; shader = source.shader; foreach (var p in source.props) props[p.Key] = p.Value; }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public int renderQueue { get; set; }
        public string[] shaderKeywords { get; set; } = new string[0];
        public bool enableInstancing { get; set; }
        public bool HasProperty(string name) => props.ContainsKey(name);
        public bool HasProperty(int id) => props.ContainsKey(id.ToString());
        public void SetColor(string name, Color value) => props[name] = value;
        public void SetColor(int id, Color value) => props[id.ToString()] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public Color GetColor(int id) => GetColor(id.ToString());
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetFloat(int id, float value) => props[id.ToString()] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) ? (float)v : 0f;
        public float GetFloat(int id) => GetFloat(id.ToString());
        public void SetInt(string name, int value) => props[name] = value;
        public int GetInt(string name) => props.TryGetValue(name, out var v) ? (int)v : 0;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public Vector4 GetVector(string name) => props.TryGetValue(name, out var v) ? (Vector4)v : Vector4.zero;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public void SetTexture(int id, Texture value) => props[id.ToString()] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? (Texture)v : null;
        public void EnableKeyword(string k) => props["kw:" + k] = true;
        public void DisableKeyword(string k) => props.Remove("kw:" + k);
        public bool IsKeywordEnabled(string k) => props.ContainsKey("kw:" + k);
        public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m.props) props[p.Key] = p.Value; }
    }


    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private bool instanced;
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public int sortingOrder { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public bool forceRenderingOff { get; set; }

        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = value?.ToArray() ?? new Material[0]; } }
        public Material sharedMaterial { get => shared.FirstOrDefault(); set { if (shared.Length == 0) shared = new Material[1]; else shared = (Material[])shared.Clone(); shared[0] = value; } }

        /// <summary>Like the engine, the first read makes this renderer's own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) { shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
                return (Material[])shared.Clone();
            }
            set { shared = value?.ToArray() ?? new Material[0]; instanced = true; }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set { var m = materials; if (m.Length == 0) m = new Material[1]; m[0] = value; materials = m; }
        }

        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(shared); }
        public void SetPropertyBlock(MaterialPropertyBlock block) { }
        public void GetPropertyBlock(MaterialPropertyBlock block) { }
    }

    public class MaterialPropertyBlock { public void SetColor(string n, Color c) { } public void SetFloat(string n, float f) { } }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } public Transform rootBone { get; set; } public Transform[] bones { get; set; } = new Transform[0]; }
    public class LineRenderer : Renderer { public int positionCount { get; set; } public void SetPosition(int i, Vector3 p) { } public float widthMultiplier { get; set; } }
    public class TrailRenderer : Renderer { public float time { get; set; } public bool emitting { get; set; } public void Clear() { } }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } public Color color { get; set; } = Color.white; }

    public class MeshFilter : Component
    {
        private Mesh own;
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => own ?? (sharedMesh == null ? null : own = Instantiate(sharedMesh)); set { own = value; sharedMesh = value; } }
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float range { get; set; } = 10f;
        public float intensity { get; set; } = 1f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; }
        public Color color { get; set; } = Color.white;
        public float colorTemperature { get; set; } = 6570f;
        public bool useColorTemperature { get; set; }
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
        public float bounceIntensity { get; set; } = 1f;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public float aspect => 16f / 9f;

        /// <summary>Viewport coordinates (0..1 inside the view, z the distance ahead) of a world point.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            if (local.z <= 0f) return new Vector3(-1f, -1f, local.z);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(0.5f + local.x / (local.z * tan * aspect * 2f), 0.5f + local.y / (local.z * tan * 2f), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Ray ViewportPointToRay(Vector3 p) => new Ray(transform.position, transform.forward);
        public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, transform.forward);
        public void Render() { }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) => new Plane[0];
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) => true;
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public bool Raycast(Ray ray, out float enter) { float d = Vector3.Dot(ray.direction, normal); enter = Math.Abs(d) < 1e-6f ? 0f : -(Vector3.Dot(ray.origin, normal) + distance) / d; return Math.Abs(d) >= 1e-6f && enter > 0f; }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color ambientLight { get; set; }
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
    }

    public class ReflectionProbe : Behaviour { }
    public class LODGroup : Component { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public class Volume : UnityEngine.Behaviour { public float weight { get; set; } = 1f; public float priority { get; set; } public VolumeProfile profile { get; set; } public VolumeProfile sharedProfile { get; set; } public bool isGlobal { get; set; } }
    public class VolumeProfile : UnityEngine.ScriptableObject { }
}
