// Stand-in for Unity: the physics part (2D rigid bodies, circle and box colliders, contacts, triggers, ray and circle
// casts). Plain: no friction, no joints, contacts never turn a body, boxes stay axis-aligned in world space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    /// <summary>The OnCollisionEnter2D argument: describes the other side of the contact.</summary>
    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        /// <summary>The cast's centre when it touches (the origin moved by distance).</summary>
        public Vector2 centroid;
        public float distance;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    /// <summary>
    /// Dynamic bodies move by velocity, gravity and forces and turn by angularVelocity; a dynamic body whose own object
    /// carries no Collider2D only turns. Kinematic bodies move only with their transform; not simulated ones take no
    /// part in physics.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public bool simulated = true;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float inertia = 1f;
        public float angularDrag = 0.05f;
        public CollisionDetectionMode2D collisionDetectionMode;
        [NonSerialized] public Vector2 velocity;
        /// <summary>Degrees per second about z.</summary>
        [NonSerialized] public float angularVelocity;
        [NonSerialized] internal Vector2 force;

        public Rigidbody2D() { Physics2D.bodies.Add(this); }

        /// <summary>Applied over the next step (velocity += force / mass * dt); ignored by kinematic bodies.</summary>
        public void AddForce(Vector2 force)
        {
            this.force += force;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            float dt = mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
            angularVelocity += torque / inertia * dt * (180f / MathF.PI);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;
        [NonSerialized] internal readonly int id;

        protected Collider2D()
        {
            id = ++Physics2D.lastId;
            Physics2D.colliders.Add(this);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public static class Physics2D
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static int lastId;
        static readonly HashSet<long> ignored = new HashSet<long>();
        static Dictionary<long, Pair> contacts = new Dictionary<long, Pair>();
        static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        class Pair
        {
            public Collider2D a, b;
            public bool trigger;
        }

        /// <summary>A collider's world shape for one step; kind 0 static, 1 kinematic, 2 dynamic.</summary>
        class Shape
        {
            public Collider2D c;
            public Rigidbody2D body;
            public bool circle;
            public Vector2 centre, half;
            public float radius;
            public int kind { get { return body == null ? 0 : body.isKinematic ? 1 : 2; } }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return CircleCast(origin, 0f, direction, distance, layerMask);
        }

        /// <summary>Nearest non-trigger collider in layerMask met by a circle moved from origin along direction.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            float len = direction.magnitude;
            if (len == 0f) return best;
            Vector2 d = direction / len;
            best.distance = distance;
            foreach (var s in shapes())
            {
                if (s.c.isTrigger || (layerMask & (1 << s.c.gameObject.layer)) == 0) continue;
                float t;
                Vector2 normal, point;
                if (!cast(s, origin, d, radius, out t, out normal, out point) || t > best.distance) continue;
                best.collider = s.c;
                best.distance = t;
                best.normal = normal;
                best.point = point;
                best.centroid = origin + d * t;
            }
            if (best.collider == null) best.distance = 0f;
            return best;
        }

        /// <summary>Accepts colliders of destroyed objects; only null references are skipped.</summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if ((object)collider1 == null || (object)collider2 == null) return;
            if (ignore) ignored.Add(key(collider1, collider2));
            else ignored.Remove(key(collider1, collider2));
        }

        internal static void ResetAll()
        {
            colliders.Clear();
            bodies.Clear();
            ignored.Clear();
            contacts.Clear();
        }

        /// <summary>
        /// One physics step: turns bodies without colliders of their own (keeping the world pose of dynamic bodies
        /// below them), integrates dynamic bodies in sub-steps short enough not to pass through the smallest collider,
        /// resolves contacts and sends the collision and trigger messages.
        /// </summary>
        internal static void Step(float dt)
        {
            bodies.RemoveAll(b => b == null);
            var turners = new List<Rigidbody2D>();
            var movers = new List<Rigidbody2D>();
            foreach (var b in bodies)
            {
                if (b.simulated && !b.isKinematic && b.gameObject.activeInHierarchy)
                    (b.GetComponent<Collider2D>() == null ? turners : movers).Add(b);
            }
            var poses = new List<(Vector3, Quaternion)>();
            foreach (var b in movers) poses.Add((b.transform.position, b.transform.rotation));
            foreach (var b in turners) turn(b, dt);
            for (int i = 0; i < movers.Count; i++)
            {
                var b = movers[i];
                b.transform.position = poses[i].Item1;
                b.transform.rotation = poses[i].Item2;
                turn(b, dt);
                b.velocity += (gravity * b.gravityScale + b.force / b.mass) * dt;
            }
            foreach (var b in bodies) b.force = Vector2.zero;

            var all = shapes();
            float minSize = float.MaxValue, maxMove = 0f;
            foreach (var s in all) minSize = Math.Min(minSize, s.circle ? s.radius : Math.Min(s.half.x, s.half.y));
            foreach (var b in movers) maxMove = Math.Max(maxMove, b.velocity.magnitude * dt);
            int steps = maxMove == 0f ? 1 : (int)Math.Min(200f, Math.Ceiling(maxMove / (0.5f * Math.Max(minSize, 0.01f))));
            float h = dt / steps;

            var touching = new Dictionary<long, Pair>();
            for (int k = 0; k < steps; k++)
            {
                foreach (var b in movers) move(all, b, b.velocity * h);
                for (int i = 0; i < all.Count; i++)
                    for (int j = i + 1; j < all.Count; j++)
                        touch(all, all[i], all[j], touching);
            }
            foreach (var p in contacts)
            {
                if (!p.Value.trigger || touching.ContainsKey(p.Key) || p.Value.a == null || p.Value.b == null) continue;
                p.Value.a.gameObject.SendMessageAll("OnTriggerExit2D", p.Value.b);
                p.Value.b.gameObject.SendMessageAll("OnTriggerExit2D", p.Value.a);
            }
            contacts = touching;
        }

        static void turn(Rigidbody2D b, float dt)
        {
            b.angularVelocity *= 1f / (1f + dt * b.angularDrag);
            if (b.angularVelocity == 0f) return;
            var e = b.transform.eulerAngles;
            b.transform.rotation = Quaternion.Euler(e.x, e.y, e.z + b.angularVelocity * dt);
        }

        /// <summary>Moves a body in world space together with the shapes of its colliders.</summary>
        static void move(List<Shape> all, Rigidbody2D b, Vector2 delta)
        {
            if (delta.x == 0f && delta.y == 0f) return;
            var p = b.transform.position;
            b.transform.position = new Vector3(p.x + delta.x, p.y + delta.y, p.z);
            foreach (var s in all) if (s.body == b) s.centre += delta;
        }

        static long key(Collider2D a, Collider2D b)
        {
            return a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
        }

        /// <summary>Enabled colliders of active objects whose body (if any) is simulated, in world space.</summary>
        static List<Shape> shapes()
        {
            colliders.RemoveAll(c => c == null);
            var list = new List<Shape>();
            foreach (var c in colliders)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                var body = c.GetComponent<Rigidbody2D>();
                if (body != null && !body.simulated) continue;
                var t = c.transform;
                Vector3 scale = t.lossyScale;
                var s = new Shape { c = c, body = body };
                if (c is CircleCollider2D circle)
                {
                    s.circle = true;
                    s.radius = circle.radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
                }
                else s.half = new Vector2(Math.Abs(((BoxCollider2D)c).size.x * scale.x), Math.Abs(((BoxCollider2D)c).size.y * scale.y)) * 0.5f;
                float angle = t.eulerAngles.z * MathF.PI / 180f;
                float ox = c.offset.x * scale.x, oy = c.offset.y * scale.y;
                Vector3 p = t.position;
                s.centre = new Vector2(p.x + ox * MathF.Cos(angle) - oy * MathF.Sin(angle), p.y + ox * MathF.Sin(angle) + oy * MathF.Cos(angle));
                list.Add(s);
            }
            return list;
        }

        /// <summary>
        /// Tests one pair; a new contact pushes out and bounces dynamic bodies (triggers excepted) and sends the enter
        /// messages at once. Kinematic pairs and static pairs never touch.
        /// </summary>
        static void touch(List<Shape> all, Shape a, Shape b, Dictionary<long, Pair> touching)
        {
            int ka = a.kind, kb = b.kind;
            if (ka == kb && ka < 2 || a.body != null && a.body == b.body) return;
            if (!a.c.enabled || !b.c.enabled || ignored.Contains(key(a.c, b.c))) return;
            Vector2 n, point;
            float depth;
            if (!overlap(a, b, out n, out depth, out point)) return;
            bool trigger = a.c.isTrigger || b.c.isTrigger;
            if (!trigger && (ka == 2 || kb == 2)) resolve(all, a, b, n, depth);
            long id = key(a.c, b.c);
            if (touching.ContainsKey(id)) return;
            touching[id] = new Pair { a = a.c, b = b.c, trigger = trigger };
            if (contacts.ContainsKey(id)) return;
            if (trigger)
            {
                a.c.gameObject.SendMessageAll("OnTriggerEnter2D", b.c);
                b.c.gameObject.SendMessageAll("OnTriggerEnter2D", a.c);
                return;
            }
            var contact = new ContactPoint2D[] { new ContactPoint2D { point = point } };
            a.c.gameObject.SendMessageAll("OnCollisionEnter2D", new Collision2D { collider = b.c, gameObject = b.c.gameObject, contacts = contact });
            b.c.gameObject.SendMessageAll("OnCollisionEnter2D", new Collision2D { collider = a.c, gameObject = a.c.gameObject, contacts = contact });
        }

        /// <summary>Pushes the dynamic side(s) apart along n (from a to b) and reflects the normal velocity.</summary>
        static void resolve(List<Shape> all, Shape a, Shape b, Vector2 n, float depth)
        {
            float e = Math.Max(a.c.sharedMaterial == null ? 0f : a.c.sharedMaterial.bounciness, b.c.sharedMaterial == null ? 0f : b.c.sharedMaterial.bounciness);
            bool da = a.kind == 2, db = b.kind == 2;
            float share = da && db ? 0.5f : 1f;
            if (da) move(all, a.body, n * (-depth * share));
            if (db) move(all, b.body, n * (depth * share));
            Vector2 va = da ? a.body.velocity : Vector2.zero, vb = db ? b.body.velocity : Vector2.zero;
            float approach = Vector2.Dot(va - vb, n);
            if (approach <= 0f) return;
            float j = (1f + e) * approach * share;
            if (da) a.body.velocity = va - n * j;
            if (db) b.body.velocity = vb + n * j;
        }

        /// <summary>Circle-circle and circle-box overlap: normal from a to b, depth, and the contact point.</summary>
        static bool overlap(Shape a, Shape b, out Vector2 n, out float depth, out Vector2 point)
        {
            n = point = Vector2.zero;
            depth = 0f;
            if (!a.circle && !b.circle) return false;
            if (!a.circle)
            {
                bool hit = overlap(b, a, out n, out depth, out point);
                n = -n;
                return hit;
            }
            if (b.circle)
            {
                Vector2 d = b.centre - a.centre;
                float dist = d.magnitude;
                depth = a.radius + b.radius - dist;
                if (depth <= 0f) return false;
                n = dist > 0f ? d / dist : new Vector2(0f, 1f);
                point = a.centre + n * (a.radius - depth * 0.5f);
                return true;
            }
            Vector2 rel = a.centre - b.centre;
            var q = new Vector2(Math.Clamp(rel.x, -b.half.x, b.half.x), Math.Clamp(rel.y, -b.half.y, b.half.y));
            if (q.x != rel.x || q.y != rel.y)
            {
                Vector2 diff = rel - q;
                float dist = diff.magnitude;
                depth = a.radius - dist;
                if (depth <= 0f) return false;
                n = -diff / dist;
                point = b.centre + q;
                return true;
            }
            // The centre is inside the box: out through the nearest face.
            float gx = b.half.x - Math.Abs(rel.x), gy = b.half.y - Math.Abs(rel.y);
            if (gx < gy)
            {
                float sx = rel.x < 0f ? -1f : 1f;
                n = new Vector2(-sx, 0f);
                depth = a.radius + gx;
                point = b.centre + new Vector2(sx * b.half.x, rel.y);
            }
            else
            {
                float sy = rel.y < 0f ? -1f : 1f;
                n = new Vector2(0f, -sy);
                depth = a.radius + gy;
                point = b.centre + new Vector2(rel.x, sy * b.half.y);
            }
            return true;
        }

        /// <summary>
        /// Casts a circle of radius r from o along the unit direction d against one shape; shapes that already hold the
        /// cast's start are not hit.
        /// </summary>
        static bool cast(Shape s, Vector2 o, Vector2 d, float r, out float t, out Vector2 normal, out Vector2 point)
        {
            normal = point = Vector2.zero;
            if (s.circle)
            {
                if (!castCircle(s.centre, s.radius + r, o, d, out t)) return false;
                normal = (o + d * t - s.centre) / (s.radius + r);
                point = s.centre + normal * s.radius;
                return true;
            }
            // The box grown by r, then its rounded corners.
            Vector2 lo = s.centre - s.half - new Vector2(r, r), hi = s.centre + s.half + new Vector2(r, r);
            float tIn = float.MinValue, tOut = float.MaxValue;
            int axis = 0;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, l = i == 0 ? lo.x : lo.y, u = i == 0 ? hi.x : hi.y;
                if (di == 0f)
                {
                    if (oi <= l || oi >= u) { t = 0f; return false; }
                    continue;
                }
                float t1 = (l - oi) / di, t2 = (u - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tIn) { tIn = t1; axis = i; }
                tOut = Math.Min(tOut, t2);
            }
            t = tIn;
            if (tIn > tOut || tIn < 0f) return false;
            Vector2 c = o + d * t, rel = c - s.centre;
            bool inX = Math.Abs(rel.x) <= s.half.x, inY = Math.Abs(rel.y) <= s.half.y;
            if (inX || inY)
            {
                normal = axis == 0 ? new Vector2(d.x > 0f ? -1f : 1f, 0f) : new Vector2(0f, d.y > 0f ? -1f : 1f);
                point = c - normal * r;
                return true;
            }
            var corner = s.centre + new Vector2(rel.x < 0f ? -s.half.x : s.half.x, rel.y < 0f ? -s.half.y : s.half.y);
            if (r == 0f || !castCircle(corner, r, o, d, out t)) return false;
            normal = (o + d * t - corner) / r;
            point = corner;
            return true;
        }

        /// <summary>First t >= 0 at which o + d t lies on the circle; false when o is inside or the ray misses.</summary>
        static bool castCircle(Vector2 centre, float radius, Vector2 o, Vector2 d, out float t)
        {
            Vector2 m = o - centre;
            float b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - radius * radius;
            float disc = b * b - c;
            t = -b - MathF.Sqrt(Math.Max(disc, 0f));
            return c > 0f && disc >= 0f && t >= 0f && radius > 0f;
        }
    }
}
