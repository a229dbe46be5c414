// Stand-in for UnityEngine.Resources and TextAsset (Unity 4): files under Engine.ResourcesFolder, views as prefabs, blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_bytes = new byte[0];
        public byte[] bytes { get { return m_bytes; } }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly HashSet<string> loading = new HashSet<string>();

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = (systemTypeInstance == null ? "*" : systemTypeInstance.FullName) + "|" + path;
            Object o;
            if (cache.TryGetValue(key, out o) && o) return o;
            if (!loading.Add(key)) throw new InvalidOperationException("Resources.Load: '" + path + "' refers to itself");
            try { o = LoadUncached(path, systemTypeInstance); }
            finally { loading.Remove(key); }
            if (o != null) cache[key] = o;
            return o;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded at once and the request comes back done with progress 1, unlike
            // Unity, which loads in the background.
            return new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1f };
        }
        /// <summary>
        /// Empty body in this stub: nothing is unloaded.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        internal static void ClearCache() { cache.Clear(); }

        static Object LoadUncached(string path, Type type)
        {
            string last = path.Replace('\\', '/').TrimEnd('/');
            last = last.Substring(last.LastIndexOf('/') + 1);
            if (type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string prefab = FindFile(path, ".prefab");
                if (prefab != null)
                {
                    var root = ViewLoader.Load(prefab);
                    return type != null && typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : root;
                }
            }
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindFile(path, ".bytes") ?? FindFile(path, ".txt") ?? FindFile(path, "*");
                if (file != null) return new TextAsset { name = last, m_bytes = File.ReadAllBytes(file) };
                if (type == typeof(TextAsset)) return null;
            }
            // A missing asset gives null in Unity, but unless a TextAsset was asked for, this stub
            // makes a GameObject named after the last path part, with the requested component
            // added, or a blank instance of another non-abstract type.
            if (type == null || type == typeof(Object))
            {
                // Untyped and absent: a sound if the path names one, else an empty prefab.
                string low = path.ToLowerInvariant();
                type = low.Contains("audio") || low.Contains("sound") ? typeof(AudioClip) : typeof(GameObject);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Engine.assetDepth++;
                try
                {
                    var go = new GameObject(last);
                    return type == typeof(GameObject) ? (Object)go : go.AddComponent(type);
                }
                finally { Engine.assetDepth--; }
            }
            if (type.IsAbstract) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = last;
            return blank;
        }

        // <ResourcesFolder>/<path><ext>, matched without regard to case like Unity; ext "*" = any extension but .prefab/.meta.
        static string FindFile(string path, string ext)
        {
            var parts = path.Replace('\\', '/').Trim('/').Split('/');
            string dir = Engine.ResourcesFolder;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string next = null;
                foreach (var d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; if (Path.GetFileName(d) == parts[i]) break; }
                if (next == null) return null;
                dir = next;
            }
            if (!Directory.Exists(dir)) return null;
            string name = parts[parts.Length - 1], best = null;
            foreach (var f in Directory.GetFiles(dir))
            {
                string fn = Path.GetFileName(f), e = Path.GetExtension(f);
                if (!string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) continue;
                bool ok = ext == "*" ? (e != ".prefab" && e != ".meta") : string.Equals(e, ext, StringComparison.OrdinalIgnoreCase);
                if (!ok) continue;
                if (fn == name + e) return f;
                best = best ?? f;
            }
            return best;
        }
    }
}
