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

        internal override string GetName() { return m_pGameObject != null ? m_pGameObject.name : m_strName; }
        internal override void SetName(string strName) { if (m_pGameObject != null) m_pGameObject.name = strName; else m_strName = strName; }

        public T GetComponent<T>() { return m_pGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_pGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_pGameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_pGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_pGameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_pGameObject.GetComponentsInChildren<T>(includeInactive); }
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
                // Only a MonoBehaviour reacts to the flag. For other behaviours such as
                // AudioSource it is just stored, so disabling an AudioSource leaves its isPlaying
                // unchanged, unlike Unity, where a disabled AudioSource stops playing.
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
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutinesOf(this); }
        #endregion

        #region Invoke
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { Engine.CancelInvoke(this); }
        #endregion
    }
}
