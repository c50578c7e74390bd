// Stand-in for Unity's player loop (Unity is not rebuilt; Engine is not Unity API): the frame loop that the host and the tests drive, plus Time and Random.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        private class CInvoke
        {
            public MonoBehaviour m_pOwner;
            public string m_strMethod;
            public float m_fTime;
            public bool m_bDone;
        }

        private static readonly List<GameObject> s_listRoot = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_listBehaviour = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_listCoroutine = new List<Coroutine>();
        private static readonly List<CInvoke> s_listInvoke = new List<CInvoke>();
        private static readonly List<KeyValuePair<Object, float>> s_listDestroy = new List<KeyValuePair<Object, float>>();
        private static List<Action> s_listNextFrame = new List<Action>();
        private static readonly Dictionary<string, MethodInfo> s_mapMethod = new Dictionary<string, MethodInfo>();
        internal static int s_nFrame = 0;

        public static List<GameObject> SceneRoots { get { return s_listRoot; } }

        #region Driver
        public static void Reset()
        {
            foreach (GameObject g in s_listRoot.ToArray()) MarkDropped(g);
            s_listRoot.Clear();
            s_listBehaviour.Clear();
            s_listCoroutine.Clear();
            s_listInvoke.Clear();
            s_listDestroy.Clear();
            s_listNextFrame = new List<Action>();
            s_nFrame = 0;
            Random.InitState(12345);
            Input.Clear();
            GUI.DrawnLabels.Clear();
            Screen.Clear();
            Application.Clear();
            Resources.ClearCache();
            PlayerPrefs.Load();
        }

        private static void MarkDropped(GameObject g)
        {
            foreach (Transform child in g.m_pTransform.m_listChild) MarkDropped(child.m_pGameObject);
            foreach (Component c in g.m_listComponent) c.m_bDestroyed = true;
            g.m_bDestroyed = true;
            g.m_bInScene = false;
        }

        public static void Step()
        {
            s_nFrame++;

            List<Action> listAction = s_listNextFrame;
            s_listNextFrame = new List<Action>();
            foreach (Action a in listAction)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            // Start, before the first Update (also for behaviours that wake up during this pass)
            for (int nPass = 0; nPass < 100; nPass++)
            {
                bool bAny = false;
                foreach (MonoBehaviour mb in s_listBehaviour.ToArray())
                {
                    if (mb.m_bStarted || !mb.m_bEnabledCalled || mb.m_bDestroyed) continue;
                    bAny = true;
                    mb.m_bStarted = true;
                    IEnumerator routine = CallMethod(mb, "Start") as IEnumerator;
                    if (routine != null) StartCoroutine(mb, routine);
                }
                if (!bAny) break;
            }

            // Step calls no FixedUpdate at any point, unlike Unity, which calls FixedUpdate on its
            // fixed physics step.
            MonoBehaviour[] arrBehaviour = s_listBehaviour.ToArray();
            CallAll(arrBehaviour, "Update");

            foreach (Coroutine c in s_listCoroutine.ToArray())
            {
                if (c.m_bDone) continue;
                if (c.m_pOwner.m_bDestroyed || !c.m_pOwner.m_pGameObject.activeInHierarchy) { c.m_bDone = true; continue; }
                if (c.IsReady()) c.Advance();
            }
            s_listCoroutine.RemoveAll(c => c.m_bDone);

            RunInvokes();

            CallAll(arrBehaviour, "LateUpdate");

            GUI.DrawnLabels.Clear();
            CallAll(s_listBehaviour.ToArray(), "OnGUI");

            RunDestroys();
            s_listBehaviour.RemoveAll(mb => mb.m_bDestroyed);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        public static void RunSeconds(float s)
        {
            RunFrames((int)Math.Ceiling(s / FrameTime - 0.001));
        }

        public static void CallNextFrame(Action a) { s_listNextFrame.Add(a); }

        public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused); }

        internal static void SendToAll(string strMethod, object arg)
        {
            foreach (MonoBehaviour mb in s_listBehaviour.ToArray())
            {
                if (mb.m_bDestroyed || !mb.m_pGameObject.activeInHierarchy) continue;
                MethodInfo mi = FindMethod(mb.GetType(), strMethod, arg != null ? 1 : 0);
                if (mi == null) continue;
                try { mi.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, arg != null ? new object[] { arg } : null, null); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static void CallAll(MonoBehaviour[] arr, string strMethod)
        {
            foreach (MonoBehaviour mb in arr)
            {
                if (mb.m_bStarted && mb.m_bEnabledCalled && !mb.m_bDestroyed)
                    CallMethod(mb, strMethod);
            }
        }
        #endregion

        #region Scene and lifecycle
        internal static void AddRoot(GameObject g)
        {
            if (g.m_bAsset || g.m_bDestroyed || g.m_bInScene) return;
            g.m_bInScene = true;
            s_listRoot.Add(g);
        }

        internal static void RemoveRoot(GameObject g)
        {
            if (!g.m_bInScene) return;
            g.m_bInScene = false;
            s_listRoot.Remove(g);
        }

        internal static void Register(MonoBehaviour mb) { s_listBehaviour.Add(mb); }

        internal static void Unregister(MonoBehaviour mb)
        {
            CancelInvoke(mb);
            StopCoroutinesOf(mb);
        }

        // a method of that name and parameter count, public or not, on the type or its bases
        internal static MethodInfo FindMethod(Type type, string strName, int nParams)
        {
            string strKey = type.AssemblyQualifiedName + ":" + strName + ":" + nParams;
            MethodInfo mi;
            if (s_mapMethod.TryGetValue(strKey, out mi)) return mi;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == strName && m.GetParameters().Length == nParams && !m.IsGenericMethodDefinition) { mi = m; break; }
                }
            }
            s_mapMethod[strKey] = mi;
            return mi;
        }

        // a lifecycle call: exceptions are logged and the frame goes on, as in Unity
        internal static object CallMethod(MonoBehaviour mb, string strName)
        {
            MethodInfo mi = FindMethod(mb.GetType(), strName, 0);
            if (mi == null) return null;
            try { return mi.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            s_listDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        private static void RunDestroys()
        {
            float fNow = Time.time + 0.0001f;
            List<KeyValuePair<Object, float>> listDue = s_listDestroy.FindAll(kv => kv.Value <= fNow);
            s_listDestroy.RemoveAll(kv => kv.Value <= fNow);
            foreach (KeyValuePair<Object, float> kv in listDue) Object.DestroyNow(kv.Key);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (mb.m_bDestroyed || mb.m_pGameObject == null || !mb.m_pGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (mb.m_pGameObject != null ? mb.m_pGameObject.name : "") + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(mb, routine);
            s_listCoroutine.Add(c);
            c.Advance();
            return c;
        }

        // a coroutine waiting on one that just ended goes on at once, as in Unity
        internal static void ResumeWaitersOf(Coroutine done)
        {
            foreach (Coroutine c in s_listCoroutine.ToArray())
            {
                if (!c.m_bDone && c.m_pWait == done && c.IsReady() && c.m_pOwner.m_pGameObject.activeInHierarchy) c.Advance();
            }
        }

        internal static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine c in s_listCoroutine)
                if (c.m_pOwner == mb) c.m_bDone = true;
        }

        internal static void StopCoroutinesOf(GameObject g)
        {
            foreach (Coroutine c in s_listCoroutine)
                if (c.m_pOwner.m_pGameObject == g) c.m_bDone = true;
        }
        #endregion

        #region Invoke
        internal static void AddInvoke(MonoBehaviour mb, string strMethod, float fTime)
        {
            s_listInvoke.Add(new CInvoke { m_pOwner = mb, m_strMethod = strMethod, m_fTime = Time.time + Math.Max(0f, fTime) });
        }

        internal static void CancelInvoke(MonoBehaviour mb)
        {
            foreach (CInvoke inv in s_listInvoke)
                if (inv.m_pOwner == mb) inv.m_bDone = true;
        }

        private static void RunInvokes()
        {
            float fNow = Time.time + 0.0001f;
            foreach (CInvoke inv in s_listInvoke.ToArray())
            {
                if (inv.m_bDone || inv.m_fTime > fNow) continue;
                if (inv.m_pOwner.m_bDestroyed) { inv.m_bDone = true; continue; }
                inv.m_bDone = true;
                MethodInfo mi = FindMethod(inv.m_pOwner.GetType(), inv.m_strMethod, 0);
                if (mi == null)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.m_pOwner.GetType().Name + "." + inv.m_strMethod + " couldn't be called.");
                    continue;
                }
                try { mi.Invoke(inv.m_pOwner, BindingFlags.DoNotWrapExceptions, null, null, null); }
                catch (Exception e) { Debug.LogException(e); }
            }
            s_listInvoke.RemoveAll(inv => inv.m_bDone);
        }
        #endregion
    }

    /// <summary>
    /// Time here follows the frame counter alone. deltaTime is always 1/30 s, and time is the frame
    /// count divided by 30, so frame 45 gives 1.5 s. realtimeSinceStartup equals time. Unity
    /// instead measures real frame lengths, scales them by timeScale, and keeps
    /// realtimeSinceStartup on the wall clock.
    /// </summary>
    public class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)(Engine.s_nFrame * (1.0 / 30.0)); } }
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get { return Engine.s_nFrame; } }
    }

    /// <summary>
    /// The numbers come from System.Random, seeded with 12345 at load and again on each
    /// Engine.Reset, so every run repeats exactly. A given seed yields other numbers than in Unity,
    /// whose generator is a different algorithm and is seeded anew on each start.
    /// </summary>
    public static class Random
    {
        private static System.Random s_pRandom = new System.Random(12345);
        private static int s_nSeed = 12345;

        public static void InitState(int seed)
        {
            s_nSeed = seed;
            s_pRandom = new System.Random(seed);
        }

        public static int seed { get { return s_nSeed; } set { InitState(value); } }

        // [0, 1], both ends included
        public static float value { get { return (float)(s_pRandom.Next(0, 16777217) / 16777216.0); } }

        public static int Range(int min, int max) { return min < max ? s_pRandom.Next(min, max) : min; }
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}
