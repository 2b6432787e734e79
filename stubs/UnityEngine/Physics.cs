// Stand-in for Unity's physics (UnityEngine.PhysicsModule): box colliders as axis-aligned world
// boxes, OnTriggerEnter once per frame for boxes that start to overlap, and Physics.Raycast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal bool Live => m_Enabled && !m_Destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                // Unity's bounds enclose the whole rotated box. Rotating the size vector can
                // instead shrink an axis: a unit cube turned 45° about z gets an x size of 0 here,
                // not about 1.41.
                Vector3 r = transform.rotation * s;
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(r.x), Math.Abs(r.y), Math.Abs(r.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        static HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static Collider[] Live() =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.Live).ToArray();

        /// <summary>Each pair whose boxes overlap now and did not last frame gets OnTriggerEnter both ways.</summary>
        internal static void DetectTriggers()
        {
            Collider[] all = Live();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if (all[i].bounds.Intersects(all[j].bounds)) now.Add(new KeyValuePair<Collider, Collider>(all[i], all[j]));
            foreach (var pair in now)
            {
                if (s_Touching.Contains(pair)) continue;
                // Every overlapping pair gets OnTriggerEnter here. Unity also needs a trigger
                // collider and a Rigidbody on one side.
                if (pair.Key.Live && pair.Value.Live) Send(pair.Key, pair.Value);
                if (pair.Key.Live && pair.Value.Live) Send(pair.Value, pair.Key);
            }
            s_Touching = now;
        }

        static void Send(Collider to, Collider other)
        {
            foreach (MonoBehaviour mb in to.gameObject.GetComponents<MonoBehaviour>())
                if (mb.m_Awoken && !mb.m_Destroyed) Engine.Call(mb, "OnTriggerEnter", other);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            bool hit = false;
            foreach (Collider c in Live())
            {
                if (!c.bounds.IntersectRay(ray, out float d) || d > best) continue;
                best = d;
                hit = true;
                hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return hit;
        }
    }
}
