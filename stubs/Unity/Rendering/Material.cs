// Stand-in for the Unity engine's Material and Shader (UnityEngine): nothing is drawn; a material holds the
// properties, keywords, tags and queue set on it (ComputeCRC hashes them), and shaders are named handles with stable property ids
// and the properties declared for them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> IdsByName = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> ShadersByName = new Dictionary<string, Shader>();
        static readonly HashSet<string> GlobalKeywords = new HashSet<string>();
        static readonly Dictionary<int, Vector4> GlobalVectors = new Dictionary<int, Vector4>();

        // No shader source exists here, so a shader declares no properties of its own.
        readonly List<int> propertyIds = new List<int>();
        readonly List<ShaderPropertyType> propertyTypes = new List<ShaderPropertyType>();

        public static int PropertyToID(string name)
        {
            lock (IdsByName)
            {
                if (!IdsByName.TryGetValue(name, out int id))
                {
                    id = IdsByName.Count + 1;
                    IdsByName[name] = id;
                }
                return id;
            }
        }

        public static Shader Find(string name)
        {
            lock (ShadersByName)
            {
                // Unity's Shader.Find returns null when no shader has the name. This stub never
                // returns null: any name, even an unknown one, gets a new shader that is cached,
                // so the same name always gives the same object.
                if (!ShadersByName.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    ShadersByName[name] = shader;
                }
                return shader;
            }
        }

        public static void EnableKeyword(string keyword) => GlobalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => GlobalKeywords.Remove(keyword);

        public static void SetGlobalVector(int nameID, Vector4 value) => GlobalVectors[nameID] = value;

        /// <summary>
        /// Declares a property as the shader's source would (for the start, which holds the scenes' shaders); a
        /// property already declared is kept.
        /// </summary>
        public Shader WithProperty(string propertyName, ShaderPropertyType type)
        {
            int id = PropertyToID(propertyName);
            if (propertyIds.Contains(id)) return this;
            propertyIds.Add(id);
            propertyTypes.Add(type);
            return this;
        }

        public int GetPropertyCount() => propertyIds.Count;
        public int GetPropertyNameId(int propertyIndex) => propertyIds[propertyIndex];
        public ShaderPropertyType GetPropertyType(int propertyIndex) => propertyTypes[propertyIndex];
        public string GetPropertyName(int propertyIndex)
        {
            int id = propertyIds[propertyIndex];
            lock (IdsByName) return IdsByName.First(p => p.Value == id).Key;
        }
    }

    public class Material : Object
    {
        // All properties live in one store owned by its material. Object.Instantiate copies a material shallowly, so a
        // copy that finds a store owned by another material takes its own copy before the first use.
        sealed class Store
        {
            public readonly Material owner;
            public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> integers = new Dictionary<int, int>();
            public readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
            public readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
            public readonly Dictionary<int, Vector4> textureScaleOffsets = new Dictionary<int, Vector4>();
            public readonly Dictionary<int, float[]> floatArrays = new Dictionary<int, float[]>();
            public readonly Dictionary<int, GraphicsBuffer> buffers = new Dictionary<int, GraphicsBuffer>();
            public readonly Dictionary<string, string> tags = new Dictionary<string, string>();
            public readonly HashSet<string> keywords = new HashSet<string>();
            public Shader shader;
            public int queue = -1;

            public Store(Material owner)
            {
                this.owner = owner;
            }

            public Store CopyFor(Material material)
            {
                var copy = new Store(material) { shader = shader, queue = queue };
                Copy(floats, copy.floats);
                Copy(integers, copy.integers);
                Copy(vectors, copy.vectors);
                Copy(textures, copy.textures);
                Copy(textureScaleOffsets, copy.textureScaleOffsets);
                foreach (var pair in floatArrays) copy.floatArrays[pair.Key] = (float[])pair.Value.Clone();
                Copy(buffers, copy.buffers);
                Copy(tags, copy.tags);
                copy.keywords.UnionWith(keywords);
                return copy;
            }

            static void Copy<TKey, TValue>(Dictionary<TKey, TValue> from, Dictionary<TKey, TValue> to)
            {
                foreach (var pair in from) to[pair.Key] = pair.Value;
            }
        }

        Store store;

        Store OwnStore => store != null && store.owner == this ? store : store = store?.CopyFor(this) ?? new Store(this);

        public Material(Shader shader)
        {
            OwnStore.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader
        {
            get => OwnStore.shader;
            set => OwnStore.shader = value;
        }

        // -1 means "the shader's queue"; a shader here carries no queue, so the geometry queue is reported.
        public int renderQueue
        {
            get => OwnStore.queue >= 0 ? OwnStore.queue : 2000;
            set => OwnStore.queue = value;
        }

        public string[] shaderKeywords
        {
            get => OwnStore.keywords.ToArray();
            set
            {
                OwnStore.keywords.Clear();
                if (value != null) OwnStore.keywords.UnionWith(value);
            }
        }

        public void EnableKeyword(string keyword) => OwnStore.keywords.Add(keyword);
        public void DisableKeyword(string keyword) => OwnStore.keywords.Remove(keyword);

        public void CopyPropertiesFromMaterial(Material source) => store = source.OwnStore.CopyFor(this);

        // A property counts as present when the material holds a value for it or its shader declares it.
        public bool HasProperty(int nameID)
        {
            // Unity's HasProperty checks only the properties declared by the material's shader.
            // Here a value set on the material for a name its shader does not declare also makes
            // this true.
            Store s = OwnStore;
            if (s.floats.ContainsKey(nameID) || s.integers.ContainsKey(nameID) || s.vectors.ContainsKey(nameID) ||
                s.textures.ContainsKey(nameID) || s.floatArrays.ContainsKey(nameID) || s.buffers.ContainsKey(nameID))
                return true;
            if (s.shader == null) return false;
            for (int i = 0; i < s.shader.GetPropertyCount(); i++)
                if (s.shader.GetPropertyNameId(i) == nameID) return true;
            return false;
        }

        // Int properties share the float store, as in the engine; SetInteger has its own integer store.
        public void SetFloat(int nameID, float value) => OwnStore.floats[nameID] = value;
        public float GetFloat(int nameID) => OwnStore.floats.TryGetValue(nameID, out float v) ? v : 0f;
        public void SetInt(int nameID, int value) => OwnStore.floats[nameID] = value;
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetInteger(int nameID, int value) => OwnStore.integers[nameID] = value;
        public int GetInteger(int nameID) => OwnStore.integers.TryGetValue(nameID, out int v) ? v : 0;
        public void SetFloatArray(int nameID, float[] values) => OwnStore.floatArrays[nameID] = (float[])values.Clone();

        // Colours and vectors share one store, so a colour set can be read back as a vector and the reverse.
        public void SetColor(int nameID, Color value) => OwnStore.vectors[nameID] = new Vector4(value.r, value.g, value.b, value.a);
        public Color GetColor(int nameID)
        {
            Vector4 v = GetVector(nameID);
            return new Color(v.x, v.y, v.z, v.w);
        }
        public void SetVector(int nameID, Vector4 value) => OwnStore.vectors[nameID] = value;
        public Vector4 GetVector(int nameID) => OwnStore.vectors.TryGetValue(nameID, out Vector4 v) ? v : Vector4.zero;

        public void SetTexture(int nameID, Texture value) => OwnStore.textures[nameID] = value;
        public Texture GetTexture(int nameID) => OwnStore.textures.TryGetValue(nameID, out Texture t) ? t : null;

        Vector4 GetScaleOffset(int nameID) => OwnStore.textureScaleOffsets.TryGetValue(nameID, out Vector4 v) ? v : new Vector4(1f, 1f, 0f, 0f);
        public void SetTextureScale(int nameID, Vector2 value)
        {
            Vector4 st = GetScaleOffset(nameID);
            OwnStore.textureScaleOffsets[nameID] = new Vector4(value.x, value.y, st.z, st.w);
        }
        public void SetTextureOffset(int nameID, Vector2 value)
        {
            Vector4 st = GetScaleOffset(nameID);
            OwnStore.textureScaleOffsets[nameID] = new Vector4(st.x, st.y, value.x, value.y);
        }

        static readonly int MainTexId = Shader.PropertyToID("_MainTex");
        static readonly int ColorId = Shader.PropertyToID("_Color");

        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }

        public Vector2 GetTextureScale(int nameID)
        {
            Vector4 st = GetScaleOffset(nameID);
            return new Vector2(st.x, st.y);
        }
        public Vector2 GetTextureOffset(int nameID)
        {
            Vector4 st = GetScaleOffset(nameID);
            return new Vector2(st.z, st.w);
        }

        // Floats, colours and vectors held by both materials are set to start + (end - start) * t.
        public void Lerp(Material start, Material end, float t)
        {
            t = Mathf.Clamp01(t);
            Store s = OwnStore, a = start.OwnStore, b = end.OwnStore;
            foreach (var p in a.floats.ToList())
                if (b.floats.TryGetValue(p.Key, out float to)) s.floats[p.Key] = Mathf.LerpUnclamped(p.Value, to, t);
            foreach (var p in a.vectors.ToList())
                if (b.vectors.TryGetValue(p.Key, out Vector4 to)) s.vectors[p.Key] = p.Value + (to - p.Value) * t;
        }

        public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }
        public Vector2 mainTextureScale
        {
            get { Vector4 st = GetScaleOffset(MainTexId); return new Vector2(st.x, st.y); }
            set => SetTextureScale(MainTexId, value);
        }
        public Vector2 mainTextureOffset
        {
            get { Vector4 st = GetScaleOffset(MainTexId); return new Vector2(st.z, st.w); }
            set => SetTextureOffset(MainTexId, value);
        }

        public void SetBuffer(int nameID, GraphicsBuffer value) => OwnStore.buffers[nameID] = value;

        public void SetOverrideTag(string tag, string val)
        {
            if (string.IsNullOrEmpty(val)) OwnStore.tags.Remove(tag);
            else OwnStore.tags[tag] = val;
        }

        // CRC-32 of the name, shader, queue and every property, keyword and tag held, so any change to them gives
        // another value; equal content gives the same value.
        public int ComputeCRC()
        {
            Store s = OwnStore;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(name ?? "");
                writer.Write(s.shader != null ? s.shader.name ?? "" : "");
                writer.Write(s.queue);
                writer.Write(s.floats.Count);
                foreach (var p in s.floats.OrderBy(p => p.Key)) { writer.Write(p.Key); writer.Write(p.Value); }
                writer.Write(s.integers.Count);
                foreach (var p in s.integers.OrderBy(p => p.Key)) { writer.Write(p.Key); writer.Write(p.Value); }
                writer.Write(s.vectors.Count);
                foreach (var p in s.vectors.OrderBy(p => p.Key)) { writer.Write(p.Key); Write(writer, p.Value); }
                writer.Write(s.textures.Count);
                foreach (var p in s.textures.OrderBy(p => p.Key)) { writer.Write(p.Key); writer.Write(p.Value != null ? p.Value.GetInstanceID() : 0); }
                writer.Write(s.textureScaleOffsets.Count);
                foreach (var p in s.textureScaleOffsets.OrderBy(p => p.Key)) { writer.Write(p.Key); Write(writer, p.Value); }
                writer.Write(s.floatArrays.Count);
                foreach (var p in s.floatArrays.OrderBy(p => p.Key))
                {
                    writer.Write(p.Key);
                    writer.Write(p.Value.Length);
                    foreach (float f in p.Value) writer.Write(f);
                }
                writer.Write(s.buffers.Count);
                foreach (var p in s.buffers.OrderBy(p => p.Key)) { writer.Write(p.Key); writer.Write(p.Value != null ? RuntimeHelpers.GetHashCode(p.Value) : 0); }
                writer.Write(s.tags.Count);
                foreach (var p in s.tags.OrderBy(p => p.Key, StringComparer.Ordinal)) { writer.Write(p.Key); writer.Write(p.Value); }
                writer.Write(s.keywords.Count);
                foreach (string k in s.keywords.OrderBy(k => k, StringComparer.Ordinal)) writer.Write(k);
                writer.Flush();
                return (int)Crc32(stream.ToArray());
            }
        }

        static void Write(BinaryWriter writer, Vector4 v)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
            writer.Write(v.w);
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShaderPropertyType
    {
        Color = 0,
        Vector = 1,
        Float = 2,
        Range = 3,
        Texture = 4,
        Int = 5,
    }
}
