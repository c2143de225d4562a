// Stand-in for Unity: Resources reads the game's asset data from 002_OffroadSurvival/Resources (or the
// folder named by OFFROAD_RESOURCES). A .json file is a prefab or a ScriptableObject in the format that
// the README describes; a .csv or .txt file is a TextAsset. AssetBundle reads a level bundle file that
// names the scenes it holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string root;

        internal static string Root
        {
            get
            {
                if (root != null) return root;
                string env = Environment.GetEnvironmentVariable("OFFROAD_RESOURCES");
                if (!string.IsNullOrEmpty(env)) return root = env;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        string candidate = Path.Combine(d.FullName, "002_OffroadSurvival", "Resources");
                        if (Directory.Exists(candidate)) return root = candidate;
                    }
                throw new DirectoryNotFoundException("002_OffroadSurvival/Resources not found; set OFFROAD_RESOURCES");
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = LoadAsset(path, systemTypeInstance == typeof(TextAsset));
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// Nothing is unloaded here: the cache keeps every asset, and the operation comes back
        /// already done. Unity frees assets that nothing references and finishes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }

        internal static void ResetCache() { cache.Clear(); }

        static Object LoadAsset(string path, bool asText)
        {
            string key = (asText ? "text:" : "") + path;
            if (cache.TryGetValue(key, out Object cached)) return cached;
            string basePath = Path.Combine(Root, path);
            string file = (asText ? new[] { ".txt", ".csv", ".json" } : new[] { ".json", ".txt", ".csv" })
                .Select(ext => basePath + ext).FirstOrDefault(File.Exists);
            if (file == null) return null;
            if (asText || !file.EndsWith(".json"))
                return cache[key] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                try { return new AssetReader(path).Read(doc.RootElement.Clone(), o => cache[key] = o); }
                catch (Exception e) when (!(e is InvalidDataException)) { throw new InvalidDataException("Resources/" + path + ": " + e.Message, e); }
            }
        }

        internal static Type FindType(string name)
        {
            Type t = Type.GetType(name);
            if (t != null) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if ((t = a.GetType(name)) != null) return t;
            try { return Assembly.Load("OffroadSurvival").GetType(name); } catch (IOException) { return null; }
        }
    }

    /// <summary>
    /// Reads one asset file. A prefab: {"name", "tag", "layer", "active", "position", "rotation" (Euler),
    /// "scale", "size" (a RectTransform's sizeDelta), "rect": true, "components": [{"$type", "$enabled",
    /// field: value...}], "children": [...]}. A ScriptableObject: {"$type", field: value...}. A reference
    /// to another asset is its Resources path; "." or "./a/b" is an object inside the same prefab; an
    /// object with "$type" in a field of an asset type is an asset written in place. Sprites, audio clips
    /// and other engine assets named by a string are blank placeholders with that name.
    /// </summary>
    internal sealed class AssetReader
    {
        readonly string path;
        GameObject prefabRoot;
        readonly List<Action> pendingRefs = new List<Action>();

        public AssetReader(string path) { this.path = path; }

        public Object Read(JsonElement e, Action<Object> register)
        {
            if (e.TryGetProperty("$type", out JsonElement typeName))
            {
                Object asset = CreateAsset(typeName.GetString());
                asset.name = Path.GetFileName(path);
                register(asset);
                FillFields(asset, e);
                Placeholders.FillObject(asset, null, 0);
                return asset;
            }
            prefabRoot = BuildObject(e, Path.GetFileName(path));
            register(prefabRoot);
            foreach (Action a in pendingRefs) a();
            foreach (GameObject g in prefabRoot.SelfAndDescendants().ToArray())
                foreach (Component c in g.components.ToArray()) Placeholders.Fill(c);
            return prefabRoot;
        }

        Object CreateAsset(string typeName)
        {
            Type t = Resources.FindType(typeName) ?? throw new InvalidDataException("unknown type " + typeName);
            return (Object)Activator.CreateInstance(t, true);
        }

        GameObject BuildObject(JsonElement e, string defaultName)
        {
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName, true);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "name": case "components": case "children": break;
                    case "tag": go.tag = p.Value.GetString(); break;
                    case "layer": go.layer = p.Value.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(p.Value.GetString()) : p.Value.GetInt32(); break;
                    case "active": go.SetActive(p.Value.GetBoolean()); break;
                    case "rect": go.AddComponent(typeof(RectTransform)); break;
                    case "position": go.transform.localPosition = (Vector3)ReadValue(p.Value, typeof(Vector3)); break;
                    case "rotation": go.transform.localRotation = Quaternion.Euler((Vector3)ReadValue(p.Value, typeof(Vector3))); break;
                    case "scale": go.transform.localScale = (Vector3)ReadValue(p.Value, typeof(Vector3)); break;
                    case "size": ((RectTransform)go.AddComponent(typeof(RectTransform))).sizeDelta = (Vector2)ReadValue(p.Value, typeof(Vector2)); break;
                    default: throw new InvalidDataException("unknown key '" + p.Name + "' on object " + go.name);
                }
            }
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement ce in comps.EnumerateArray())
                {
                    Type t = Resources.FindType(ce.GetProperty("$type").GetString()) ?? throw new InvalidDataException("unknown type " + ce.GetProperty("$type").GetString());
                    Component c = go.AddComponent(t, false);
                    if (ce.TryGetProperty("$enabled", out JsonElement en)) ((Behaviour)c).enabled = en.GetBoolean();
                    pendingRefs.Add(() => FillFields(c, ce));
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement ch in children.EnumerateArray())
                    BuildObject(ch, "GameObject").transform.SetParent(go.transform, false);
            return go;
        }

        void FillFields(object target, JsonElement e)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name.StartsWith("$") || p.Name == "name" && target is Object) continue;
                FieldInfo f = SerializedFields.Find(target.GetType(), p.Name)
                    ?? throw new InvalidDataException(target.GetType().FullName + " has no serialized field '" + p.Name + "'");
                f.SetValue(target, ReadValue(p.Value, f.FieldType));
            }
        }

        object ReadValue(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt32()) : Enum.Parse(t, e.GetString());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (t.IsArray || SerializedFields.IsList(t))
            {
                Type et = SerializedFields.ElementOf(t);
                var items = e.EnumerateArray().ToArray();
                IList list = t.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++)
                    if (t.IsArray) list[i] = ReadValue(items[i], et); else list.Add(ReadValue(items[i], et));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t)) return ReadReference(e, t);
            object obj = SerializedFields.New(t);
            FillFields(obj, e);
            return obj;
        }

        object ReadReference(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Object)
            {
                Object inline = CreateAsset(e.GetProperty("$type").GetString());
                if (!t.IsInstanceOfType(inline)) throw new InvalidDataException(inline.GetType() + " is not a " + t);
                inline.name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : inline.GetType().Name;
                FillFields(inline, e);
                return inline;
            }
            string s = e.GetString();
            if (s == "." || s.StartsWith("./"))
            {
                if (prefabRoot == null) return null;
                Transform at = s == "." ? prefabRoot.transform : prefabRoot.transform.Find(s.Substring(2))
                    ?? throw new InvalidDataException("no object at '" + s + "' in prefab " + path);
                return t == typeof(GameObject) ? (object)at.gameObject : at.gameObject.GetComponent(t)
                    ?? throw new InvalidDataException("no " + t.Name + " at '" + s + "' in prefab " + path);
            }
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(TextAsset) && t != typeof(Object))
            {
                var blank = (Object)Activator.CreateInstance(t, true);
                blank.name = s;
                return blank;
            }
            return Resources.Load(s, t) ?? throw new InvalidDataException("no asset '" + s + "' of type " + t.Name + " (from " + path + ")");
        }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        string[] scenePaths;

        /// <summary>A bundle file is JSON: {"scenes": ["Assets/Scenes/Level1.unity", ...]}.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.Start(() =>
            {
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        var bundle = new AssetBundle { name = Path.GetFileName(path) };
                        bundle.scenePaths = doc.RootElement.GetProperty("scenes").EnumerateArray().Select(s => s.GetString()).ToArray();
                        // Opening the same file a second time adds a second bundle. Unity would
                        // log an error that a bundle with the same files is already loaded and
                        // give a null bundle.
                        loaded.Add(bundle);
                        request.assetBundle = bundle;
                    }
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is UnauthorizedAccessException)
                {
                    Debug.LogError("Unable to open archive file: " + path);
                }
            });
            return request;
        }

        public string[] GetAllScenePaths() { return (string[])scenePaths.Clone(); }

        /// <summary>
        /// The argument is ignored and only the scene list is dropped. Unity, given true, also
        /// destroys the objects that were loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); }

        internal static bool HoldsScene(string nameOrPath, string sceneName)
        {
            return loaded.Any(b => b.scenePaths.Any(p => p == nameOrPath || Path.GetFileNameWithoutExtension(p) == sceneName));
        }

        internal static void ResetState() { loaded.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        Action open;
        internal AssetBundleCreateRequest() : base(0.5f, 1f, null) { }
        internal void Start(Action open)
        {
            this.open = open;
            EngineLoop.operations.Add(this);
        }
        /// <summary>
        /// Before the operation finishes, this is null. Unity's property instead stalls until the
        /// bundle has loaded.
        /// </summary>
        public AssetBundle assetBundle { get; internal set; }
        internal override void Finish() { open?.Invoke(); }
    }
}
