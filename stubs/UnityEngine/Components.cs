// Stand-in for the Unity engine's built-in components (UnityEngine): renderers and materials,
// colliders and rigidbodies with a small physics step, audio, particles and the camera. Nothing is
// drawn or heard; what they hold and the physics rules are real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            colors = new Dictionary<string, Color>(source.colors);
        }
        public void SetColor(string property, Color value) { colors[property] = value; }
        public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public Rendering.LightProbeUsage lightProbeUsage = Rendering.LightProbeUsage.BlendProbes;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage = Rendering.ReflectionProbeUsage.BlendProbes;
        internal Material shared;
        internal bool ownsMaterial;

        public Material sharedMaterial { get { return shared; } set { shared = value; ownsMaterial = false; } }

        /// <summary>Reading it gives the renderer its own copy of a shared material, as in the engine.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    shared = shared == null ? new Material() : new Material(shared) { name = shared.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // The mass is 1.
            velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force : force * Time.deltaTime;
        }

        internal bool Moves { get { return (constraints & RigidbodyConstraints.FreezePosition) != RigidbodyConstraints.FreezePosition; } }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 torque;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float volume = 1;
        public bool playOnAwake = true;
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public void Stop() { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject g = GameObject.FindGameObjectWithTag("MainCamera");
                return g == null ? null : g.GetComponent<Camera>();
            }
        }
    }

    /// <summary>
    /// The physics step: bodies move by their velocity and gravity, a falling body rests on a
    /// collider below it, and contacts between enabled colliders (boxes from position and scale,
    /// spheres of half the largest scale, 0.01 contact offset) send OnCollisionEnter to both
    /// objects once per contact. A pair takes part when at least one side has a moving rigidbody.
    /// </summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Offset = 0.01f;
        internal static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

        struct Shape
        {
            public Collider collider;
            public Vector3 center, half;
            public float radius;
            public bool sphere, dynamic;
        }

        static Rigidbody BodyOf(GameObject g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                if (rb != null) return rb;
            }
            return null;
        }

        static Shape ShapeOf(Collider c)
        {
            Vector3 scale = c.transform.lossyScale;
            scale = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
            Shape s = new Shape { collider = c, center = c.transform.position };
            SphereCollider sc = c as SphereCollider;
            if (sc != null)
            {
                s.sphere = true;
                s.radius = sc.radius * Math.Max(scale.x, Math.Max(scale.y, scale.z));
                s.half = new Vector3(s.radius, s.radius, s.radius);
            }
            else s.half = Vector3.Scale(scale, ((BoxCollider)c).size) / 2;
            Rigidbody rb = BodyOf(c.gameObject);
            s.dynamic = rb != null && rb.Moves;
            return s;
        }

        static List<Shape> Colliders()
        {
            var list = new List<Shape>();
            foreach (GameObject g in EngineHost.objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    Collider col = c as Collider;
                    if (col != null && col.enabled && !col.destroyed) list.Add(ShapeOf(col));
                }
            }
            return list;
        }

        static bool Touch(Shape a, Shape b)
        {
            if (a.sphere && b.sphere) return Vector3.Distance(a.center, b.center) <= a.radius + b.radius + Offset;
            if (a.sphere || b.sphere)
            {
                Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
                Vector3 lo = box.center - box.half, hi = box.center + box.half;
                Vector3 p = new Vector3(Mathf.Clamp(s.center.x, lo.x, hi.x), Mathf.Clamp(s.center.y, lo.y, hi.y), Mathf.Clamp(s.center.z, lo.z, hi.z));
                return Vector3.Distance(p, s.center) <= s.radius + Offset;
            }
            return Math.Abs(a.center.x - b.center.x) <= a.half.x + b.half.x + Offset
                && Math.Abs(a.center.y - b.center.y) <= a.half.y + b.half.y + Offset
                && Math.Abs(a.center.z - b.center.z) <= a.half.z + b.half.z + Offset;
        }

        internal static void Simulate(float dt)
        {
            List<Shape> all = Colliders();
            foreach (GameObject g in EngineHost.objects.ToList())
            {
                Rigidbody rb = g.destroyed || !g.activeInHierarchy ? null : g.GetComponent<Rigidbody>();
                if (rb == null || !rb.Moves) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                Vector3 next = g.transform.position + rb.velocity * dt;
                Collider own = g.GetComponent<Collider>();
                if (own != null && own.enabled && rb.velocity.y < 0)
                {
                    Shape me = ShapeOf(own);
                    float bottom = me.center.y - me.half.y, drop = g.transform.position.y - next.y;
                    foreach (Shape o in all)
                    {
                        if (o.collider.gameObject == g || o.dynamic) continue;
                        float top = o.center.y + o.half.y;
                        bool below = Math.Abs(me.center.x - o.center.x) < me.half.x + o.half.x && Math.Abs(me.center.z - o.center.z) < me.half.z + o.half.z;
                        if (below && top <= bottom + 0.001f && bottom - drop < top)
                        {
                            next.y = top + me.half.y;
                            rb.velocity = Vector3.zero;
                            drop = g.transform.position.y - next.y;
                        }
                    }
                }
                g.transform.position = next;
            }

            all = Colliders();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            var entered = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].dynamic) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    if (i == j || (all[j].dynamic && j < i)) continue;
                    if (all[i].collider.gameObject == all[j].collider.gameObject || !Touch(all[i], all[j])) continue;
                    var pair = new KeyValuePair<Collider, Collider>(all[i].collider, all[j].collider);
                    var back = new KeyValuePair<Collider, Collider>(all[j].collider, all[i].collider);
                    if (contacts.Contains(back)) pair = back;
                    now.Add(pair);
                    if (!contacts.Contains(pair)) entered.Add(pair);
                }
            }
            contacts = now;
            foreach (var pair in entered)
            {
                Notify(pair.Key, pair.Value);
                Notify(pair.Value, pair.Key);
            }
        }

        static void Notify(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed) return;
            Collision collision = new Collision { gameObject = other.gameObject };
            foreach (MonoBehaviour b in self.gameObject.GetComponents<MonoBehaviour>())
                if (b.enabled && b.gameObject.activeInHierarchy) EngineHost.Send(b, "OnCollisionEnter", collision);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume, CustomProvided }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}
