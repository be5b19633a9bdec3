// Part of the engine stand-in: stands in for Unity 4's built-in components and assets (Transform,
// renderers, camera, light, 2D bodies and colliders, audio). No rendering, physics or sound happen:
// - Rigidbody2D keeps velocity, mass, gravityScale, isKinematic as plain state; nothing moves it.
//   AddForce treats the force as an impulse: velocity += force / mass (mass 1 by default).
// - Physics2D.OverlapCircleAll tests the active colliders' centres (plus half a box's smaller side)
//   against the circle; there is no other collision detection, so collision and
//   trigger messages (OnTriggerEnter2D...) come only from EngineHost.Send.
// - AudioSource.Play only sets isPlaying.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Transform stores only local position, rotation and scale, and gets world values by recursing
    /// through parentField, so renderer bounds, the camera's screen mapping and the circle overlap
    /// all read positions through it. Reparenting rewrites the local values so the world position,
    /// rotation and scale stay the same, then reports the change to Engine.ActivationChanged so
    /// scripts under it get enabled or disabled.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentField == null ? lp : parentField.TransformPoint(lp); }
            set { lp = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField == null ? lr : parentField.rotation * lr; }
            set { lr = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentField == null ? ls : Vector3.Scale(parentField.lossyScale, ls); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return parentField == null ? v : parentField.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField != null) p = parentField.InverseTransformPoint(p);
            var v = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

        public Transform parent { get { return parentField; } set { SetParent(value); } }
        void SetParent(Transform p)
        {
            if (p == parentField) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool was = go.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            position = wp; rotation = wr;
            var ps = p == null ? Vector3.one : p.lossyScale;
            ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            Engine.ActivationChanged(go, was);
        }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>A descendant by name, or by a "a/b/c" path of child names.</summary>
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }
    }

    // ---- rendering (state only) ----
    public class Renderer : Component
    {
        internal bool enabledField = true;
        public bool enabled { get { return enabledField; } set { enabledField = value; } }
        Material _material;
        public Material material { get { return _material ?? (_material = new Material(sharedMaterial ?? new Material("Default"))); } set { _material = value; } }
        public Material sharedMaterial { get; set; }
        /// <summary>A copy made by Instantiate shares the material but makes its own instance when asked.</summary>
        internal void Cloned() { if (_material != null) sharedMaterial = _material; _material = null; }
        public int sortingOrder { get; set; }
        /// <summary>Centred on the transform; a SpriteRenderer's size is its sprite's size times the scale.</summary>
        public Bounds bounds
        {
            get
            {
                var sr = this as SpriteRenderer;
                Vector3 size = sr != null && sr.sprite != null ? (Vector3)sr.sprite.size : Vector3.zero;
                // Rotation is ignored, and any renderer other than a SpriteRenderer with a sprite
                // gets zero size, unlike Unity, whose bounds are the axis-aligned box around the
                // rendered, rotated geometry.
                return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, size));
            }
        }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
    public class TrailRenderer : Renderer { }
    public class ParticleSystem : Component { }

    public class Material : Object
    {
        /// <summary>
        /// The argument is used only as the material's name, unlike Unity, where this constructor
        /// takes the string as shader source.
        /// </summary>
        public Material(string contents) { name = contents; }
        public Material(Material source) { name = source.name; color = source.color; }
        public Color color { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 256;
        public virtual int height { get; set; } = 256;
    }
    public class Sprite : Object
    {
        /// <summary>Size in world units (a placeholder sprite has none).</summary>
        public Vector2 size { get; set; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return Engine.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        // Orthographic mapping: the screen's height spans 2 * orthographicSize world units around the camera.
        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
        /// <summary>
        /// The mapping is always orthographic and ignores the camera's rotation, unlike Unity,
        /// which uses the camera's projection and orientation; with the 960x540 screen and size 5,
        /// the screen centre lands on the camera's x and y, and y 540 lands (540 - 270) * 10 / 540
        /// = 5 units above it.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
    }

    // ---- 2D and 3D bodies and colliders (state only) ----

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool fixedAngle { get; set; }
        /// <summary>No simulation: the force acts as an impulse, velocity += force / mass.</summary>
        public void AddForce(Vector2 force) { if (!isKinematic) velocity += force / (mass > 0f ? mass : 1f); }
        public float angularVelocity { get; set; }
        /// <summary>
        /// Torque is added at once and divided by mass, unlike Unity, which applies it over the
        /// physics step against the body's rotational inertia.
        /// </summary>
        public void AddTorque(float torque) { if (!isKinematic) angularVelocity += torque / (mass > 0f ? mass : 1f); }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D(string name) { this.name = name; }
        public float bounciness { get; set; }
        public float friction { get; set; } = 0.4f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        internal virtual float Reach { get { return 0f; } }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override float Reach { get { var s = transform.lossyScale; return Mathf.Min(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2f; } }
    }
    public class PolygonCollider2D : Collider2D { }
    public class SliderJoint2D : Behaviour { }
    public class Rigidbody : Component { }

    public class Collider : Component
    {
        internal bool enabledField = true;
        public bool enabled { get { return enabledField; } set { enabledField = value; } }
    }
    public class BoxCollider : Collider { }

    /// <summary>What OnCollisionEnter2D/Stay2D receive; the host builds one for EngineHost.Send.</summary>
    public class Collision2D
    {
        public Collision2D(Collider2D collider) { this.collider = collider; }
        public Collider2D collider { get; set; }
        public Rigidbody2D rigidbody { get { return collider?.GetComponentInParent<Rigidbody2D>(); } }
        public GameObject gameObject { get { return collider?.gameObject; } }
        public Transform transform { get { return collider?.transform; } }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.comps.OfType<Collider2D>())
                .Where(c => c.enabled && Vector2.Distance(point, c.transform.position) <= radius + c.Reach).ToArray();
        }
    }

    // ---- audio (state only) ----
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public float dopplerLevel { get; set; } = 1f;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

}
