// Stand-in for Unity's 2D physics (Rigidbody2D, colliders as axis-aligned boxes, Physics2D queries, trigger and collision messages).
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace UnityEngine
{
    /// <summary>
    /// Simulates 2D physics on each engine fixed step, treating every collider as a world-space
    /// axis-aligned box. Bodies are moved under gravity, force and drag. Dynamic bodies are then
    /// pushed out of the solid colliders of other objects. Collision-enter and trigger messages
    /// come from comparing this step's touching pairs with those kept from the step before. Queries
    /// test the same boxes. The engine's reset restores gravity and clears the ignored layers and
    /// pairs and both kept pair tables.
    /// </summary>
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }
    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7,
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    }

    /// <summary>A world-space axis-aligned box: what every collider is here.</summary>
    internal readonly struct Aabb2D
    {
        public readonly Vector2 Min, Max;
        public Aabb2D(Vector2 min, Vector2 max) { Min = min; Max = max; }

        public static Aabb2D Around(Vector2 center, Vector2 size)
        {
            var half = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            return new Aabb2D(center - half, center + half);
        }

        public Vector2 Center => (Min + Max) * 0.5f;
        public Vector2 Size => Max - Min;
        public Aabb2D Expand(Vector2 half) => new Aabb2D(Min - half, Max + half);
        /// <summary>Strictly inside: a point on the edge only touches, as resting bodies do.</summary>
        public bool Contains(Vector2 p) => p.x > Min.x && p.x < Max.x && p.y > Min.y && p.y < Max.y;
        public Vector2 Clamp(Vector2 p) => new Vector2(Mathf.Clamp(p.x, Min.x, Max.x), Mathf.Clamp(p.y, Min.y, Max.y));
        /// <summary>Overlapping or touching, within a tolerance.</summary>
        public bool Touches(Aabb2D o, float tolerance = 0f) =>
            Min.x <= o.Max.x + tolerance && o.Min.x <= Max.x + tolerance &&
            Min.y <= o.Max.y + tolerance && o.Min.y <= Max.y + tolerance;
    }

    public sealed class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public sealed class Rigidbody2D : Component
    {
        internal Vector2 Force;
        internal Vector2? PendingMove;
        internal Vector2 Delta;
        internal bool Asleep;
        private Vector2 _velocity;

        public Rigidbody2D() { Physics2D.Hook(); }

        [field: SerializeField] public RigidbodyType2D bodyType { get; set; }
        [field: SerializeField] public float mass { get; set; } = 1f;
        [field: SerializeField] public float drag { get; set; }
        [field: SerializeField] public float angularDrag { get; set; } = 0.05f;
        [field: SerializeField] public float gravityScale { get; set; } = 1f;
        [field: SerializeField] public RigidbodyConstraints2D constraints { get; set; }
        [field: SerializeField] public bool simulated { get; set; } = true;
        /// <summary>
        /// The material is stored but never read in this stub, so friction and bounciness have no
        /// effect and a contact simply zeroes the velocity into it. In Unity they govern sliding
        /// and bounce.
        /// </summary>
        [field: SerializeField] public PhysicsMaterial2D sharedMaterial { get; set; }
        /// <summary>
        /// Interpolation and collision detection mode are stored but unused here. Unity uses them
        /// to smooth the transform between steps and to keep fast bodies from passing through
        /// colliders.
        /// </summary>
        [field: SerializeField] public RigidbodyInterpolation2D interpolation { get; set; }
        [field: SerializeField] public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        /// <summary>Setting a non-zero velocity wakes the body, as Box2D does.</summary>
        public Vector2 velocity
        {
            get => _velocity;
            set
            {
                _velocity = value;
                if (value.sqrMagnitude > 0f) Asleep = false;
            }
        }

        public float angularVelocity { get; set; }

        /// <summary>The body's position is its transform's; setting it moves the transform at once.</summary>
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        /// <summary>Force acts over the next physics step (acceleration force/mass); Impulse changes velocity at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) _velocity += force / Mathf.Max(mass, 0.0001f);
            else Force += force;
            Asleep = false;
        }

        /// <summary>The body moves to the position during the next physics step.</summary>
        public void MovePosition(Vector2 target)
        {
            PendingMove = target;
            Asleep = false;
        }

        /// <summary>
        /// Only this call puts a body to sleep in this stub. Unity also puts a body to sleep on its
        /// own once it has come to rest.
        /// </summary>
        public void Sleep() => Asleep = true;
        public void WakeUp() => Asleep = false;
        public bool IsSleeping() => Asleep;

        internal bool Frozen(RigidbodyConstraints2D axis) => (constraints & axis) != 0;
    }

    public class Collider2D : Behaviour
    {
        /// <summary>The body this collider moves with, and its box at the start of the step (set each step).</summary>
        internal Rigidbody2D Body;
        internal Aabb2D StepStart;

        internal Collider2D() { Physics2D.Hook(); }

        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public bool usedByEffector { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }

        public Bounds bounds
        {
            get
            {
                var box = WorldBox;
                var c = box.Center;
                var s = box.Size;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(s.x, s.y, 0f));
            }
        }

        /// <summary>The collider's box size under the given world scale (rotation ignored).</summary>
        internal virtual Vector2 ScaledSize(Vector2 scale) => Vector2.zero;

        /// <summary>
        /// Rotation is ignored and every shape becomes a box, unlike Unity, whose colliders turn
        /// with their transform and keep their circle or capsule outline.
        /// </summary>
        internal Aabb2D WorldBox
        {
            get
            {
                var t = transform;
                var p = t.position;
                var s = t.lossyScale;
                var center = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
                return Aabb2D.Around(center, ScaledSize(new Vector2(s.x, s.y)));
            }
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent holding one.</summary>
        internal Rigidbody2D FindBody()
        {
            for (var t = transform; t is not null; t = t.parent)
            {
                var rb = t.GetComponent<Rigidbody2D>();
                if (rb is not null) return rb;
            }
            return null;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        [field: SerializeField] public float edgeRadius { get; set; }

        internal override Vector2 ScaledSize(Vector2 scale) =>
            Vector2.Scale(size + Vector2.one * (2f * edgeRadius), scale);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        /// <summary>
        /// The circle becomes a square of side 2 radius times the larger absolute scale. Unity
        /// collides it as a true circle, so this square's corners can touch things Unity's circle
        /// would miss.
        /// </summary>
        internal override Vector2 ScaledSize(Vector2 scale) =>
            Vector2.one * (2f * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y)));
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        [field: SerializeField] public CapsuleDirection2D direction { get; set; }

        /// <summary>
        /// The capsule is its full size rectangle and direction is never read. Unity rounds the
        /// ends along that direction.
        /// </summary>
        internal override Vector2 ScaledSize(Vector2 scale) => Vector2.Scale(size, scale);
    }

    /// <summary>Makes the colliders of its object that are usedByEffector one-way platforms pointing up.</summary>
    public sealed class PlatformEffector2D : Behaviour
    {
        [field: SerializeField] public bool useOneWay { get; set; } = true;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody2D rigidbody => collider ? collider.FindBody() : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    /// <summary>What OnCollisionEnter2D receives: collider is the other side, otherCollider this side's.</summary>
    public class Collision2D
    {
        internal ContactPoint2D[] Contacts = Array.Empty<ContactPoint2D>();

        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public int contactCount => Contacts.Length;
        public ContactPoint2D GetContact(int index) => Contacts[index];
    }

    public static class Physics2D
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>Penetration below this is contact, not overlap to push out of.</summary>
        private const float Skin = 1e-4f;

        private static readonly int[] IgnoredLayers = new int[32];
        private static readonly HashSet<(int, int)> IgnoredPairs = new HashSet<(int, int)>();
        private static Dictionary<(int, int), (Collider2D a, Collider2D b)> _triggers = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        private static Dictionary<(int, int), (Collider2D a, Collider2D b)> _touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        private static bool _hooked;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        static Physics2D() => Hook();

        /// <summary>Joins the engine's fixed step and reset (called by every body and collider).</summary>
        internal static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            Engine.PhysicsStep += Step;
            Engine.OnReset += Reset;
        }

        private static void Reset()
        {
            gravity = new Vector2(0f, -9.81f);
            Array.Clear(IgnoredLayers, 0, IgnoredLayers.Length);
            IgnoredPairs.Clear();
            _triggers.Clear();
            _touching.Clear();
        }

        #region Ignoring

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31) throw new ArgumentOutOfRangeException(nameof(layer1), "layer1 is out of range. Layer numbers must be in the range 0 to 31.");
            if (layer2 < 0 || layer2 > 31) throw new ArgumentOutOfRangeException(nameof(layer2), "layer2 is out of range. Layer numbers must be in the range 0 to 31.");
            if (ignore)
            {
                IgnoredLayers[layer1] |= 1 << layer2;
                IgnoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                IgnoredLayers[layer1] &= ~(1 << layer2);
                IgnoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (collider1 is null || collider2 is null) return;
            var key = Key(collider1, collider2);
            if (ignore) IgnoredPairs.Add(key);
            else IgnoredPairs.Remove(key);
        }

        private static bool Ignored(Collider2D a, Collider2D b) =>
            (IgnoredLayers[a.gameObject.layer & 31] & (1 << (b.gameObject.layer & 31))) != 0 || IgnoredPairs.Contains(Key(a, b));

        /// <summary>A pair of colliders by instance id (destroyed objects compare equal, so references can't key).</summary>
        private static (int, int) Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        #endregion

        #region Queries

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers) =>
            Cast(origin, Vector2.zero, direction, distance, layerMask).FirstOrDefault();

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results,
            float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Fill(Cast(origin, Vector2.zero, direction, distance, layerMask), results);

        /// <summary>Sweeps an axis-aligned box (angle ignored); distance 0 tests overlap at the origin.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction,
            float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, size, direction, distance, layerMask).FirstOrDefault();

        /// <summary>Sweeps the circle as a box of side 2 radius.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction,
            float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, Vector2.one * (2f * radius), direction, distance, layerMask).FirstOrDefault();

        /// <summary>
        /// The circle sweeps as a square here, so hits near its corners can be reported that
        /// Unity's round cast would not find.
        /// </summary>
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results,
            float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Fill(Cast(origin, Vector2.one * (2f * radius), direction, distance, layerMask), results);

        /// <summary>Colliders touching the axis-aligned box (angle ignored).</summary>
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results,
            int layerMask = DefaultRaycastLayers)
        {
            // The angle is ignored, unlike Unity, which rotates the query box by it.
            var query = Aabb2D.Around(point, size);
            return Overlap(box => box.Touches(query), results, layerMask);
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results,
            int layerMask = DefaultRaycastLayers) =>
            Overlap(box => (box.Clamp(point) - point).sqrMagnitude <= radius * radius, results, layerMask);

        private static int Overlap(Func<Aabb2D, bool> test, Collider2D[] results, int layerMask)
        {
            int count = 0;
            foreach (var c in Active())
            {
                if (count >= results.Length) break;
                if (InMask(c, layerMask) && test(c.WorldBox)) results[count++] = c;
            }
            return count;
        }

        private static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            int count = Mathf.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        private static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << (c.gameObject.layer & 31))) != 0;

        /// <summary>
        /// Sweeps a box of the given size (zero for a ray) from origin: each collider's box is grown by
        /// half the size and its slabs are tested against the centre's ray. Hits are sorted by distance;
        /// a sweep that starts inside a collider hits it at distance 0 with normal -direction.
        /// </summary>
        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            distance = Mathf.Max(0f, distance);
            var half = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Active())
            {
                if (!InMask(c, layerMask)) continue;
                var box = c.WorldBox;
                if (!RayBox(box.Expand(half), origin, dir, distance, out float t, out Vector2 normal)) continue;
                var centroid = origin + dir * t;
                hits.Add(new RaycastHit2D
                {
                    collider = c,
                    centroid = centroid,
                    point = box.Clamp(centroid),
                    normal = normal,
                    distance = t,
                    fraction = distance > 0f && !float.IsInfinity(distance) ? t / distance : 0f,
                });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool RayBox(Aabb2D box, Vector2 origin, Vector2 dir, float maxDistance, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = -dir;
            if (box.Contains(origin)) return true;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 2; i++)
            {
                if (dir[i] == 0f)
                {
                    if (origin[i] < box.Min[i] || origin[i] > box.Max[i]) return false;
                    continue;
                }
                float t1 = (box.Min[i] - origin[i]) / dir[i], t2 = (box.Max[i] - origin[i]) / dir[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; axis = i; }
                exit = Mathf.Min(exit, t2);
            }
            if (axis < 0 || enter > exit || enter < 0f || enter > maxDistance) return false;
            t = enter;
            normal = Vector2.zero;
            normal[axis] = -Mathf.Sign(dir[axis]);
            return true;
        }

        /// <summary>Colliders that take part: enabled, on active objects, their body (if any) simulated.</summary>
        private static List<Collider2D> Active()
        {
            var list = new List<Collider2D>();
            foreach (var g in Engine.LiveObjects())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var component in g.Components)
                {
                    if (component is not Collider2D c || c.destroyed || !c.enabled) continue;
                    c.Body = c.FindBody();
                    if (c.Body is not null && !c.Body.simulated) continue;
                    list.Add(c);
                }
            }
            return list;
        }

        #endregion

        #region Simulation

        /// <summary>One fixed step: move the bodies, push dynamic ones out of solids, then send collision and trigger messages.</summary>
        private static void Step(float dt)
        {
            var colliders = Active();
            foreach (var c in colliders) c.StepStart = c.WorldBox;
            var bodies = Engine.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<Rigidbody2D>())
                .Where(rb => !rb.destroyed && rb.simulated).ToList();

            foreach (var rb in bodies) Integrate(rb, dt);
            var pushes = new List<Push>();
            foreach (var rb in bodies)
                if (rb.bodyType == RigidbodyType2D.Dynamic && !rb.Asleep) Resolve(rb, colliders, pushes);
            Collisions(colliders, pushes);
            Triggers(colliders);
        }

        private static void Integrate(Rigidbody2D rb, float dt)
        {
            rb.Delta = Vector2.zero;
            if (rb.bodyType == RigidbodyType2D.Static || rb.Asleep)
            {
                rb.PendingMove = null;
                rb.Force = Vector2.zero;
                return;
            }
            bool fx = rb.Frozen(RigidbodyConstraints2D.FreezePositionX), fy = rb.Frozen(RigidbodyConstraints2D.FreezePositionY);
            if (rb.bodyType == RigidbodyType2D.Dynamic)
            {
                var v = rb.velocity + (gravity * rb.gravityScale + rb.Force / Mathf.Max(rb.mass, 0.0001f)) * dt;
                v *= 1f / (1f + rb.drag * dt);
                if (fx) v.x = 0f;
                if (fy) v.y = 0f;
                rb.velocity = v;
            }
            var start = rb.position;
            var target = rb.PendingMove ?? start + rb.velocity * dt;
            if (fx) target.x = start.x;
            if (fy) target.y = start.y;
            rb.PendingMove = null;
            rb.Force = Vector2.zero;
            if (target.x != start.x || target.y != start.y) rb.position = target;
            rb.Delta = target - start;

            if (rb.Frozen(RigidbodyConstraints2D.FreezeRotation)) rb.angularVelocity = 0f;
            else
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
                if (rb.angularVelocity != 0f) rb.rotation += rb.angularVelocity * dt;
            }
        }

        private readonly struct Push
        {
            public readonly Collider2D Own, Other;
            public readonly Vector2 Normal, RelativeVelocity;
            public Push(Collider2D own, Collider2D other, Vector2 normal, Vector2 relativeVelocity)
            {
                Own = own; Other = other; Normal = normal; RelativeVelocity = relativeVelocity;
            }
        }

        /// <summary>Pushes the body's solid colliders out of the solid colliders of other objects, zeroing the velocity into them.</summary>
        private static void Resolve(Rigidbody2D rb, List<Collider2D> colliders, List<Push> pushes)
        {
            var own = colliders.Where(c => !c.isTrigger && c.Body == rb).ToList();
            if (own.Count == 0) return;
            var others = colliders.Where(c => !c.isTrigger && c.Body != rb).ToList();
            for (int pass = 0; pass < 4; pass++)
            {
                bool moved = false;
                foreach (var a in own)
                foreach (var b in others)
                {
                    if (Ignored(a, b)) continue;
                    var push = PushOut(rb, a, b);
                    if (push.x == 0f && push.y == 0f) continue;
                    var relative = (b.Body ? b.Body.velocity : Vector2.zero) - rb.velocity;
                    // Only this body moves, whatever the other side's mass, and no spin results.
                    // In Unity two dynamic bodies both respond to their contact, and contacts can
                    // add torque.
                    rb.position += push;
                    var n = push.normalized;
                    var v = rb.velocity;
                    if (v.x * n.x < 0f) v.x = 0f;
                    if (v.y * n.y < 0f) v.y = 0f;
                    rb.velocity = v;
                    pushes.Add(new Push(a, b, n, relative));
                    moved = true;
                }
                if (!moved) break;
            }
        }

        /// <summary>
        /// The move that takes a out of b: along the axis on which they were apart at the step's start
        /// (so a body sliding over joined floor boxes isn't caught on their seams), else the axis of
        /// least penetration. A one-way platform only holds a body that was above it and moves down.
        /// </summary>
        private static Vector2 PushOut(Rigidbody2D rb, Collider2D a, Collider2D b)
        {
            var A = a.WorldBox;
            var B = b.WorldBox;
            float ox = Mathf.Min(A.Max.x, B.Max.x) - Mathf.Max(A.Min.x, B.Min.x);
            float oy = Mathf.Min(A.Max.y, B.Max.y) - Mathf.Max(A.Min.y, B.Min.y);
            if (ox <= Skin || oy <= Skin) return Vector2.zero;
            bool fx = rb.Frozen(RigidbodyConstraints2D.FreezePositionX), fy = rb.Frozen(RigidbodyConstraints2D.FreezePositionY);
            float up = B.Max.y - A.Min.y, down = B.Min.y - A.Max.y, right = B.Max.x - A.Min.x, left = B.Min.x - A.Max.x;
            var s0 = a.StepStart;
            var s1 = b.StepStart;

            if (OneWay(b))
            {
                bool wasAbove = s0.Min.y >= s1.Max.y - 0.01f;
                return wasAbove && rb.Delta.y <= 0f && !fy ? new Vector2(0f, up) : Vector2.zero;
            }

            bool aboveOrBelow = s0.Min.y >= s1.Max.y - Skin || s0.Max.y <= s1.Min.y + Skin;
            bool beside = s0.Min.x >= s1.Max.x - Skin || s0.Max.x <= s1.Min.x + Skin;
            float py = Mathf.Abs(up) < Mathf.Abs(down) ? up : down;
            float px = Mathf.Abs(right) < Mathf.Abs(left) ? right : left;
            bool useY;
            if (aboveOrBelow && !beside)
            {
                useY = true;
                py = s0.Min.y >= s1.Max.y - Skin ? up : down;
            }
            else if (beside && !aboveOrBelow)
            {
                useY = false;
                px = s0.Min.x >= s1.Max.x - Skin ? right : left;
            }
            else useY = Mathf.Abs(py) < Mathf.Abs(px);
            if (useY ? fy : fx) useY = !useY;
            if (useY ? fy : fx) return Vector2.zero;
            return useY ? new Vector2(0f, py) : new Vector2(px, 0f);
        }

        private static bool OneWay(Collider2D c)
        {
            if (!c.usedByEffector) return false;
            var effector = c.gameObject.GetComponent<PlatformEffector2D>();
            return effector is not null && effector.enabled && effector.useOneWay;
        }

        /// <summary>OnCollisionEnter2D to both sides of each pair pushed apart this step that did not touch the step before.</summary>
        private static void Collisions(List<Collider2D> colliders, List<Push> pushes)
        {
            // Only OnCollisionEnter2D is sent. Pairs kept in _touching get no OnCollisionStay2D or
            // OnCollisionExit2D here, unlike Unity, which sends both.
            var touching = new Dictionary<(int, int), (Collider2D a, Collider2D b)>();
            var enters = new List<Push>();
            foreach (var p in pushes)
            {
                var key = Key(p.Own, p.Other);
                if (touching.ContainsKey(key)) continue;
                touching[key] = (p.Own, p.Other);
                if (!_touching.ContainsKey(key)) enters.Add(p);
            }
            var active = new HashSet<Collider2D>(colliders);
            foreach (var pair in _touching)
            {
                var (a, b) = pair.Value;
                if (touching.ContainsKey(pair.Key) || !active.Contains(a) || !active.Contains(b) || a.isTrigger || b.isTrigger) continue;
                if (!Ignored(a, b) && a.WorldBox.Touches(b.WorldBox, Skin)) touching[pair.Key] = pair.Value;
            }
            _touching = touching;

            foreach (var p in enters)
            {
                var A = p.Own.WorldBox;
                var B = p.Other.WorldBox;
                var point = new Vector2(
                    (Mathf.Max(A.Min.x, B.Min.x) + Mathf.Min(A.Max.x, B.Max.x)) * 0.5f,
                    (Mathf.Max(A.Min.y, B.Min.y) + Mathf.Min(A.Max.y, B.Max.y)) * 0.5f);
                Send(p.Own, "OnCollisionEnter2D", Collision(p.Own, p.Other, point, p.Normal, p.RelativeVelocity));
                Send(p.Other, "OnCollisionEnter2D", Collision(p.Other, p.Own, point, -p.Normal, -p.RelativeVelocity));
            }
        }

        private static Collision2D Collision(Collider2D self, Collider2D other, Vector2 point, Vector2 normal, Vector2 relative) =>
            new Collision2D
            {
                collider = other,
                otherCollider = self,
                rigidbody = other.FindBody(),
                relativeVelocity = relative,
                Contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } },
            };

        /// <summary>Trigger enter/stay/exit for every pair with a trigger, a non-static body and touching boxes.</summary>
        private static void Triggers(List<Collider2D> colliders)
        {
            var current = new Dictionary<(int, int), (Collider2D a, Collider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                var a = colliders[i];
                var boxA = a.WorldBox;
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (!Moves(a.Body) && !Moves(b.Body)) continue;
                    if (ReferenceEquals(a.Body, b.Body)) continue;
                    if (Ignored(a, b) || !boxA.Touches(b.WorldBox)) continue;
                    current[Key(a, b)] = (a, b);
                }
            }
            var messages = new List<(Collider2D to, string message, Collider2D other)>();
            foreach (var pair in current)
            {
                var message = _triggers.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                messages.Add((pair.Value.a, message, pair.Value.b));
                messages.Add((pair.Value.b, message, pair.Value.a));
            }
            foreach (var pair in _triggers)
            {
                if (current.ContainsKey(pair.Key)) continue;
                messages.Add((pair.Value.a, "OnTriggerExit2D", pair.Value.b));
                messages.Add((pair.Value.b, "OnTriggerExit2D", pair.Value.a));
            }
            _triggers = current;
            foreach (var (to, message, other) in messages) Send(to, message, other);
        }

        private static bool Moves(Rigidbody2D rb) => rb is not null && rb.bodyType != RigidbodyType2D.Static;

        /// <summary>Sends to the live MonoBehaviours on the collider's object and, when its body is on another object, on that one.</summary>
        private static void Send(Collider2D c, string message, object arg)
        {
            var g = c.gameObject;
            if (g is null || g.destroyed) return;
            var targets = g.Components.OfType<MonoBehaviour>().ToList();
            var body = c.FindBody();
            if (body is not null && body.gameObject != g) targets.AddRange(body.gameObject.Components.OfType<MonoBehaviour>());
            foreach (var mb in targets)
                if (mb.Live && !mb.destroyed) Engine.SendMessage(mb, message, arg);
        }

        #endregion
    }
}
