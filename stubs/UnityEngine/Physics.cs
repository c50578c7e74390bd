// Stand-in for UnityEngine's Camera, Physics, Collider and LayerMask (Unity is not rebuilt): an orthographic 2D camera and rays along +z against box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public struct LayerMask
    {
        private static readonly string[] s_arrName = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "NGUI", "PickingArea", "Click" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_arrName, layerName); }
    }

    public struct Ray
    {
        private Vector3 m_vOrigin;
        private Vector3 m_vDirection;

        public Ray(Vector3 origin, Vector3 direction) { m_vOrigin = origin; m_vDirection = direction.normalized; }

        public Vector3 origin { get { return m_vOrigin; } set { m_vOrigin = value; } }
        public Vector3 direction { get { return m_vDirection; } set { m_vDirection = value.normalized; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }

        // the nearest active BoxCollider (axis-aligned box: world centre, size by lossyScale) on a layer of the mask
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            float fBest = float.PositiveInfinity;
            List<BoxCollider> list = new List<BoxCollider>();
            foreach (GameObject root in Engine.SceneRoots.ToArray()) list.AddRange(root.GetComponentsInChildren<BoxCollider>());
            foreach (BoxCollider box in list)
            {
                if (!box.enabled || ((1 << box.gameObject.layer) & layerMask) == 0) continue;
                if (box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                Vector3 c = box.transform.TransformPoint(box.center);
                Vector3 s = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
                float t;
                if (!HitBox(ray, c, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)), out t) || t > maxDistance || t >= fBest) continue;
                fBest = t;
                hitInfo.collider = box;
            }
            return hitInfo.collider != null;
        }

        // slab test; t = 0 when the origin is inside
        private static bool HitBox(Ray ray, Vector3 c, Vector3 e, out float t)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = c[i] - e[i], hi = c[i] + e[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            // A ray whose origin is already inside the box counts here as a hit at distance 0.
            // Unity's Raycast does not report a collider that the ray starts inside.
            t = tMin;
            return true;
        }
    }

    // orthographic: world = position + (screen - centre) * (2 * orthographicSize / Screen.height); screen (0,0) bottom-left
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 1f;

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(p.x + (position.x - Screen.width * 0.5f) * k, p.y + (position.y - Screen.height * 0.5f) * k, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((position.x - p.x) / k + Screen.width * 0.5f, (position.y - p.y) / k + Screen.height * 0.5f, position.z - p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always runs along world +z from the converted point, ignoring the camera's
            // rotation. Unity's ray follows the camera's forward axis and, for a perspective
            // camera, fans out from the camera position.
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
        }
    }
}
