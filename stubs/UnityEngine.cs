// Stand-in for the Unity engine: a whole engine is not rebuilt here. It holds only the members
// that src/, the example and the tests call, and Engine.Step plays one fixed physics step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public class SerializeField : Attribute
    {
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Unity's float Range can return max itself, but NextDouble stays below 1, so this stub
        /// never returns max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);

        /// <summary>
        /// The maximum is excluded, as in the engine.
        /// </summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// A component leaves its GameObject at once; a GameObject leaves the scene at the end of
        /// the step.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // This stub removes a component at once, while Unity delays destroying it until after
            // the current update loop.
            if (obj is Component component && component.gameObject != null)
            {
                component.gameObject.components.Remove(component);
                component.gameObject = null;
            }
            else if (obj is GameObject gameObject)
            {
                gameObject.destroyed = true;
            }
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // In this stub the copy keeps the original's name and is always active. Unity appends
            // (Clone) to the name and keeps the original's active state, so there an inactive
            // prefab gives an inactive copy.
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.transform.position = position;
            foreach (Component component in original.components)
            {
                copy.components.Add(component.CopyFor(copy));
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            Engine.scene.Add(this);
        }

        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            active = value;
        }

        /// <summary>
        /// Throws once a destroyed object has left the scene, as the engine does.
        /// </summary>
        public T GetComponent<T>() => destroyed && !Engine.scene.Contains(this)
            ? throw new InvalidOperationException(name + " has been destroyed")
            : components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // This stub does not call Awake here but at the next Engine.Step, while Unity calls it
            // during AddComponent on an active object.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// In this stub a tag that is not defined gives null, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.FirstOrDefault(o => o.tag == tag && o.active);
    }

    /// <summary>
    /// A child's position is its parent's position plus its own offset; rotation is stored only.
    /// </summary>
    public class Transform
    {
        private Vector3 localPosition;
        private Transform parentTransform;

        public Vector3 eulerAngles;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                parentTransform = value;
                position = worldPosition;
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component CopyFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal override Component CopyFor(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CopyFor(owner);
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        internal Vector3 force;

        public void AddForce(Vector3 newForce)
        {
            force += newForce;
        }
    }

    /// <summary>
    /// Data only: every bonded body is kinematic, so nothing solves the joint.
    /// </summary>
    public class FixedJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public bool enablePreprocessing = true;
    }

    /// <summary>
    /// The stand-in's own entry point: the scene and one fixed step of the engine's loop.
    /// </summary>
    public static class Engine
    {
        public const float fixedDeltaTime = 0.02f;

        internal static readonly List<GameObject> scene = new List<GameObject>();
        private static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static IReadOnlyList<GameObject> objects => scene;

        /// <summary>
        /// Empties the scene.
        /// </summary>
        public static void Clear()
        {
            scene.Clear();
            overlaps.Clear();
        }

        /// <summary>
        /// Awake and Start, FixedUpdate, the bodies' motion, the trigger messages, then the
        /// destroyed objects leave.
        /// </summary>
        public static void Step()
        {
            List<MonoBehaviour> behaviours = scene.Where(o => o.active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            behaviours.ForEach(Wake);
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject != null && b.gameObject.active))
            {
                Send(behaviour, "FixedUpdate");
            }

            foreach (Rigidbody body in scene.SelectMany(o => o.components.OfType<Rigidbody>()))
            {
                // No gravity is applied here, while Unity bodies fall under gravity by default.
                if (!body.isKinematic)
                {
                    body.velocity += body.force * fixedDeltaTime;
                    body.transform.position += body.velocity * fixedDeltaTime;
                }
                body.force = new Vector3();
            }

            List<SphereCollider> colliders = scene.Where(o => o.active).SelectMany(o => o.components.OfType<SphereCollider>()).Where(c => c.enabled).ToList();
            HashSet<(Collider, Collider)> current = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    SphereCollider a = colliders[i], b = colliders[j];
                    // Here any two overlapping enabled sphere colliders get trigger messages.
                    // Unity needs one of them to be a trigger and one to have a Rigidbody, and it
                    // also sends OnTriggerExit, which this stub never sends.
                    if ((a.transform.position - b.transform.position).magnitude < a.radius + b.radius)
                    {
                        current.Add((a, b));
                        string message = overlaps.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                        Trigger(a.gameObject, message, b);
                        Trigger(b.gameObject, message, a);
                    }
                }
            }
            overlaps = current;

            scene.RemoveAll(o => o.destroyed);
        }

        private static void Trigger(GameObject target, string message, Collider other)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Wake(behaviour);
                Send(behaviour, message, other);
            }
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
        }

        private static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            (Type, string) key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = messages[key] = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }
}
