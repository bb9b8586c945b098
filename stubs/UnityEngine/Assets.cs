// Stand-in for UnityEngine PlayerPrefs, JsonUtility, Resources, TextAsset, Texture, Texture2D,
// RenderTexture and FilterMode: prefs kept in a JSON file, Unity's JSON field rules, assets read
// from Application.dataPath/Resources, textures as plain Color32 arrays (bottom row first).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StbImageSharp;

namespace UnityEngine
{
    /// <summary>
    /// Typed key/value store (int, float and string kept apart, as Unity does), held in memory and
    /// written to PlayerPrefs.json under Application.persistentDataPath on every change and on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store = new Store();

        static PlayerPrefs()
        {
            Reload();
        }

        static string FilePath
        {
            get
            {
                string dir = Application.persistentDataPath;
                return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, FileName);
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return key != null && store.ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            store.ints[key] = value;
            Write();
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return key != null && store.floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            store.floats[key] = value;
            Write();
        }

        public static string GetString(string key, string defaultValue)
        {
            return key != null && store.strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            store.strings[key] = value ?? "";
            Write();
        }

        public static void Save()
        {
            Write();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Write();
        }

        internal static bool HasKey(string key)
        {
            return key != null && (store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key));
        }

        /// <summary>Every key with its value (int, float or string), for tests.</summary>
        internal static Dictionary<string, object> GetAll()
        {
            var all = new Dictionary<string, object>();
            foreach (var p in store.ints)
            {
                all[p.Key] = p.Value;
            }
            foreach (var p in store.floats)
            {
                all[p.Key] = p.Value;
            }
            foreach (var p in store.strings)
            {
                all[p.Key] = p.Value;
            }
            return all;
        }

        /// <summary>Reads the file under the current persistentDataPath again (empty when absent or unreadable).</summary>
        internal static void Reload()
        {
            store = new Store();
            string path = FilePath;
            if (path == null || !File.Exists(path))
            {
                return;
            }
            try
            {
                var loaded = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
                if (loaded != null)
                {
                    store.ints = loaded.ints ?? store.ints;
                    store.floats = loaded.floats ?? store.floats;
                    store.strings = loaded.strings ?? store.strings;
                }
            }
            catch (Exception)
            {
                store = new Store();
            }
        }

        static void Remove(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        static void Write()
        {
            string path = FilePath;
            if (path == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(store, Formatting.Indented));
        }
    }

    /// <summary>
    /// Unity's JSON rules over Newtonsoft's reader and writer: fields only (public or
    /// [SerializeField], not [NonSerialized], static or readonly), base class fields first; nested
    /// [Serializable] classes/structs and the engine's value structs; rank-1 arrays and List&lt;T&gt;;
    /// enums as integers. Multidimensional arrays, dictionaries, delegates and Object references
    /// are skipped.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            Type type = obj.GetType();
            if (obj is Object && !(obj is MonoBehaviour) && !(obj is ScriptableObject))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw))
            {
                w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                w.Indentation = 4;
                if (IsLeaf(type) || IsCollection(type))
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                }
                else
                {
                    WriteObject(w, obj, type, 0);
                }
            }
            return sw.ToString();
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (objectToOverwrite is Object && !(objectToOverwrite is MonoBehaviour) && !(objectToOverwrite is ScriptableObject))
            {
                throw new ArgumentException("Engine types cannot be overwritten from JSON outside of the Editor.");
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            JToken root;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    root = JToken.ReadFrom(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            throw new JsonReaderException("Additional text after the JSON value.");
                        }
                    }
                }
            }
            catch (JsonReaderException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (!(root is JObject jo))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            Overwrite(jo, objectToOverwrite, objectToOverwrite.GetType());
        }

        // ---- field rules ----

        static bool IsLeaf(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string);
        }

        static bool IsCollection(Type t)
        {
            return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        static bool IsSupported(Type t)
        {
            if (t.IsPrimitive)
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            if (t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && IsSupported(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                return !IsCollection(e) && IsSupported(e);
            }
            return IsComposite(t);
        }

        /// <summary>A type written as a JSON object: [Serializable] class/struct or an engine value struct.</summary>
        static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsPointer || t.IsGenericType
                || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Assembly == engineAssembly)
            {
                return t.IsValueType;
            }
            if (t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                 && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                 && t != typeof(ScriptableObject); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var list = new List<FieldInfo>();
            foreach (var t in chain)
            {
                bool engineStruct = t.Assembly == engineAssembly && t.IsValueType;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
                    {
                        continue;
                    }
                    if (!engineStruct && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (!IsSupported(f.FieldType))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            var arr = list.ToArray();
            fieldCache[type] = arr;
            return arr;
        }

        /// <summary>JSON name of a field (an auto-property's backing field goes by the property's name).</summary>
        static string JsonName(FieldInfo f)
        {
            string n = f.Name;
            if (n.StartsWith("<", StringComparison.Ordinal))
            {
                int end = n.IndexOf('>');
                return end > 1 ? n.Substring(1, end - 1) : n;
            }
            return n;
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----

        static void WriteObject(JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(type))
            {
                Type ft = f.FieldType;
                if (depth >= MaxDepth && (IsComposite(ft) || IsCollection(ft) && IsComposite(ElementType(ft))))
                {
                    continue;
                }
                w.WritePropertyName(JsonName(f));
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                w.WriteValue((string)value ?? "");
            }
            else if (type.IsEnum)
            {
                w.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type == typeof(bool))
            {
                w.WriteValue((bool)value);
            }
            else if (type == typeof(float))
            {
                w.WriteValue((float)value);
            }
            else if (type == typeof(double))
            {
                w.WriteValue((double)value);
            }
            else if (type == typeof(ulong))
            {
                w.WriteValue((ulong)value);
            }
            else if (type == typeof(char))
            {
                w.WriteValue((int)(char)value);
            }
            else if (type.IsPrimitive)
            {
                w.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (IsCollection(type))
            {
                Type et = ElementType(type);
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(w, item, et, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, value ?? NewInstance(type), type, depth);
            }
        }

        // ---- reading ----

        static void Overwrite(JObject jo, object target, Type type)
        {
            foreach (var f in Fields(type))
            {
                if (jo.TryGetValue(JsonName(f), out JToken token)
                    && TryRead(token, f.FieldType, f.GetValue(target), out object value))
                {
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>Converts a JSON value to the field type; false (field left alone) on a mismatch.</summary>
        static bool TryRead(JToken token, Type type, object existing, out object value)
        {
            value = null;
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return false;
            }
            if (IsLeaf(type))
            {
                return TryReadLeaf(token, type, out value);
            }
            if (IsCollection(type))
            {
                if (!(token is JArray ja))
                {
                    return false;
                }
                Type et = ElementType(type);
                var items = new List<object>();
                foreach (var item in ja)
                {
                    if (!TryRead(item, et, null, out object v))
                    {
                        v = IsComposite(et) ? NewInstance(et) : (et.IsValueType ? Activator.CreateInstance(et) : (et == typeof(string) ? "" : null));
                    }
                    items.Add(v);
                }
                if (type.IsArray)
                {
                    Array arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        arr.SetValue(items[i], i);
                    }
                    value = arr;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var v in items)
                    {
                        list.Add(v);
                    }
                    value = list;
                }
                return true;
            }
            if (!(token is JObject jo))
            {
                return false;
            }
            // Existing class instances (and struct values) are overwritten in place, so fields the
            // JSON leaves out keep their current values.
            object target = existing ?? NewInstance(type);
            Overwrite(jo, target, type);
            value = target;
            return true;
        }

        static bool TryReadLeaf(JToken token, Type type, out object value)
        {
            value = null;
            if (!(token is JValue jv))
            {
                return false;
            }
            try
            {
                if (type == typeof(string))
                {
                    if (jv.Type == JTokenType.Object || jv.Type == JTokenType.Array)
                    {
                        return false;
                    }
                    value = jv.Type == JTokenType.String ? (string)jv.Value : Convert.ToString(jv.Value, CultureInfo.InvariantCulture);
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (jv.Type == JTokenType.Boolean)
                    {
                        value = (bool)jv.Value;
                        return true;
                    }
                    if (jv.Type == JTokenType.Integer)
                    {
                        value = Convert.ToInt64(jv.Value, CultureInfo.InvariantCulture) != 0;
                        return true;
                    }
                    return false;
                }
                if (type.IsEnum)
                {
                    if (jv.Type == JTokenType.String)
                    {
                        if (Enum.TryParse(type, (string)jv.Value, false, out object e))
                        {
                            value = e;
                            return true;
                        }
                        return false;
                    }
                    if (jv.Type != JTokenType.Integer)
                    {
                        return false;
                    }
                    value = Enum.ToObject(type, Convert.ToInt64(jv.Value, CultureInfo.InvariantCulture));
                    return true;
                }
                if (jv.Type != JTokenType.Integer && jv.Type != JTokenType.Float)
                {
                    return false;
                }
                if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                {
                    value = Convert.ChangeType(jv.Value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                // Integer fields: whole numbers only (1.0 is fine, 1.5 is left alone).
                double d = Convert.ToDouble(jv.Value, CultureInfo.InvariantCulture);
                if (jv.Type == JTokenType.Float && Math.Floor(d) != d)
                {
                    return false;
                }
                object whole = jv.Type == JTokenType.Integer ? jv.Value : (object)(long)d;
                if (type == typeof(char))
                {
                    value = (char)Convert.ToUInt16(whole, CultureInfo.InvariantCulture);
                    return true;
                }
                value = Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is OverflowException || e is InvalidCastException || e is FormatException)
            {
                return false;
            }
        }
    }

    /// <summary>Assets under Application.dataPath/Resources: .png/.jpg as Texture2D, .txt/.json/.bytes as TextAsset.</summary>
    public static class Resources
    {
        static readonly string[] textureExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes" };

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        internal static Object Load(string path, Type type)
        {
            string root = Application.dataPath;
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path))
            {
                return null;
            }
            string basePath = Path.Combine(root, "Resources", path);
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                foreach (var ext in textureExtensions)
                {
                    if (File.Exists(basePath + ext))
                    {
                        var tex = Texture2D.FromPng(File.ReadAllBytes(basePath + ext), name);
                        if (tex != null)
                        {
                            return tex;
                        }
                    }
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in textExtensions)
                {
                    if (File.Exists(basePath + ext))
                    {
                        var asset = new TextAsset(TextAsset.Decode(File.ReadAllBytes(basePath + ext)));
                        asset.name = name;
                        return asset;
                    }
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }
    }

    public class TextAsset : Object
    {
        string m_Text = "";

        TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text
        {
            get { return m_Text; }
        }

        /// <summary>UTF-8 text, without a leading byte-order mark.</summary>
        internal static string Decode(byte[] bytes)
        {
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        FilterMode m_FilterMode = FilterMode.Bilinear;
        int m_AnisoLevel = 1;

        internal Texture()
        {
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        public FilterMode filterMode
        {
            get { return m_FilterMode; }
            set { m_FilterMode = value; }
        }

        public int anisoLevel
        {
            get { return m_AnisoLevel; }
            set { m_AnisoLevel = value; }
        }
    }

    /// <summary>RGBA32 pixels in Unity's order: row 0 is the bottom row.</summary>
    public sealed class Texture2D : Texture
    {
        internal Color32[] pixels = new Color32[0];

        Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Failed to create texture because of invalid parameters.");
            }
            m_Width = width;
            m_Height = height;
            pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color32(205, 205, 205, 205);
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height.");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void Apply()
        {
        }

        /// <summary>Decodes PNG (or JPG) bytes; null when they are not an image.</summary>
        internal static Texture2D FromPng(byte[] data, string name)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }
            if (img == null || img.Width <= 0 || img.Height <= 0)
            {
                return null;
            }
            var tex = new Texture2D(img.Width, img.Height);
            tex.name = name ?? "";
            int w = img.Width, h = img.Height;
            for (int y = 0; y < h; y++)
            {
                int src = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int s = src + x * 4;
                    tex.pixels[y * w + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            }
            return tex;
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture()
        {
        }
    }
}
