// Stand-in for Unity's serialization of components and assets: which fields Unity serializes, the blank
// placeholders Unity's scenes would have filled in, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] Of(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                 && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                        fields.Add(f);
            return cache[type] = fields.ToArray();
        }

        public static FieldInfo Find(Type type, string name) { return Of(type).LastOrDefault(f => f.Name == name); }

        public static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        public static Type ElementOf(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        /// <summary>A new value of a serialized type; a class with no parameterless constructor is made without one, as Unity does.</summary>
        public static object New(Type t)
        {
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray && t.GetArrayRank() == 1 || IsList(t))
            {
                Type e = ElementOf(t);
                return !e.IsArray && !IsList(e) && IsSerializable(e);
            }
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    /// <summary>
    /// Unity fills every serialized field from the scene; scenes are not written here, so a component
    /// of the game gets a blank stand-in object for each engine-typed field left null, and an empty
    /// array, list or string for each null one.
    /// </summary>
    internal static class Placeholders
    {
        public static void Fill(Component c)
        {
            if (c.GetType().Assembly != typeof(Object).Assembly) FillObject(c, c.gameObject, 0);
        }

        public static void FillObject(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
            {
                // A field hidden from the inspector is never set in a scene: it stays null.
                if (f.FieldType.IsValueType || f.GetValue(target) != null || f.IsDefined(typeof(HideInInspector), true)) continue;
                Type ft = f.FieldType;
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (SerializedFields.IsList(ft)) v = Activator.CreateInstance(ft);
                else if (typeof(Object).IsAssignableFrom(ft)) v = Blank(ft, f.Name, owner);
                else if (depth < 7 && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    v = Activator.CreateInstance(ft);
                    FillObject(v, owner, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        static Object Blank(Type ft, string name, GameObject owner)
        {
            if (ft.Assembly != typeof(Object).Assembly || ft.IsAbstract || ft == typeof(Object)) return null;
            // Unity leaves an unassigned object field null. Here an owner gets a new child object
            // named after the field, and the field receives that child or a new component on it. A
            // ScriptableObject or other asset with no owner gets nothing.
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null) return null;
                var go = new GameObject(name, owner.isAsset);
                go.transform.SetParent(owner.transform, false);
                return ft == typeof(GameObject) ? (Object)go : go.AddComponent(ft);
            }
            if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = (Object)Activator.CreateInstance(ft, true);
            o.name = name;
            return o;
        }
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map, true);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (src.activeSelf) root.SetActive(true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, bool isRoot)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            if (isRoot) go.SetActive(false); else if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            go.transform.CopyFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                if (copy is Behaviour b)
                {
                    b.enabled = ((Behaviour)c).enabled;
                    EngineLoop.RegisterBehaviour(b);
                }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, map, false).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields.Of(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        internal static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map), i);
                return r;
            }
            if (SerializedFields.IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) r.Add(CloneValue(item, map));
                return r;
            }
            FieldInfo[] fields = SerializedFields.Of(t);
            if (t.IsValueType && fields.All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum)) return v;
            object copy = SerializedFields.New(t);
            foreach (FieldInfo f in fields) f.SetValue(copy, CloneValue(f.GetValue(v), map));
            return copy;
        }
    }
}
