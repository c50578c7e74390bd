/*
 * Makes an effect manager reachable through CProjectManager; its Start, Initialize and Update
 * bodies are empty, so it holds no state and does nothing.
 */
using UnityEngine;

public class CEffectManager : MonoBehaviour
{
    public static class ObjectName
    {
        public const string Owner = "EffectManager";
    }

    //----------------------------------------
    /// <summary> Effect 매니저 접근 포인터</summary>
    //----------------------------------------
    public static CEffectManager Get { get { return CProjectManager.Get.EffectManager; } }

    void Start()
    {
    }

    public void Initialize()
    {

    }

    void Update()
    {
    }
}
