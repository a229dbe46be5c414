// Stand-in for Unity's Instantiate: copies an object hierarchy, its components and their field values, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Keep = new object();   // "leave the copy's own value" (non-serialisable system objects)

        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                var copy = original.ShallowClone();
                copy.id = Object.NextId();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            Engine.assetDepth++;
            try { root = CopyTree(srcGo, null, map, pairs); }
            finally { Engine.assetDepth--; }
            root.name = srcGo.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), typeof(Component), map);
            root.transform.m_lp = position ?? srcGo.transform.position;
            root.transform.m_lr = rotation ?? srcGo.transform.rotation;
            Join(root);
            Engine.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            map[src] = go;
            if (!src.activeSelf) go.SetActive(false);
            var t = go.transform;
            map[src.transform] = t;
            if (parent != null) { t.m_parent = parent; parent.children.Add(t); }
            t.m_lp = src.transform.m_lp; t.m_lr = src.transform.m_lr; t.m_ls = src.transform.m_ls;
            foreach (var c in src.components)
            {
                if (c.destroyed || c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform.children)
                if (!child.go.destroyed) CopyTree(child.go, t, map, pairs);
            return go;
        }

        static void Join(GameObject go)
        {
            go.inScene = true;
            Engine.objects.Add(go);
            foreach (var c in go.components) if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            foreach (var child in go.transform.children) Join(child.go);
        }

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Every instance field is copied here, including private and [NonSerialized] ones, whereas
        /// Unity's Instantiate copies only serialised fields (public or [SerializeField]). In
        /// Unity, the other fields of a copy keep the values their constructors and initialisers
        /// set.
        /// </summary>
        static void CopyFields(object src, object dst, Type type, Type stop, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    var v = Copy(f.GetValue(src), map);
                    if (v != Keep) f.SetValue(dst, v);
                }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object m;
            var uo = v as Object;
            if (uo != null) return map.TryGetValue(uo, out m) ? m : uo;
            var type = v.GetType();
            if (v is Delegate) return Keep;   // Unity does not serialise delegates: the copy keeps its own
            if (type.IsValueType || v is string || v is Type || v is MemberInfo) return v;
            if (map.TryGetValue(v, out m)) return m;
            if (type.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Element(a.GetValue(i), map), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var x in (IList)v) nl.Add(Element(x, map));
                return nl;
            }
            // A [Serializable] class of the game: copied field by field (Unity serialises it); other objects: the copy keeps its own.
            if (type.IsSerializable && !(type.Namespace ?? "").StartsWith("System"))
            {
                var o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[v] = o;
                CopyFields(v, o, type, typeof(object), map);
                return o;
            }
            return Keep;
        }

        // An element of a copied list or array: a non-serialisable object is shared.
        static object Element(object x, Dictionary<object, object> map)
        {
            var c = Copy(x, map);
            return c == Keep ? x : c;
        }
    }
}
