// Stand-in for UnityEngine.Object (Unity is not rebuilt): Unity's null rule, name, Instantiate (deep copy of a tree, references inside it remapped), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nNextID = 0;

        internal bool m_bDestroyed = false;
        internal string m_strName = "";
        private int m_nInstanceID = ++s_nNextID;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_strName; }
        internal virtual void SetName(string strName) { m_strName = strName; }
        #region Null rule
        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool bNullA = IsNull(a), bNullB = IsNull(b);
            if (bNullA || bNullB) return bNullA && bNullB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o)
        {
            if (o == null) return IsNull(this);
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode() { return m_nInstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        #endregion

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        // a root of the scene, at the original's world position and rotation
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject pSource = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
            if (pSource == null)
                return CloneAsset(original);

            Dictionary<object, object> mapCopy = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject pCopy = ObjectCloner.CloneTree(pSource, mapCopy);
            pCopy.m_strName = pSource.name + "(Clone)";
            pCopy.transform.localPosition = pSource.transform.position;
            pCopy.transform.localRotation = pSource.transform.rotation;
            Engine.AddRoot(pCopy);
            GameObject.RefreshTree(pCopy);
            return original is GameObject ? pCopy : (Object)mapCopy[original];
        }

        // a plain asset (TextAsset, AudioClip...): a member-wise copy
        private static Object CloneAsset(Object original)
        {
            Object pCopy = (Object)original.MemberwiseClone();
            pCopy.m_nInstanceID = ++s_nNextID;
            pCopy.m_strName = original.m_strName + "(Clone)";
            return pCopy;
        }
        #endregion

        #region Destroy
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            DestroyNow(obj);
        }

        // no scene is unloaded here: every object stays
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            GameObject pObj = obj is GameObject ? (GameObject)obj : obj is Component ? ((Component)obj).gameObject : null;
            if (pObj != null && pObj.transform.root.gameObject.m_bAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            // Given a Transform, this stub destroys its whole GameObject tree. Unity refuses to
            // destroy a Transform, logs an error and leaves the object in place.
            if (obj is GameObject)
                GameObject.DestroyTree((GameObject)obj);
            else if (obj is Transform)
                GameObject.DestroyTree(((Transform)obj).gameObject);
            else if (obj is Component)
                ((Component)obj).gameObject.DestroyComponent((Component)obj);
            else
                obj.m_bDestroyed = true;
        }
        #endregion
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    // Instantiate's deep copy: every component's fields, serializable plain objects, arrays and lists;
    // references into the copied tree point at the copies, others stay.
    internal static class ObjectCloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_mapFields = new Dictionary<Type, List<FieldInfo>>();

        public static GameObject CloneTree(GameObject pSource, Dictionary<object, object> mapCopy)
        {
            List<KeyValuePair<Component, Component>> listPair = new List<KeyValuePair<Component, Component>>();
            GameObject pCopy = CopyObjects(pSource, mapCopy, listPair);
            foreach (KeyValuePair<Component, Component> kv in listPair)
            {
                foreach (FieldInfo f in GetFields(kv.Key.GetType()))
                {
                    object value;
                    if (TryCopyValue(f.FieldType, f.GetValue(kv.Key), mapCopy, out value))
                        f.SetValue(kv.Value, value);
                }
            }
            return pCopy;
        }

        private static GameObject CopyObjects(GameObject pSource, Dictionary<object, object> mapCopy, List<KeyValuePair<Component, Component>> listPair)
        {
            GameObject pCopy = new GameObject(pSource.name, false);
            pCopy.m_bActiveSelf = pSource.m_bActiveSelf;
            pCopy.m_nLayer = pSource.m_nLayer;
            Transform trSrc = pSource.transform, trCopy = pCopy.transform;
            trCopy.m_vLocalPosition = trSrc.m_vLocalPosition;
            trCopy.m_qLocalRotation = trSrc.m_qLocalRotation;
            trCopy.m_vLocalScale = trSrc.m_vLocalScale;
            mapCopy[pSource] = pCopy;
            mapCopy[trSrc] = trCopy;
            foreach (Component c in pSource.m_listComponent)
            {
                if (c is Transform) continue;
                Component cc = pCopy.CreateComponent(c.GetType());
                if (c is Behaviour) ((Behaviour)cc).m_bEnabled = ((Behaviour)c).m_bEnabled;
                mapCopy[c] = cc;
                listPair.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in trSrc.m_listChild)
            {
                GameObject pChild = CopyObjects(child.gameObject, mapCopy, listPair);
                pChild.transform.m_pParent = trCopy;
                trCopy.m_listChild.Add(pChild.transform);
            }
            return pCopy;
        }

        // the instance fields of a type and its bases, down to (not into) the engine's own base classes
        internal static List<FieldInfo> GetFields(Type type)
        {
            List<FieldInfo> list;
            if (s_mapFields.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    // Private fields without [SerializeField] are kept too, as are auto-property
                    // backing fields, so Instantiate copies them onto the clone. Unity copies only
                    // serialized fields and leaves the others at the value the new component's
                    // constructor gives them.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    list.Add(f);
                }
            }
            s_mapFields[type] = list;
            return list;
        }

        private static bool IsPlainSerializable(Type t)
        {
            if (!t.IsClass || t.IsArray || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t == typeof(string) || t.Assembly == typeof(object).Assembly) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // false: the field's type is not copied (the copy keeps its constructor's value, as Unity does)
        private static bool TryCopyValue(Type type, object value, Dictionary<object, object> mapCopy, out object result)
        {
            result = value;
            if (type.IsValueType || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                object mapped;
                if (value != null && mapCopy.TryGetValue(value, out mapped)) result = mapped;
                return true;
            }
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                if (!IsCopyable(e)) return false;
                if (value == null) return true;
                Array src = (Array)value;
                Array dst = Array.CreateInstance(e, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object v;
                    TryCopyValue(e, src.GetValue(i), mapCopy, out v);
                    dst.SetValue(v, i);
                }
                result = dst;
                return true;
            }
            if (IsList(type))
            {
                Type e = type.GetGenericArguments()[0];
                if (!IsCopyable(e)) return false;
                if (value == null) return true;
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object o in src)
                {
                    object v;
                    TryCopyValue(e, o, mapCopy, out v);
                    dst.Add(v);
                }
                result = dst;
                return true;
            }
            // A plain object is copied by its runtime type, even when the field's declared type is
            // a base or interface type. An object reached twice through mapCopy stays shared
            // between the fields that pointed at it, and cycles survive. Unity's serializer,
            // without SerializeReference, stores such a field by its declared type, inline, so
            // shared references come out as separate copies.
            if (IsPlainSerializable(type) || (value != null && IsPlainSerializable(value.GetType())))
            {
                if (value == null) return true;
                object mapped;
                if (mapCopy.TryGetValue(value, out mapped)) { result = mapped; return true; }
                Type t = value.GetType();
                object copy;
                try { copy = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
                mapCopy[value] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(Flags))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        object v;
                        if (TryCopyValue(f.FieldType, f.GetValue(value), mapCopy, out v))
                            f.SetValue(copy, v);
                    }
                }
                result = copy;
                return true;
            }
            return false;
        }

        private static bool IsCopyable(Type t)
        {
            // Nested containers such as an array of arrays or a List of Lists count as copyable
            // here. Unity's serializer skips jagged arrays and nested lists, so a clone in Unity
            // would not carry them.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t)
                || (t.IsArray && IsCopyable(t.GetElementType())) || (IsList(t) && IsCopyable(t.GetGenericArguments()[0]));
        }
    }
}
