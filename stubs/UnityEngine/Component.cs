// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (Unity is not rebuilt): the lifecycle called by name, coroutines and Invoke through the Engine.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_pGameObject;

        public GameObject gameObject { get { return m_pGameObject; } }
        public Transform transform { get { return m_pGameObject != null ? m_pGameObject.m_pTransform : null; } }
        public string tag { get { return m_pGameObject.tag; } set { m_pGameObject.tag = value; } }

        internal override string GetName() { return m_pGameObject != null ? m_pGameObject.name : m_strName; }
        internal override void SetName(string strName) { if (m_pGameObject != null) m_pGameObject.name = strName; else m_strName = strName; }

        public T GetComponent<T>() { return m_pGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_pGameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_pGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_pGameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_pGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_pGameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_pGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_pGameObject.GetComponentInParent<T>(); }
        public bool CompareTag(string tag) { return m_pGameObject.CompareTag(tag); }

        public void SendMessage(string methodName) { m_pGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_pGameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_pGameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled == value) return;
                m_bEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && m_pGameObject != null) mb.RefreshState(m_pGameObject.activeInHierarchy);
            }
        }

        public bool isActiveAndEnabled { get { return m_bEnabled && m_pGameObject != null && m_pGameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken = false;
        internal bool m_bStarted = false;
        internal bool m_bEnabledCalled = false;         // OnEnable called, OnDisable not yet
        internal bool m_bDestroyCalled = false;

        #region Lifecycle
        // Awake on first activation, then OnEnable/OnDisable to follow (active && enabled)
        internal void RefreshState(bool bActive)
        {
            if (m_bDestroyed) return;
            if (bActive && !m_bAwoken)
            {
                m_bAwoken = true;
                Engine.Register(this);
                Engine.CallMethod(this, "Awake");
                if (m_bDestroyed) return;
                bActive = m_pGameObject.activeInHierarchy;
            }
            bool bShould = bActive && m_bEnabled && m_bAwoken;
            if (bShould && !m_bEnabledCalled)
            {
                m_bEnabledCalled = true;
                Engine.CallMethod(this, "OnEnable");
            }
            else if (!bShould && m_bEnabledCalled)
            {
                m_bEnabledCalled = false;
                Engine.CallMethod(this, "OnDisable");
            }
        }

        internal void CallDestroy()
        {
            if (m_bAwoken && !m_bDestroyCalled)
            {
                m_bDestroyCalled = true;
                Engine.CallMethod(this, "OnDestroy");
            }
            Engine.Unregister(this);
        }
        #endregion

        #region Coroutines
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo mi = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0) ?? Engine.FindMethod(GetType(), methodName, 1);
            if (mi == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = mi.Invoke(this, mi.GetParameters().Length == 1 ? new object[] { value } : null) as IEnumerator;
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutine(this, methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutinesOf(this); }
        #endregion

        #region Invoke
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
        #endregion

        public static void print(object message) { Debug.Log(message); }
    }
}
