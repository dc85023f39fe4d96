// Stand-in for Unity's 2D physics (Physics2D, Rigidbody2D, Collider2D, BoxCollider2D, PolygonCollider2D, Joint2D, DistanceJoint2D, RaycastHit2D, Collision2D): plain axis-aligned boxes, gravity/force/velocity integration, distance joints, raycasts and trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each fixed step (after FixedUpdate): dynamic bodies (mass 1) integrate gravity, forces and velocity
    /// (kinematic bodies only move by their velocity), distance joints pull their bodies back within distance,
    /// non-trigger boxes push dynamic bodies out of each other, and the pairs that overlap get
    /// OnTriggerEnter2D/Stay2D/Exit2D(Collider2D) or OnCollisionEnter2D/Exit2D(Collision2D) through SendMessage.
    /// Every collider is the axis-aligned box around its shape in world space.
    /// </summary>
    public static partial class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        private static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);
        private static readonly Dictionary<long, Contact> Contacts = new Dictionary<long, Contact>();

        static Physics2D()
        {
            Hosting.Engine.Resetting += () =>
            {
                gravity = DefaultGravity;
                queriesHitTriggers = true;
                Contacts.Clear();
            };
        }

        public static Vector2 gravity { get; set; } = DefaultGravity;

        /// <summary>Whether raycasts report trigger colliders.</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, distance, layerMask).ToArray();
        }

        /// <summary>Hits of the ray against every active collider's box, nearest first; a ray starting inside a box hits it at distance 0.</summary>
        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (length < 1e-12f || distance < 0f)
                return hits;
            float dx = direction.x / length, dy = direction.y / length;

            foreach (Collider2D collider in ActiveColliders())
            {
                if (collider.isTrigger && !queriesHitTriggers)
                    continue;
                if (((1 << collider.gameObject.layer) & layerMask) == 0)
                    continue;
                // This stub tests every shape against the axis-aligned box around its corners, so
                // a ray also hits a rotated box or a polygon in the empty corners of that box.
                // Unity casts against the collider's real shape.
                Box box = collider.WorldBox();
                float enter;
                if (!RayHitsBox(origin.x, origin.y, dx, dy, box, out enter) || enter > distance)
                    continue;
                hits.Add(new RaycastHit2D(collider, new Vector2(origin.x + dx * enter, origin.y + dy * enter), enter));
            }

            // Stable, so equal distances keep the colliders' creation order.
            var sorted = new List<RaycastHit2D>(hits.Count);
            foreach (RaycastHit2D hit in hits)
            {
                int at = sorted.Count;
                while (at > 0 && sorted[at - 1].distance > hit.distance)
                    at--;
                sorted.Insert(at, hit);
            }
            return sorted;
        }

        /// <summary>Slab test: the ray parameter where it enters the box (0 when it starts inside).</summary>
        private static bool RayHitsBox(float ox, float oy, float dx, float dy, Box box, out float enter)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            if (!Slab(ox, dx, box.MinX, box.MaxX, ref tMin, ref tMax) || !Slab(oy, dy, box.MinY, box.MaxY, ref tMin, ref tMax))
            {
                enter = 0f;
                return false;
            }
            enter = Math.Max(tMin, 0f);
            return tMax >= enter;
        }

        private static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-12f)
                return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2)
            {
                float t = t1;
                t1 = t2;
                t2 = t;
            }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }

        // ---- the fixed step ----

        static partial void SimulateStep(float dt)
        {
            List<Rigidbody2D> bodies = ActiveBodies();
            foreach (Rigidbody2D body in bodies)
                body.Integrate(dt);

            foreach (Joint2D joint in Live<Joint2D>.All())
            {
                if (joint.gameObject != null && joint.enabled && joint.gameObject.activeInHierarchy)
                    joint.Solve(BodyOf(joint.gameObject, bodies, false));
            }

            UpdateContacts(bodies);
        }

        private sealed class Contact
        {
            public Collider2D A;
            public Collider2D B;
            public bool IsTrigger;
        }

        private static void UpdateContacts(List<Rigidbody2D> bodies)
        {
            List<Collider2D> colliders = ActiveColliders();
            var attached = new Dictionary<Collider2D, Rigidbody2D>(ReferenceComparer.Instance);
            foreach (Collider2D collider in colliders)
                attached[collider] = BodyOf(collider.gameObject, bodies, true);

            var now = new Dictionary<long, Contact>();
            var entered = new List<Contact>();
            var relativeVelocities = new Dictionary<long, Vector2>();

            foreach (Collider2D a in colliders)
            {
                Rigidbody2D bodyA = attached[a];
                if (bodyA == null)
                    continue;
                foreach (Collider2D b in colliders)
                {
                    if (ReferenceEquals(a, b))
                        continue;
                    Rigidbody2D bodyB = attached[b];
                    // A pair of two bodies is visited twice; take it once, from the collider created first.
                    if (bodyB != null && b.GetInstanceID() < a.GetInstanceID())
                        continue;
                    if (ReferenceEquals(bodyA, bodyB))
                        continue;

                    bool isTrigger = a.isTrigger || b.isTrigger;
                    // Without a trigger, only a dynamic body collides (kinematic and static ones pass through).
                    if (!isTrigger && !IsDynamic(bodyA) && !IsDynamic(bodyB))
                        continue;
                    Box boxA = a.WorldBox(), boxB = b.WorldBox();
                    if (!boxA.Overlaps(boxB))
                        continue;

                    long key = Key(a, b);
                    var contact = new Contact { A = a, B = b, IsTrigger = isTrigger };
                    now[key] = contact;
                    Contact before;
                    bool isNew = !Contacts.TryGetValue(key, out before) || before.IsTrigger != isTrigger;
                    if (isNew)
                        entered.Add(contact);
                    if (!isTrigger)
                    {
                        if (isNew)
                            relativeVelocities[key] = Velocity(bodyB) - Velocity(bodyA);
                        Separate(boxA, bodyA, boxB, bodyB);
                    }
                }
            }

            var exited = new List<Contact>();
            foreach (KeyValuePair<long, Contact> old in Contacts)
            {
                Contact current;
                if (!now.TryGetValue(old.Key, out current) || current.IsTrigger != old.Value.IsTrigger)
                    exited.Add(old.Value);
            }
            Contacts.Clear();
            foreach (KeyValuePair<long, Contact> pair in now)
                Contacts[pair.Key] = pair.Value;

            // Messages go out after the step, so handlers that move, disable or destroy objects see a finished state.
            foreach (Contact contact in exited)
            {
                if (contact.A == null || contact.B == null)
                    continue;
                if (contact.IsTrigger)
                    SendBoth(contact, "OnTriggerExit2D", contact.B, contact.A);
                else
                    SendBoth(contact, "OnCollisionExit2D", new Collision2D(contact.B, Vector2.zero), new Collision2D(contact.A, Vector2.zero));
            }
            foreach (Contact contact in entered)
            {
                if (contact.A == null || contact.B == null)
                    continue;
                if (contact.IsTrigger)
                {
                    SendBoth(contact, "OnTriggerEnter2D", contact.B, contact.A);
                }
                else
                {
                    Vector2 relative = relativeVelocities[Key(contact.A, contact.B)];
                    SendBoth(contact, "OnCollisionEnter2D", new Collision2D(contact.B, relative),
                        new Collision2D(contact.A, new Vector2(-relative.x, -relative.y)));
                }
            }
            foreach (Contact contact in now.Values)
            {
                // Only trigger pairs get a Stay message here. Unity also sends OnCollisionStay2D
                // on every step while two non-trigger colliders keep touching.
                if (contact.IsTrigger && !entered.Contains(contact) && contact.A != null && contact.B != null)
                    SendBoth(contact, "OnTriggerStay2D", contact.B, contact.A);
            }
        }

        private static void SendBoth(Contact contact, string message, object toA, object toB)
        {
            if (contact.A != null && contact.A.gameObject != null)
                contact.A.gameObject.SendMessage(message, toA, SendMessageOptions.DontRequireReceiver);
            if (contact.B != null && contact.B.gameObject != null)
                contact.B.gameObject.SendMessage(message, toB, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Pushes the dynamic body (or both, half each) out along the axis of least overlap and stops its motion into the other.</summary>
        private static void Separate(Box a, Rigidbody2D bodyA, Box b, Rigidbody2D bodyB)
        {
            // Overlap is resolved by pushing the boxes apart along one axis and dropping the
            // velocity into the contact. There is no bounce, friction or rotation, and the push is
            // shared equally rather than by mass. Unity's solver works on the real shapes and uses
            // the bodies' masses and physics materials.
            bool moveA = IsDynamic(bodyA), moveB = IsDynamic(bodyB);
            float overlapX = Math.Min(a.MaxX, b.MaxX) - Math.Max(a.MinX, b.MinX);
            float overlapY = Math.Min(a.MaxY, b.MaxY) - Math.Max(a.MinY, b.MinY);
            if (overlapX <= 0f || overlapY <= 0f)
                return;
            // n points from a to b.
            float nx = 0f, ny = 0f, depth;
            if (overlapX < overlapY)
            {
                nx = (b.MinX + b.MaxX) >= (a.MinX + a.MaxX) ? 1f : -1f;
                depth = overlapX;
            }
            else
            {
                ny = (b.MinY + b.MaxY) >= (a.MinY + a.MaxY) ? 1f : -1f;
                depth = overlapY;
            }
            float shareA = moveA && moveB ? 0.5f : moveA ? 1f : 0f;
            float shareB = moveA && moveB ? 0.5f : moveB ? 1f : 0f;
            if (moveA)
            {
                bodyA.Move(-nx * depth * shareA, -ny * depth * shareA);
                bodyA.StopAlong(nx, ny);
            }
            if (moveB)
            {
                bodyB.Move(nx * depth * shareB, ny * depth * shareB);
                bodyB.StopAlong(-nx, -ny);
            }
        }

        private static Vector2 Velocity(Rigidbody2D body)
        {
            return body != null ? body.velocity : Vector2.zero;
        }

        internal static bool IsDynamic(Rigidbody2D body)
        {
            return body != null && !body.isKinematic;
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return (Math.Max(x, y) << 32) | Math.Min(x, y);
        }

        private static List<Rigidbody2D> ActiveBodies()
        {
            List<Rigidbody2D> bodies = Live<Rigidbody2D>.All();
            bodies.RemoveAll(b => b.gameObject == null || !b.gameObject.activeInHierarchy);
            return bodies;
        }

        private static List<Collider2D> ActiveColliders()
        {
            List<Collider2D> colliders = Live<Collider2D>.All();
            colliders.RemoveAll(c => c.gameObject == null || !c.enabled || !c.gameObject.activeInHierarchy);
            return colliders;
        }

        /// <summary>The body on the object, or (for a collider) on its nearest parent that has one.</summary>
        internal static Rigidbody2D BodyOf(GameObject gameObject, List<Rigidbody2D> bodies, bool searchParents)
        {
            for (Transform t = gameObject.transform; t != null; t = searchParents ? t.parent : null)
            {
                foreach (Rigidbody2D body in bodies)
                {
                    if (ReferenceEquals(body.gameObject, t.gameObject))
                        return body;
                }
            }
            return null;
        }

        internal static Rigidbody2D BodyOf(GameObject gameObject, bool searchParents)
        {
            return BodyOf(gameObject, ActiveBodies(), searchParents);
        }

        private sealed class ReferenceComparer : IEqualityComparer<Collider2D>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Collider2D x, Collider2D y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Collider2D obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }

    /// <summary>An axis-aligned box in world space.</summary>
    internal struct Box
    {
        public float MinX, MinY, MaxX, MaxY;

        public bool Overlaps(Box other)
        {
            return MinX <= other.MaxX && other.MinX <= MaxX && MinY <= other.MaxY && other.MinY <= MaxY;
        }
    }

    public sealed class Rigidbody2D : Component
    {
        private Vector2 _force;

        public Rigidbody2D()
        {
            Live<Rigidbody2D>.Add(this);
        }

        public Vector2 velocity { get; set; }

        /// <summary>A kinematic body ignores gravity, forces, joints and contacts, and moves only by its velocity.</summary>
        public bool isKinematic { get; set; }

        /// <summary>A continuous force (newtons) for the next fixed step.</summary>
        public void AddForce(Vector2 force)
        {
            _force = new Vector2(_force.x + force.x, _force.y + force.y);
        }

        internal void Integrate(float dt)
        {
            Vector2 v = velocity;
            if (!isKinematic)
            {
                Vector2 g = Physics2D.gravity;
                // This stub has no mass, gravity scale or drag settings, so gravity and forces act
                // as they would on a body of mass 1 with gravity scale 1 and no drag. Unity
                // divides the force by the body's mass and scales gravity for each body.
                v = new Vector2(v.x + (g.x + _force.x) * dt, v.y + (g.y + _force.y) * dt);
                velocity = v;
            }
            _force = Vector2.zero;
            Move(v.x * dt, v.y * dt);
        }

        internal void Move(float dx, float dy)
        {
            if (dx == 0f && dy == 0f)
                return;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + dx, p.y + dy, p.z);
        }

        /// <summary>Removes the part of the velocity that goes along the direction (nx, ny), if it does.</summary>
        internal void StopAlong(float nx, float ny)
        {
            Vector2 v = velocity;
            float along = v.x * nx + v.y * ny;
            if (along > 0f)
                velocity = new Vector2(v.x - nx * along, v.y - ny * along);
        }
    }

    public class Collider2D : Behaviour
    {
        public Collider2D()
        {
            Live<Collider2D>.Add(this);
        }

        public bool isTrigger { get; set; }

        /// <summary>The shape's corners in the object's local space.</summary>
        internal virtual Vector2[] LocalCorners()
        {
            return new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        }

        /// <summary>The axis-aligned box around the shape's corners, placed by the transform.</summary>
        internal Box WorldBox()
        {
            var box = new Box { MinX = float.PositiveInfinity, MinY = float.PositiveInfinity, MaxX = float.NegativeInfinity, MaxY = float.NegativeInfinity };
            foreach (Vector2 corner in LocalCorners())
            {
                Vector3 w = transform.TransformPoint(new Vector3(corner.x, corner.y, 0f));
                box.MinX = Math.Min(box.MinX, w.x);
                box.MinY = Math.Min(box.MinY, w.y);
                box.MaxX = Math.Max(box.MaxX, w.x);
                box.MaxY = Math.Max(box.MaxY, w.y);
            }
            return box;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Vector2[] LocalCorners()
        {
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            return new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) };
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private Vector2[] _points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        /// <summary>The outline in local space; a copy is returned, as in Unity.</summary>
        public Vector2[] points
        {
            get { return (Vector2[])_points.Clone(); }
            set { _points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override Vector2[] LocalCorners()
        {
            return _points.Length > 0 ? _points : base.LocalCorners();
        }
    }

    public class Joint2D : Behaviour
    {
        public Joint2D()
        {
            Live<Joint2D>.Add(this);
        }

        /// <summary>The body at the other end; null joins this one to the world origin.</summary>
        public Rigidbody2D connectedBody { get; set; }

        internal virtual void Solve(Rigidbody2D ownBody)
        {
        }
    }

    /// <summary>Keeps this object's body and the connected anchor at most <see cref="distance"/> apart (a rope).</summary>
    public sealed class DistanceJoint2D : Joint2D
    {
        public float distance { get; set; } = 1f;

        internal override void Solve(Rigidbody2D ownBody)
        {
            Rigidbody2D other = connectedBody;
            if (other != null && (other.gameObject == null || !other.gameObject.activeInHierarchy))
                return;
            bool moveOwn = Physics2D.IsDynamic(ownBody);
            bool moveOther = Physics2D.IsDynamic(other);
            if (!moveOwn && !moveOther)
                return;

            Vector3 a = transform.position;
            Vector3 b = other != null ? other.transform.position : Vector3.zero;
            float dx = b.x - a.x, dy = b.y - a.y;
            float length = (float)Math.Sqrt(dx * dx + dy * dy);
            // The joint acts only when the bodies are farther apart than distance, as Unity's
            // DistanceJoint2D does with maxDistanceOnly set. By default, Unity also pushes the
            // bodies apart when they are closer. The anchors here are the objects' positions, with
            // no anchor offsets.
            if (length <= distance || length < 1e-6f)
                return;

            // n points from this body to the anchor.
            float nx = dx / length, ny = dy / length;
            float excess = length - Math.Max(0f, distance);
            float shareOwn = moveOwn && moveOther ? 0.5f : moveOwn ? 1f : 0f;
            float shareOther = moveOwn && moveOther ? 0.5f : moveOther ? 1f : 0f;
            if (moveOwn)
            {
                ownBody.Move(nx * excess * shareOwn, ny * excess * shareOwn);
                ownBody.StopAlong(-nx, -ny);
            }
            if (moveOther)
            {
                other.Move(-nx * excess * shareOther, -ny * excess * shareOther);
                other.StopAlong(nx, ny);
            }
        }
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider2D collider { get; }

        public Vector2 point { get; }

        public float distance { get; }

        /// <summary>The body the hit collider belongs to (on its object or a parent), or null.</summary>
        public Rigidbody2D rigidbody
        {
            get { return collider != null ? Physics2D.BodyOf(collider.gameObject, true) : null; }
        }

        /// <summary>The hit body's transform, or the collider's when it has no body.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null)
                    return body.transform;
                return collider != null ? collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public class Collision2D
    {
        private readonly Collider2D _other;

        internal Collision2D(Collider2D other, Vector2 relativeVelocity)
        {
            _other = other;
            this.relativeVelocity = relativeVelocity;
        }

        /// <summary>The other object's transform (its body's, if it has one).</summary>
        public Transform transform
        {
            get
            {
                Rigidbody2D body = _other != null ? Physics2D.BodyOf(_other.gameObject, true) : null;
                if (body != null)
                    return body.transform;
                return _other != null ? _other.transform : null;
            }
        }

        /// <summary>The other body's velocity minus this one's, at the moment of contact.</summary>
        public Vector2 relativeVelocity { get; }
    }
}
