// Stand-in for UnityEngine PlayerPrefs, JsonUtility, Resources, TextAsset, Texture, Texture2D,
// RenderTexture and FilterMode: prefs kept in a JSON file, Unity's JSON field rules, assets read
// from Application.dataPath/Resources, textures as plain Color32 arrays (bottom row first).
using System;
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

        /// <summary>
        /// Runs after every Set, Save and DeleteAll, so each change goes straight to the file.
        /// Unity instead keeps changes in memory until Save or a normal quit.
        /// </summary>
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
    /// Unity's JSON rules over Newtonsoft's reader and writer, as far as the level files need them:
    /// the serialized fields (FieldRule: public or [SerializeField], not [NonSerialized], static or
    /// readonly), base class fields first, of type int, byte, float, bool, string, enum (as its
    /// integer), [Serializable] class or struct, or a rank-1 array of these. Fields of other types
    /// (multidimensional arrays, lists, other numbers, Object references) are skipped; engine objects
    /// are not supported.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            // Unity's ToJson also accepts MonoBehaviour and ScriptableObject instances, but this
            // stub throws for every engine Object, those two included.
            if (obj is Object)
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw))
            {
                w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                w.Indentation = 4;
                WriteObject(w, obj, obj.GetType(), 0);
            }
            return sw.ToString();
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            // Unity's FromJsonOverwrite also overwrites MonoBehaviour and ScriptableObject
            // instances at runtime, but this stub rejects every engine Object with this exception.
            if (objectToOverwrite is Object)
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
            return t == typeof(int) || t == typeof(byte) || t == typeof(float) || t == typeof(bool) || t == typeof(string) || t.IsEnum;
        }

        static bool IsSupported(Type t)
        {
            if (IsLeaf(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSupported(t.GetElementType());
            }
            return IsComposite(t);
        }

        /// <summary>A type written as a JSON object: a [Serializable] class or struct.</summary>
        static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsArray || t.IsGenericType || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)
                || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var list = new List<FieldInfo>();
            foreach (var f in FieldRule.Serialized(type, false))
            {
                if (IsSupported(f.FieldType))
                {
                    list.Add(f);
                }
            }
            var arr = list.ToArray();
            fieldCache[type] = arr;
            return arr;
        }

        static object NewInstance(Type t)
        {
            return Activator.CreateInstance(t, true);
        }

        // ---- writing ----

        static void WriteObject(JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(type))
            {
                Type ft = f.FieldType;
                if (depth >= MaxDepth && (IsComposite(ft) || ft.IsArray && IsComposite(ft.GetElementType())))
                {
                    continue;
                }
                w.WritePropertyName(f.Name);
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
            else if (type == typeof(bool))
            {
                w.WriteValue((bool)value);
            }
            else if (type == typeof(float))
            {
                w.WriteValue((float)value);
            }
            else if (IsLeaf(type))
            {
                // int, byte and enums
                w.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type.IsArray)
            {
                Type et = type.GetElementType();
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (Array)value)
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
                if (jo.TryGetValue(f.Name, out JToken token)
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
            if (type.IsArray)
            {
                if (!(token is JArray ja))
                {
                    return false;
                }
                Type et = type.GetElementType();
                Array arr = Array.CreateInstance(et, ja.Count);
                for (int i = 0; i < ja.Count; i++)
                {
                    if (!TryRead(ja[i], et, null, out object v))
                    {
                        v = et == typeof(string) ? "" : NewInstance(et);
                    }
                    arr.SetValue(v, i);
                }
                value = arr;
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
                    if (jv.Type != JTokenType.String)
                    {
                        return false;
                    }
                    value = (string)jv.Value;
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (jv.Type != JTokenType.Boolean)
                    {
                        return false;
                    }
                    value = (bool)jv.Value;
                    return true;
                }
                if (type.IsEnum)
                {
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
                if (type == typeof(float))
                {
                    value = Convert.ToSingle(jv.Value, CultureInfo.InvariantCulture);
                    return true;
                }
                // int and byte: whole numbers only (1.0 is fine, 1.5 is left alone).
                double d = Convert.ToDouble(jv.Value, CultureInfo.InvariantCulture);
                if (jv.Type == JTokenType.Float && Math.Floor(d) != d)
                {
                    return false;
                }
                object whole = jv.Type == JTokenType.Integer ? jv.Value : (object)(long)d;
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
            // Unity frees the assets that nothing references before the operation completes. This
            // stub frees nothing and returns an operation that is already done.
            return new AsyncOperation { isDone = true };
        }
    }

    public class TextAsset : Object
    {
        string m_Text = "";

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
        /// <summary>
        /// Unity also defines Bilinear and Trilinear. This stub offers Point only.
        /// </summary>
        Point = 0,
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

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

        /// <summary>
        /// The getter is internal here, so game code can only assign the value. In Unity, both
        /// filterMode and anisoLevel can also be read publicly.
        /// </summary>
        public FilterMode filterMode { internal get; set; }

        public int anisoLevel { internal get; set; }
    }

    /// <summary>RGBA32 pixels in Unity's order: row 0 is the bottom row.</summary>
    public sealed class Texture2D : Texture
    {
        internal Color32[] pixels = new Color32[0];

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

        /// <summary>
        /// Does nothing in this stub, because SetPixels32 has already written the pixels array that
        /// GetPixels32 reads. In Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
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
        /// <summary>
        /// Unity's RenderTexture has public constructors that take a width, height and depth. This
        /// stub has no public constructor, so game code cannot create one.
        /// </summary>
        internal RenderTexture()
        {
        }
    }
}
