// Stand-in for Unity's Object: Unity null semantics, Instantiate (deep copy with internal references remapped), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool dead;
        internal string _name;
        static int nextId;
        internal int id = ++nextId;

        public string name
        {
            get => this is Component c && c.go != null ? c.go._name : _name;
            set { if (this is Component c && c.go != null) c.go._name = value; else _name = value; }
        }

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && dead);
        public override int GetHashCode() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.dead, bn = (object)b == null || b.dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public static void Destroy(Object obj) { if (obj != null) Host.QueueDestroy(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var g = obj is Component c ? c.go : obj as GameObject;
            if (g != null) g.transform.root.go.scene = Host.ddol;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original is Component oc ? oc.go : original as GameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                new Cloner().CopyFields(original, copy);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var cl = new Cloner();
            GameObject root = null;
            Host.Deferred(() =>
            {
                root = cl.Shell(srcGo, null);
                cl.Fill();
                root.name = srcGo.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
            }, false);
            return original is Component ? (Object)cl.map[original] : root;
        }
    }

    // Copies serialized state the way Unity's serializer does, remapping objects inside the copied hierarchy.
    class Cloner
    {
        internal readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        readonly List<(Component, Component, GameObject)> pairs = new List<(Component, Component, GameObject)>();
        static readonly Assembly engine = typeof(Object).Assembly;

        internal GameObject Shell(GameObject src, Transform parent)
        {
            var g = new GameObject(src._name, src.transform.GetType());
            map[src] = g;
            g._active = src._active;
            g.tag = src.tag;
            map[src.transform] = g.transform;
            pairs.Add((src.transform, g.transform, g));
            if (parent != null) { parent.children.Add(g.transform); g.transform.parent_ = parent; }
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = n;
                pairs.Add((c, n, g));
            }
            foreach (var ch in src.transform.children) Shell(ch.go, g.transform);
            return g;
        }

        internal void Fill()
        {
            foreach (var (s, d, g) in pairs)
            {
                CopyFields(s, d);
                if (s is Behaviour sb) ((Behaviour)d)._enabled = sb._enabled;
                if (!(d is Transform)) g.Attach(d);
            }
        }

        internal void CopyFields(object s, object d)
        {
            for (var t = s.GetType(); t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool all = t.Assembly == engine;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || (f.IsInitOnly && !all)) continue;
                    if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (t == typeof(Transform) && (f.Name == "parent_" || f.Name == "children")) continue;
                    var v = f.GetValue(s);
                    // A null field is copied as null here, whereas Unity's serializer gives a null
                    // array, List or plain serializable-class field an empty or default value and
                    // keeps null only for Object references.
                    if (v == null) { f.SetValue(d, null); continue; }
                    if (!all && !Serializable(v.GetType())) continue;
                    f.SetValue(d, Copy(v));
                }
            }
        }

        /// <summary>
        /// Nested collections such as int[][] or List&lt;List&lt;int&gt;&gt; pass this check and
        /// get copied, whereas Unity's serializer skips them.
        /// </summary>
        static bool Serializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.Assembly == engine || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            || (t.IsArray && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]));

        object Copy(object v)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Delegate del)
            {
                Delegate r = null;
                foreach (var x in del.GetInvocationList())
                    r = Delegate.Combine(r, x.Target != null && map.TryGetValue(x.Target, out var nt) ? Delegate.CreateDelegate(t, nt, x.Method) : x);
                return r;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i)), i);
                return na;
            }
            if (v is IDictionary dict)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) nd[Copy(e.Key)] = Copy(e.Value);
                return nd;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in list) nl.Add(Copy(x));
                return nl;
            }
            if (t.IsValueType && t.Assembly == engine) return v;
            if (t.Assembly != engine && (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly)) return v;
            if (map.TryGetValue(v, out var done)) return done;
            var n = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            // Recording each copied plain object in map means fields that shared one object keep
            // sharing its copy; Unity's serializer, without SerializeReference, stores each field
            // inline and gives each field its own copy.
            if (!t.IsValueType) map[v] = n;
            CopyFields(v, n);
            return n;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var s = (ScriptableObject)Activator.CreateInstance(t, true);
            s._name = "";
            Host.Call(s, "Awake");
            Host.Call(s, "OnEnable");
            return s;
        }
    }
}
