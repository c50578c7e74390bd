// Stand-in for UnityEngine's GameObject (Unity is not rebuilt): a named node with a Transform and components, activation with the lifecycle calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_listComponent = new List<Component>();
        internal Transform m_pTransform;
        internal bool m_bActiveSelf = true;
        internal bool m_bAsset = false;                 // a template loaded by Resources: outside the scene, no lifecycle
        internal bool m_bInScene = false;               // a root of the scene (Engine.SceneRoots)
        internal int m_nLayer = 0;

        // a GameObject outside the scene (templates and copies being built)
        internal GameObject(string name, bool bAsset)
        {
            m_strName = name;
            m_bAsset = bAsset;
            m_pTransform = new Transform();
            m_pTransform.m_pGameObject = this;
            m_listComponent.Add(m_pTransform);
        }

        #region Properties
        public Transform transform { get { return m_pTransform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get { return m_nLayer; } set { m_nLayer = value; } }
        public bool activeSelf { get { return m_bActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reads as inactive in this stub, where Unity throws
                // MissingReferenceException for any use of a destroyed GameObject.
                if (m_bDestroyed) return false;
                for (Transform t = m_pTransform; ; t = t.m_pParent)
                {
                    GameObject g = t.m_pGameObject;
                    if (!g.m_bActiveSelf || g.m_bAsset) return false;
                    if (t.m_pParent == null) return g.m_bInScene;
                }
            }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        #endregion

        #region Activation
        public void SetActive(bool value)
        {
            // On a destroyed object this returns quietly, unlike Unity, which throws
            // MissingReferenceException.
            if (m_bDestroyed || m_bActiveSelf == value) return;
            m_bActiveSelf = value;
            RefreshTree(this);
        }

        // brings the lifecycle state of a subtree in line with activeInHierarchy (Awake, OnEnable, OnDisable)
        internal static void RefreshTree(GameObject pObj)
        {
            if (pObj.m_bDestroyed) return;
            bool bActive = pObj.activeInHierarchy;
            foreach (Component c in pObj.m_listComponent.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.RefreshState(bActive);
            }
            if (!bActive) Engine.StopCoroutinesOf(pObj);
            foreach (Transform child in pObj.m_pTransform.m_listChild.ToArray())
            {
                if (child.m_pParent == pObj.m_pTransform) RefreshTree(child.m_pGameObject);
            }
        }
        #endregion

        #region Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = CreateComponent(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) mb.RefreshState(activeInHierarchy);
            return c;
        }

        internal Component CreateComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_pTransform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_pGameObject = this;
            m_listComponent.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_listComponent)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_listComponent)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_listComponent)
                if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        // without includeInactive: none when the object or an ancestor is inactive (templates count by their own active flags)
        private static void Collect<T>(GameObject pObj, bool bIncludeInactive, List<T> list, bool bFirstOnly)
        {
            if (!bIncludeInactive)
            {
                for (Transform t = pObj.m_pTransform.m_pParent; t != null; t = t.m_pParent)
                    if (!t.m_pGameObject.m_bActiveSelf) return;
            }
            CollectTree(pObj, bIncludeInactive, list, bFirstOnly);
        }

        private static void CollectTree<T>(GameObject pObj, bool bIncludeInactive, List<T> list, bool bFirstOnly)
        {
            if (!bIncludeInactive && !pObj.m_bActiveSelf) return;
            foreach (Component c in pObj.m_listComponent)
            {
                if (c is T)
                {
                    list.Add((T)(object)c);
                    if (bFirstOnly) return;
                }
            }
            foreach (Transform child in pObj.m_pTransform.m_listChild)
            {
                CollectTree(child.m_pGameObject, bIncludeInactive, list, bFirstOnly);
                if (bFirstOnly && list.Count > 0) return;
            }
        }
        #endregion

        #region Find
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject root in Engine.SceneRoots.ToArray())
            {
                GameObject g = FindIn(root, parts);
                if (g != null) return g;
            }
            return null;
        }

        // by path from a root, or by plain name anywhere (active objects only, as Unity)
        private static GameObject FindIn(GameObject root, string[] parts)
        {
            if (root.m_bDestroyed || !root.m_bActiveSelf) return null;
            if (parts.Length > 1)
            {
                if (root.name != parts[0]) return null;
                Transform t = root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            if (root.name == parts[0]) return root;
            foreach (Transform child in root.m_pTransform.m_listChild)
            {
                GameObject g = FindIn(child.m_pGameObject, parts);
                if (g != null) return g;
            }
            return null;
        }

        #endregion

        #region Destroy
        internal static void DestroyTree(GameObject pObj)
        {
            if (pObj.m_bDestroyed) return;
            // OnDisable first, while the tree still hangs together
            if (pObj.activeInHierarchy)
            {
                pObj.m_bActiveSelf = false;
                RefreshTree(pObj);
            }
            Transform parent = pObj.m_pTransform.m_pParent;
            if (parent != null) parent.m_listChild.Remove(pObj.m_pTransform);
            else Engine.RemoveRoot(pObj);
            pObj.m_pTransform.m_pParent = null;
            MarkDestroyed(pObj);
        }

        private static void MarkDestroyed(GameObject pObj)
        {
            foreach (Transform child in pObj.m_pTransform.m_listChild.ToArray())
                MarkDestroyed(child.m_pGameObject);
            foreach (Component c in pObj.m_listComponent.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) mb.CallDestroy();
                c.m_bDestroyed = true;
            }
            pObj.m_bDestroyed = true;
        }

        internal void DestroyComponent(Component c)
        {
            if (c is Transform) { DestroyTree(this); return; }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.RefreshState(false);
                Engine.StopCoroutinesOf(mb);
                mb.CallDestroy();
            }
            m_listComponent.Remove(c);
            c.m_bDestroyed = true;
        }
        #endregion
    }
}
