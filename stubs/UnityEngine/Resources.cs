// Stand-in for UnityEngine's Resources (Unity is not rebuilt): reads src/Assets/Resources; .prefab files in the plain layout that the README describes become inactive template GameObjects; a .guiskin file a blank GUISkin.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static string s_strRoot;
        private static readonly Dictionary<string, Object> s_mapAsset = new Dictionary<string, Object>();

        #region Folders
        // src/Assets/Resources, found by walking up from the program's folder, then from the current one
        internal static string ResourcesFolder
        {
            get
            {
                // Only this one folder is searched. Unity merges every folder named Resources
                // anywhere under Assets, so an asset kept in another Resources folder is not found
                // here.
                if (s_strRoot != null) return s_strRoot;
                foreach (string strStart in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (DirectoryInfo d = new DirectoryInfo(strStart); d != null; d = d.Parent)
                    {
                        string strPath = Path.Combine(d.FullName, "src", "Assets", "Resources");
                        if (Directory.Exists(strPath)) return s_strRoot = strPath;
                    }
                }
                Debug.LogError("Resources: no src/Assets/Resources above " + AppContext.BaseDirectory);
                return s_strRoot = Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "Resources");
            }
        }

        internal static string AssetsFolder { get { return Path.GetDirectoryName(ResourcesFolder); } }

        internal static void ClearCache()
        {
            s_strRoot = null;
            s_mapAsset.Clear();
        }

        // the folder of a Resources path, matched by name (exact case first)
        private static string FindFolder(string[] arrPart, int nCount)
        {
            string strDir = ResourcesFolder;
            for (int i = 0; i < nCount; i++)
            {
                if (!Directory.Exists(strDir)) return null;
                string strNext = Path.Combine(strDir, arrPart[i]);
                if (!Directory.Exists(strNext))
                {
                    strNext = Directory.GetDirectories(strDir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), arrPart[i], StringComparison.OrdinalIgnoreCase));
                    if (strNext == null) return null;
                }
                strDir = strNext;
            }
            return Directory.Exists(strDir) ? strDir : null;
        }

        private static string[] SplitPath(string path)
        {
            return path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static Type AssetType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".txt": case ".json": case ".bytes": case ".csv": case ".xml": return typeof(TextAsset);
                case ".png": case ".jpg": case ".jpeg": case ".tga": return typeof(Texture2D);
                case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
                case ".guiskin": return typeof(GUISkin);
            }
            return null;
        }

        private static bool Fits(Type assetType, Type wanted)
        {
            return assetType != null && (wanted.IsAssignableFrom(assetType) || (assetType == typeof(GameObject) && typeof(Component).IsAssignableFrom(wanted)));
        }
        #endregion

        #region Load
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] arrPart = SplitPath(path);
            if (arrPart.Length == 0) return null;
            string strDir = FindFolder(arrPart, arrPart.Length - 1);
            if (strDir == null) return null;
            string strName = arrPart[arrPart.Length - 1];
            string[] arrFile = Directory.GetFiles(strDir).Where(f => Fits(AssetType(f), systemTypeInstance)).ToArray();
            string file = arrFile.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == strName)
                ?? arrFile.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), strName, StringComparison.OrdinalIgnoreCase));
            if (file == null) return null;
            return AsType(LoadFile(file), systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        // the folder's files (not its subfolders), ordered by file name
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string[] arrPart = SplitPath(path ?? "");
            string strDir = FindFolder(arrPart, arrPart.Length);
            if (strDir == null) return new Object[0];
            List<string> listFile = Directory.GetFiles(strDir).Where(f => Fits(AssetType(f), systemTypeInstance)).ToList();
            listFile.Sort((a, b) => string.CompareOrdinal(Path.GetFileName(a), Path.GetFileName(b)));
            return listFile.Select(f => AsType(LoadFile(f), systemTypeInstance)).Where(o => o != null).ToArray();
        }

        private static Object AsType(Object asset, Type type)
        {
            if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static Object LoadFile(string file)
        {
            Object asset;
            if (s_mapAsset.TryGetValue(file, out asset)) return asset;
            string strName = Path.GetFileNameWithoutExtension(file);
            // Image files become a blank 4x4 Texture2D and sound files an empty AudioClip, each
            // only named after the file. Unity loads the real pixels, size and audio samples.
            Type type = AssetType(file);
            if (type == typeof(GameObject))
                asset = PrefabReader.Read(file, strName);
            else if (type == typeof(TextAsset))
            {
                byte[] arrBytes = File.ReadAllBytes(file);
                string strText;
                using (StreamReader sr = new StreamReader(new MemoryStream(arrBytes), Encoding.UTF8, true)) strText = sr.ReadToEnd();
                asset = new TextAsset(strName, strText);
            }
            else if (type == typeof(Texture2D))
                asset = new Texture2D(4, 4) { name = strName };
            else if (type == typeof(GUISkin))
                asset = new GUISkin { name = strName };
            else
                asset = new AudioClip { name = strName };
            s_mapAsset[file] = asset;
            return asset;
        }
        #endregion
    }

    // The plain prefab layout: "Name : Type Type", 4 spaces of indent per level, ".field = value" lines.
    internal static class PrefabReader
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Type> s_mapType = new Dictionary<string, Type>();

        private class CDeferred
        {
            public GameObject m_pOwner;
            public object m_pTarget;
            public MemberInfo m_pMember;
            public Type m_pType;
            public string m_strValue;
            public string m_strWhere;
        }

        public static GameObject Read(string file, string strName)
        {
            List<GameObject> listObj = new List<GameObject>();
            List<GameObject> listStack = new List<GameObject>();
            List<CDeferred> listDeferred = new List<CDeferred>();
            GameObject pRoot = null;
            string[] arrLine = File.ReadAllLines(file);
            for (int i = 0; i < arrLine.Length; i++)
            {
                string strLine = arrLine[i].Replace("\t", "    ").TrimEnd();
                string strContent = strLine.Trim();
                if (strContent.Length == 0 || strContent.StartsWith("#")) continue;
                string strWhere = Path.GetFileName(file) + ":" + (i + 1);
                int nLevel = (strLine.Length - strLine.TrimStart().Length) / 4;

                if (strContent.StartsWith("."))
                {
                    if (listStack.Count == 0) { Debug.LogError(strWhere + ": a field line before any object"); continue; }
                    GameObject pOwner = listStack[Math.Max(0, Math.Min(nLevel, listStack.Count) - 1)];
                    int nEq = strContent.IndexOf('=');
                    if (nEq < 0) { Debug.LogError(strWhere + ": '.field = value' expected"); continue; }
                    string strMember = strContent.Substring(1, nEq - 1).Trim();
                    string strValue = strContent.Substring(nEq + 1).TrimStart();
                    try { SetMember(pOwner, strMember, strValue, listDeferred, strWhere); }
                    catch (Exception e) { Debug.LogError(strWhere + ": " + strMember + " = " + strValue + ": " + e.Message); }
                    continue;
                }

                int nColon = strContent.IndexOf(':');
                string strObjName = (nColon < 0 ? strContent : strContent.Substring(0, nColon)).Trim();
                nLevel = Math.Min(nLevel, listStack.Count);
                if (nLevel == 0 && pRoot != null) { Debug.LogError(strWhere + ": a prefab has one root"); nLevel = 1; }
                GameObject pObj = new GameObject(strObjName, false);
                if (nLevel == 0)
                {
                    pRoot = pObj;
                    pObj.m_bAsset = true;
                    pObj.m_strName = strName;
                }
                else
                {
                    Transform trParent = listStack[nLevel - 1].transform;
                    pObj.transform.m_pParent = trParent;
                    trParent.m_listChild.Add(pObj.transform);
                }
                listStack.RemoveRange(nLevel, listStack.Count - nLevel);
                listStack.Add(pObj);
                listObj.Add(pObj);
                if (nColon < 0) continue;
                foreach (string strType in strContent.Substring(nColon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Type t = FindType(strType);
                    if (t == null) Debug.LogError(strWhere + ": unknown component type " + strType);
                    else if (t != typeof(Transform)) pObj.CreateComponent(t);
                }
            }
            if (pRoot == null) { Debug.LogError(file + ": empty prefab"); return null; }

            foreach (CDeferred d in listDeferred)
            {
                try { SetDeferred(d, listObj); }
                catch (Exception e) { Debug.LogError(d.m_strWhere + ": " + d.m_strValue + ": " + e.Message); }
            }
            Bind(listObj);
            return pRoot;
        }

        #region Types
        internal static Type FindType(string strName)
        {
            Type t;
            if (s_mapType.TryGetValue(strName, out t)) return t;
            List<Assembly> listAsm = new List<Assembly>();
            try { listAsm.Add(Assembly.Load("Assembly-CSharp")); } catch (Exception) { }
            listAsm.Add(typeof(Object).Assembly);
            listAsm.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly asm in listAsm)
            {
                Type[] arrType;
                try { arrType = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { arrType = e.Types.Where(x => x != null).ToArray(); }
                t = arrType.FirstOrDefault(x => (x.Name == strName || x.FullName == strName) && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            if (t != null) s_mapType[strName] = t;
            return t;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        private static bool IsReference(Type t) { return typeof(Object).IsAssignableFrom(t) || t.Name == "EventDelegate"; }
        #endregion

        #region Fields
        private static void SetMember(GameObject pObj, string strMember, string strValue, List<CDeferred> listDeferred, string strWhere)
        {
            Transform tr = pObj.transform;
            switch (strMember)
            {
                case "active": pObj.m_bActiveSelf = (bool)Convert(strValue, typeof(bool)); return;
                case "layer":
                    int nLayer;
                    pObj.m_nLayer = int.TryParse(strValue, out nLayer) ? nLayer : LayerMask.NameToLayer(strValue);
                    if (pObj.m_nLayer < 0) throw new ArgumentException("unknown layer");
                    return;
                case "localPosition": tr.m_vLocalPosition = (Vector3)Convert(strValue, typeof(Vector3)); return;
                case "localScale": tr.m_vLocalScale = (Vector3)Convert(strValue, typeof(Vector3)); return;
                case "localEulerAngles": tr.localEulerAngles = (Vector3)Convert(strValue, typeof(Vector3)); return;
            }
            foreach (Component c in pObj.m_listComponent)
            {
                if (c is Transform) continue;
                MemberInfo m = FindMember(c.GetType(), strMember);
                if (m == null) continue;
                Type type = m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
                Type elem = ElementType(type);
                if (IsReference(type) || (elem != null && IsReference(elem)))
                    listDeferred.Add(new CDeferred { m_pOwner = pObj, m_pTarget = c, m_pMember = m, m_pType = type, m_strValue = strValue, m_strWhere = strWhere });
                else
                    SetValue(c, m, Convert(strValue, type));
                return;
            }
            throw new ArgumentException("no component of " + pObj.name + " has " + strMember);
        }

        private static MemberInfo FindMember(Type type, string strName)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(strName, Flags);
                if (f != null && !f.IsInitOnly) return f;
                PropertyInfo p = t.GetProperty(strName, Flags);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        private static void SetValue(object target, MemberInfo m, object value)
        {
            if (m is FieldInfo) ((FieldInfo)m).SetValue(target, value);
            else ((PropertyInfo)m).SetValue(target, value);
        }

        private static object GetValue(object target, MemberInfo m)
        {
            return m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target);
        }

        private static float[] Floats(string s)
        {
            return s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        }

        private static float At(float[] arr, int i, float fDefault) { return i < arr.Length ? arr[i] : fDefault; }

        private static object Convert(string s, Type t)
        {
            if (t == typeof(string)) return s;
            Type elem = ElementType(t);
            if (elem != null)
            {
                string[] arrItem = s.Length == 0 ? new string[0] : s.Split(new[] { ", " }, StringSplitOptions.None);
                IList list = t.IsArray ? (IList)Array.CreateInstance(elem, arrItem.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < arrItem.Length; i++)
                {
                    object v = Convert(arrItem[i].Trim(), elem);
                    if (t.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            s = s.Trim();
            if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            float[] f = Floats(s);
            if (t == typeof(Vector2)) return new Vector2(At(f, 0, 0f), At(f, 1, 0f));
            if (t == typeof(Vector3)) return new Vector3(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f));
            if (t == typeof(Quaternion)) return Quaternion.Euler(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f));
            if (t == typeof(Color)) return new Color(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f), At(f, 3, 1f));
            if (t == typeof(Rect)) return new Rect(At(f, 0, 0f), At(f, 1, 0f), At(f, 2, 0f), At(f, 3, 0f));
            throw new ArgumentException("cannot read a " + t.Name);
        }

        // UnityEngine.Object references ("res:Path" or an object of this prefab by name) and EventDelegates (a method name)
        private static void SetDeferred(CDeferred d, List<GameObject> listObj)
        {
            Type elem = ElementType(d.m_pType);
            Type t = elem ?? d.m_pType;
            string[] arrItem = d.m_strValue.Length == 0 ? new string[0] : d.m_strValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<object> listValue = new List<object>();
            foreach (string strRaw in arrItem)
            {
                string strItem = strRaw.Trim();
                object v;
                if (t.Name == "EventDelegate") v = MakeDelegate(t, d.m_pOwner, strItem);
                else if (strItem.StartsWith("res:")) v = Resources.Load(strItem.Substring(4).Trim(), t);
                else v = Resolve(listObj.Where(g => g.name == strItem), t);
                if (v == null) throw new ArgumentException("nothing found for " + strItem);
                listValue.Add(v);
            }
            if (elem == null)
            {
                SetValue(d.m_pTarget, d.m_pMember, listValue.Count > 0 ? listValue[0] : null);
                return;
            }
            IList list = d.m_pType.IsArray ? null : GetValue(d.m_pTarget, d.m_pMember) as IList;
            if (list == null)
            {
                list = d.m_pType.IsArray ? (IList)Array.CreateInstance(elem, listValue.Count) : (IList)Activator.CreateInstance(d.m_pType);
                SetValue(d.m_pTarget, d.m_pMember, list);
            }
            for (int i = 0; i < listValue.Count; i++)
            {
                if (d.m_pType.IsArray) list[i] = listValue[i]; else list.Add(listValue[i]);
            }
        }

        // the nearest component, on the object or its ancestors, whose type has the method
        private static object MakeDelegate(Type tDelegate, GameObject pOwner, string strMethod)
        {
            for (Transform tr = pOwner.transform; tr != null; tr = tr.m_pParent)
            {
                foreach (Component c in tr.m_pGameObject.m_listComponent)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    for (Type t = mb.GetType(); t != null; t = t.BaseType)
                    {
                        if (t.GetMethods(Flags).Any(m => m.Name == strMethod))
                            return Activator.CreateInstance(tDelegate, mb, strMethod);
                    }
                }
            }
            return null;
        }

        private static object Resolve(IEnumerable<GameObject> objs, Type t)
        {
            foreach (GameObject g in objs)
            {
                if (t == typeof(GameObject) || t == typeof(Object)) return g;
                Component c = g.GetComponent(t);
                if (c != null) return c;
            }
            return null;
        }
        #endregion

        #region Binding
        // a serialized field of a GameObject/Transform/component type (or an array/List of them) still empty gets the objects named like it
        private static void Bind(List<GameObject> listObj)
        {
            // Unity has no such step: a reference field that the prefab leaves unassigned stays
            // null there. Here it is filled from same-named objects of the prefab, which can give
            // references that Unity would not.
            foreach (GameObject pObj in listObj)
            {
                foreach (Component c in pObj.m_listComponent)
                {
                    if (c is Transform) continue;
                    foreach (FieldInfo f in ObjectCloner.GetFields(c.GetType()))
                    {
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        Type elem = ElementType(f.FieldType);
                        Type t = elem ?? f.FieldType;
                        object cur = f.GetValue(c);
                        if (elem != null && cur == null && !f.IsNotSerialized)
                        {
                            // Unity's serializer never leaves a serialized array or List null
                            cur = f.FieldType.IsArray ? Array.CreateInstance(elem, 0) : Activator.CreateInstance(f.FieldType);
                            f.SetValue(c, cur);
                        }
                        if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
                        IEnumerable<GameObject> named = listObj.Where(g => g.name == f.Name);
                        if (elem == null)
                        {
                            if (cur != null && (Object)cur) continue;
                            object v = Resolve(named, t);
                            if (v != null) f.SetValue(c, v);
                            continue;
                        }
                        if (cur != null && ((IList)cur).Count > 0) continue;
                        List<object> listValue = named.Select(g => Resolve(new[] { g }, t)).Where(v => v != null).ToList();
                        if (listValue.Count == 0) continue;
                        IList list = f.FieldType.IsArray ? (IList)Array.CreateInstance(elem, listValue.Count) : (IList)Activator.CreateInstance(f.FieldType);
                        for (int i = 0; i < listValue.Count; i++)
                        {
                            if (f.FieldType.IsArray) list[i] = listValue[i]; else list.Add(listValue[i]);
                        }
                        f.SetValue(c, list);
                    }
                }
            }
        }
        #endregion
    }
}
