// Plain stand-in for Unity's engine: only the members that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // An active copy in the scene, with a copy of each component bound to it, starting fresh
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The copy always starts active, whereas Unity's clone keeps the original's active
            // state, so here copies of the scene's inactive prefabs come out active.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.tag = original.tag;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            for (int i = 1; i < original.components.Count; i++) // after its Transform
            {
                Component clone = (Component)original.components[i].MemberwiseCopy();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.started = false;
                }
                copy.components.Add(clone);
            }
            return copy;
        }

        // Takes the object out of the scene at the end of the frame
        public static void Destroy(GameObject obj) => Host.doomed.Add(obj);
        internal object MemberwiseCopy() => MemberwiseClone();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        // A new object joins the scene
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake and OnEnable at once on an active object; this only attaches the
            // part, and scripts first hear from Host at their first Update, when Start runs.
            T part = new T();
            part.gameObject = this;
            components.Add(part);
            return part;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component part in components)
            {
                if (part is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Quaternion rotation = Quaternion.identity;
        public Transform parent; // a child keeps its offset from the parent's position
        private Vector3 offset;

        public Vector3 position
        {
            // Only the parent's position counts here; Unity also applies the parent's rotation and
            // scale to the local position.
            get { return parent == null ? offset : parent.position + offset; }
            set { offset = parent == null ? value : value - parent.position; }
        }

        public Vector3 forward => rotation * Vector3.forward;

        // Moves along the object's own axes
        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs to the first yield at once
        public void StartCoroutine(IEnumerator routine) => Host.Resume(new Host.Timer { owner = this, body = routine });
        public void StopAllCoroutines() => Host.routines.RemoveAll(routine => routine.owner == this);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.invokes.Add(new Host.Timer { owner = this, name = methodName, due = Host.now + time, rate = repeatRate });
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(call => call.owner == this && call.name == methodName);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float this[int axis]
        {
            get { return axis == 0 ? x : axis == 1 ? y : z; }
            set { if (axis == 0) x = value; else if (axis == 1) y = value; else z = value; }
        }

        // Steps toward the target without passing it
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = (float)Math.Sqrt(toTarget.x * toTarget.x + toTarget.y * toTarget.y + toTarget.z * toTarget.z);
            if (distance <= maxDistanceDelta || distance == 0)
            {
                return target;
            }
            return current + toTarget / distance * maxDistanceDelta;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity => new Quaternion { w = 1 };

        // Rotates a vector: t = 2 (q x v), v' = v + w t + q x t
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y);
            float ty = 2 * (q.z * v.x - q.x * v.z);
            float tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;

        // Impulse: an instant change of velocity
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
    }

    public enum ForceMode { Impulse }

    // A box around the object's position
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;
    }

    public class Collision
    {
        public GameObject gameObject; // the other object
    }

    public class Animator : Component
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public enum KeyCode { A, D, S, W, Space, LeftShift, R, Mouse0 }

    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> last = new HashSet<KeyCode>();

        // The start and the tests say which keys are held from the next frame on
        public static void Hold(params KeyCode[] keys) => held = new HashSet<KeyCode>(keys);
        internal static void EndFrame() => last = new HashSet<KeyCode>(held);

        // Unity's default axes, unsmoothed: Horizontal A/D, Vertical S/W, Jump Space
        public static float GetAxis(string axisName)
        {
            if (axisName == "Jump")
            {
                return held.Contains(KeyCode.Space) ? 1 : 0;
            }
            return axisName == "Horizontal" ? Axis(KeyCode.A, KeyCode.D) : Axis(KeyCode.S, KeyCode.W);
        }
        private static float Axis(KeyCode negative, KeyCode positive) => (held.Contains(positive) ? 1 : 0) - (held.Contains(negative) ? 1 : 0);

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);
        /// <summary>
        /// Mouse0 is the last key in this enum, so any button but 0 names no key, unlike Unity,
        /// where Mouse1 onward follow Mouse0.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        // Only the Jump button, on Space, is asked for
        public static bool GetButtonDown(string buttonName) => GetKeyDown(KeyCode.Space);
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        /// <summary>
        /// Nothing here reads it: Host.Step uses the deltaTime it is given unscaled, while Unity
        /// scales Time.deltaTime and Time.time by timeScale.
        /// </summary>
        public static float timeScale = 1f;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Random
    {
        private static System.Random source = new System.Random();

        // The bounds may come in either order
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute
    {
    }
}
