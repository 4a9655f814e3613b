// Stand-in for UnityEngine's 2D physics (Unity is not on this machine): Physics2D, Rigidbody2D, Collider2D,
// CircleCollider2D, BoxCollider2D, Collision2D, RaycastHit2D and ConstantForce2D. Plain and deterministic:
// Engine calls Physics2D.Simulate once per fixed step; bodies integrate gravity, forces and velocity; shapes are
// circles and axis-aligned boxes at transform.position + offset (scale and rotation ignored); an overlapping
// solid pair pushes its dynamic body out along the contact normal and stops it there; trigger and collision
// enter/exit messages go to the collider's object and to its body's object, as Unity sends them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D type;
        Vector2 v, force;
        float torque;
        public float mass = 1f, gravityScale = 1f, drag, angularVelocity;
        public RigidbodyConstraints2D constraints;

        // A static body does not move: switching to Static stops it, and its velocity stays zero.
        public RigidbodyType2D bodyType
        {
            get => type;
            set { type = value; if (value == RigidbodyType2D.Static) { v = Vector2.zero; angularVelocity = 0f; } }
        }
        public bool isKinematic { set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 velocity { get => v; set { if (type != RigidbodyType2D.Static) v = value; } }

        // ForceMode2D.Force: the sum of the step's forces acts over that step (dv = F / mass * dt).
        public void AddForce(Vector2 f) { force.x += f.x; force.y += f.y; }
        public void AddTorque(float t) => torque += t;

        internal override void OnEngineEnable() => Physics2D.Register(Physics2D.Bodies, this, true);
        internal override void OnEngineDisable() => Physics2D.Register(Physics2D.Bodies, this, false);

        internal void Step(float dt)
        {
            if (type == RigidbodyType2D.Dynamic)
            {
                Vector2 g = Physics2D.gravity;
                v.x = (v.x + (g.x * gravityScale + force.x / mass) * dt) / (1f + drag * dt);
                v.y = (v.y + (g.y * gravityScale + force.y / mass) * dt) / (1f + drag * dt);
                angularVelocity += torque / mass * dt * Mathf.Rad2Deg; // plain: inertia taken as the mass
            }
            force = Vector2.zero;
            torque = 0f;
            if (type == RigidbodyType2D.Static) return;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0f;
            if (v.x != 0f || v.y != 0f) Move(v.x * dt, v.y * dt);
            if (angularVelocity != 0f) transform.Rotate(new Vector3(0f, 0f, angularVelocity * dt));
        }

        internal void Move(float dx, float dy)
        {
            Vector3 p = transform.position;
            p.x += dx;
            p.y += dy;
            transform.position = p;
        }

        // Stops the part of the velocity that goes against the contact normal n.
        internal void Stop(Vector2 n)
        {
            float vn = v.x * n.x + v.y * n.y;
            if (vn < 0f) { v.x -= n.x * vn; v.y -= n.y * vn; }
        }
    }

    // Applies its force to the Rigidbody2D on the same object every fixed step (the level scene walks the runners with it).
    public class ConstantForce2D : Behaviour
    {
        public Vector2 force;
        internal override void OnEngineEnable() => Physics2D.Register(Physics2D.Forces, this, true);
        internal override void OnEngineDisable() => Physics2D.Register(Physics2D.Forces, this, false);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal override void OnEngineEnable() => Physics2D.Register(Physics2D.Colliders, this, true);
        internal override void OnEngineDisable() => Physics2D.Register(Physics2D.Colliders, this, false);

        internal Vector2 Center { get { Vector3 p = transform.position; return new Vector2(p.x + offset.x, p.y + offset.y); } }
        internal abstract Physics2D.Shape Shape { get; }

        // The Rigidbody2D on this object or else on the nearest parent; null means a static collider.
        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D b = t.gameObject.GetComponent<Rigidbody2D>();
                    if (b != null) return b;
                }
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Physics2D.Shape Shape => new Physics2D.Shape { C = Center, H = new Vector2(radius, radius), Circle = true };
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        internal override Physics2D.Shape Shape => new Physics2D.Shape { C = Center, H = new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f) };
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        // As in Unity: the transform of the hit collider's body when it has one, else the collider's.
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody2D b = collider.Body;
                return b != null ? b.transform : collider.transform;
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        internal static readonly List<ConstantForce2D> Forces = new List<ConstantForce2D>();
        static readonly bool[,] ignored = new bool[32, 32];
        static List<Pair> contacts = new List<Pair>();

        // The layer collision matrix (the scene sets the project's layer settings with it).
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        internal static void Register<T>(List<T> list, T item, bool on)
        {
            if (!on) list.Remove(item);
            else if (!list.Contains(item)) list.Add(item);
        }

        // For Engine.Reset: forget every body, collider, contact and setting.
        internal static void Reset()
        {
            Colliders.Clear(); Bodies.Clear(); Forces.Clear(); contacts.Clear();
            Array.Clear(ignored);
            gravity = new Vector2(0f, -9.81f);
        }

        internal struct Shape { public Vector2 C, H; public bool Circle; }

        struct Pair { public Collider2D A, B; public Rigidbody2D BodyA, BodyB; public bool Trigger; }

        sealed class SamePair : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y) => ReferenceEquals(x.A, y.A) && ReferenceEquals(x.B, y.B) || ReferenceEquals(x.A, y.B) && ReferenceEquals(x.B, y.A);
            public int GetHashCode(Pair p) => RuntimeHelpers.GetHashCode(p.A) ^ RuntimeHelpers.GetHashCode(p.B);
        }
        static readonly SamePair same = new SamePair();

        static bool Moves(Rigidbody2D b) => b != null && b.bodyType != RigidbodyType2D.Static;
        static bool Dynamic(Rigidbody2D b) => b != null && b.bodyType == RigidbodyType2D.Dynamic;
        static bool InMask(Collider2D c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        internal static void Simulate(float dt)
        {
            foreach (ConstantForce2D f in Forces.ToArray())
            {
                Rigidbody2D b = f.gameObject.GetComponent<Rigidbody2D>();
                if (b != null) b.AddForce(f.force);
            }
            foreach (Rigidbody2D b in Bodies.ToArray()) b.Step(dt);

            Collider2D[] cs = Colliders.ToArray();
            Rigidbody2D[] bs = new Rigidbody2D[cs.Length];
            for (int i = 0; i < cs.Length; i++) bs[i] = cs[i].Body;
            List<Pair> now = new List<Pair>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    Rigidbody2D ba = bs[i], bb = bs[j];
                    if (!Moves(ba) && !Moves(bb) || ba != null && ReferenceEquals(ba, bb)) continue;
                    if (ignored[cs[i].gameObject.layer, cs[j].gameObject.layer]) continue;
                    bool trigger = cs[i].isTrigger || cs[j].isTrigger;
                    if (!trigger && !Dynamic(ba) && !Dynamic(bb)) continue;
                    if (!Overlap(cs[i].Shape, cs[j].Shape, out Vector2 n, out float depth)) continue;
                    now.Add(new Pair { A = cs[i], B = cs[j], BodyA = ba, BodyB = bb, Trigger = trigger });
                    if (trigger) continue;
                    // n points from B to A: push the dynamic side(s) apart and stop them against the normal.
                    float share = Dynamic(ba) && Dynamic(bb) ? depth / 2f : depth;
                    if (Dynamic(ba)) { ba.Move(n.x * share, n.y * share); ba.Stop(n); }
                    if (Dynamic(bb)) { bb.Move(-n.x * share, -n.y * share); bb.Stop(new Vector2(-n.x, -n.y)); }
                }

            HashSet<Pair> before = new HashSet<Pair>(contacts, same), after = new HashSet<Pair>(now, same);
            List<Pair> old = contacts;
            contacts = now;
            foreach (Pair p in old)
                if (!after.Contains(p)) Notify(p, false, Colliders.Contains(p.A), Colliders.Contains(p.B));
            foreach (Pair p in now)
                if (!before.Contains(p)) Notify(p, true, true, true);
        }

        static void Notify(Pair p, bool enter, bool toA, bool toB)
        {
            string message = (p.Trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter2D" : "Exit2D");
            if (toA) Deliver(p.A, p.BodyA, message, p.Trigger ? p.B : new Collision2D { collider = p.B });
            if (toB) Deliver(p.B, p.BodyB, message, p.Trigger ? p.A : new Collision2D { collider = p.A });
        }

        static void Deliver(Collider2D c, Rigidbody2D body, string message, object arg)
        {
            GameObject go = c.gameObject;
            Engine.Send(go, message, arg);
            if (body != null && !ReferenceEquals(body.gameObject, go)) Engine.Send(body.gameObject, message, arg);
        }

        // Penetration of a into b: n is the unit normal from b toward a, depth how far a must move along it.
        static bool Overlap(Shape a, Shape b, out Vector2 n, out float depth)
        {
            n = new Vector2(0f, 1f);
            depth = 0f;
            float dx = a.C.x - b.C.x, dy = a.C.y - b.C.y;
            if (a.Circle && b.Circle)
            {
                float d = (float)Math.Sqrt(dx * dx + dy * dy);
                depth = a.H.x + b.H.x - d;
                if (d > 1e-6f) n = new Vector2(dx / d, dy / d);
                return depth > 0f;
            }
            if (a.Circle != b.Circle)
            {
                Shape circle = a.Circle ? a : b, box = a.Circle ? b : a;
                float px = Math.Clamp(circle.C.x, box.C.x - box.H.x, box.C.x + box.H.x);
                float py = Math.Clamp(circle.C.y, box.C.y - box.H.y, box.C.y + box.H.y);
                float ex = circle.C.x - px, ey = circle.C.y - py, d = (float)Math.Sqrt(ex * ex + ey * ey);
                if (d > 1e-6f)
                {
                    depth = circle.H.x - d;
                    float s = a.Circle ? 1f : -1f;
                    n = new Vector2(s * ex / d, s * ey / d);
                    return depth > 0f;
                }
                // The circle's centre is inside the box: fall through to the box test with the circle's square.
            }
            float ox = a.H.x + b.H.x - Math.Abs(dx), oy = a.H.y + b.H.y - Math.Abs(dy);
            if (ox <= 0f || oy <= 0f) return false;
            if (ox < oy) { depth = ox; n = new Vector2(dx < 0f ? -1f : 1f, 0f); }
            else { depth = oy; n = new Vector2(0f, dy < 0f ? -1f : 1f); }
            return true;
        }

        // The nearest collider (triggers included, as Unity's default queriesHitTriggers) on the mask's layers;
        // a ray starting inside a collider hits it at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y), best = float.PositiveInfinity;
            if (len < 1e-9f) return hit;
            float ux = direction.x / len, uy = direction.y / len;
            foreach (Collider2D c in Colliders)
            {
                if (!InMask(c, layerMask)) continue;
                float t = Cast(c.Shape, origin, ux, uy);
                if (t >= 0f && t <= distance && t < best) { best = t; hit.collider = c; }
            }
            return hit;
        }

        static float Cast(Shape s, Vector2 o, float ux, float uy)
        {
            float fx = o.x - s.C.x, fy = o.y - s.C.y;
            if (s.Circle)
            {
                float b = fx * ux + fy * uy, c = fx * fx + fy * fy - s.H.x * s.H.x;
                if (c <= 0f) return 0f;
                float disc = b * b - c;
                return disc < 0f || b > 0f ? -1f : -b - (float)Math.Sqrt(disc);
            }
            float tmin = 0f, tmax = float.PositiveInfinity;
            if (!Slab(fx, ux, s.H.x, ref tmin, ref tmax) || !Slab(fy, uy, s.H.y, ref tmin, ref tmax)) return -1f;
            return tmin;
        }

        static bool Slab(float f, float u, float h, ref float tmin, ref float tmax)
        {
            if (Math.Abs(u) < 1e-9f) return Math.Abs(f) <= h;
            float t1 = (-h - f) / u, t2 = (h - f) / u;
            tmin = Math.Max(tmin, Math.Min(t1, t2));
            tmax = Math.Min(tmax, Math.Max(t1, t2));
            return tmin <= tmax;
        }

        // The first collider (triggers included) on the mask's layers that overlaps the box between the two corners.
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Shape area = new Shape
            {
                C = new Vector2((pointA.x + pointB.x) / 2f, (pointA.y + pointB.y) / 2f),
                H = new Vector2(Math.Abs(pointA.x - pointB.x) / 2f, Math.Abs(pointA.y - pointB.y) / 2f)
            };
            foreach (Collider2D c in Colliders)
                if (InMask(c, layerMask) && Overlap(c.Shape, area, out _, out _)) return c;
            return null;
        }
    }
}
