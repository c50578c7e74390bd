// Stand-in for NGUI's NGUITools and SpringPanel (NGUI 3.x is not rebuilt): adding children under a parent, activation, the UI sound volume.
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume { get; set; } = 1f;

    // a copy of the prefab under the parent, at its origin, on the parent's layer
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go) go.SetActive(state);
    }
}

// NGUI's scroll spring: the game only switches it off
public class SpringPanel : MonoBehaviour
{
}
