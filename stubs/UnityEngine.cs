// A stand-in for the Unity engine, not the real thing: just the members that the game's scripts call,
// a scene that code builds, and a frame loop (Start, Update, coroutines) in place of the engine's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host's part: the live objects, one frame at a time, and emptying the scene.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// Unity resumes coroutines that wait on WaitForEndOfFrame after rendering. Here every
        /// coroutine resumes at one point, after all Updates, and Time.time rises only after that.
        /// </summary>
        public static void Frame()
        {
            var behaviours = objects.SelectMany(o => o.components).OfType<Behaviour>().ToArray();
            foreach (var b in behaviours.Where(b => b.enabled && !b.started && b.alive))
            {
                b.started = true;
                Invoke(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.enabled && b.alive))
                Invoke(b, "Update");
            foreach (var b in behaviours.OfType<MonoBehaviour>())
                b.Resume();
            Time.time += Time.deltaTime;
        }

        public static void Clear()
        {
            foreach (var o in objects.ToArray())
                Object.Destroy(o);
            Time.time = 0f;
        }

        // Unity's messages reach private methods too.
        internal static MethodInfo Method(object target, string name) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        internal static object Invoke(object target, string name, object arg = null)
        {
            var method = Method(target, name);
            var args = method?.GetParameters().Length > 0 ? new[] { arg } : null;
            return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Object
    {
        internal bool destroyed;

        /// <summary>
        /// Destruction happens at once here, children first. Unity delays it until after the
        /// current frame's Update loop, so here a destroyed object's Update and coroutines stop
        /// within the same frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                    Destroy(child.gameObject);
                gameObject.transform.parent = null;
                Engine.objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            if (obj != null)
                obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string name;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// With RequireReceiver and no receiver this throws, where Unity logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            var receivers = components.OfType<MonoBehaviour>().Where(b => Engine.Method(b, methodName) != null).ToArray();
            if (receivers.Length == 0 && options == SendMessageOptions.RequireReceiver)
                throw new MissingMethodException(name, methodName);
            foreach (var receiver in receivers)
                Engine.Invoke(receiver, methodName, value);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool alive => !destroyed && !gameObject.destroyed;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 position;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];

        // Turns about the world's axes, which for the game's turns about one axis is exact.
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            float wrap(float angle) => (angle % 360f + 360f) % 360f;
            eulerAngles = new Vector3(wrap(eulerAngles.x + eulers.x), wrap(eulerAngles.y + eulers.y), wrap(eulerAngles.z + eulers.z));
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        private readonly List<(string name, IEnumerator routine)> coroutines = new List<(string, IEnumerator)>();

        public void StartCoroutine(string methodName) => Run(methodName, (IEnumerator)Engine.Invoke(this, methodName));

        public void StartCoroutine(IEnumerator routine) => Run(null, routine);

        public void StopCoroutine(string methodName) => coroutines.RemoveAll(c => c.name == methodName);

        private void Run(string name, IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add((name, routine));
        }

        internal void Resume()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!alive || !coroutines.Contains(c) || c.routine.Current is YieldInstruction { waiting: true })
                    continue;
                if (!c.routine.MoveNext())
                    coroutines.Remove(c);
            }
        }
    }

    public class YieldInstruction
    {
        internal virtual bool waiting => false;
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        private readonly float end;
        public WaitForSeconds(float seconds) { end = Time.time + seconds; }
        internal override bool waiting => Time.time < end;
    }

    public class WaitWhile : YieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        internal override bool waiting => predicate();
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider { }

    public class CapsuleCollider : Collider { }

    public class FloatProperties
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);

        internal void CopyTo(FloatProperties other)
        {
            other.floats.Clear();
            foreach (var pair in floats)
                other.floats[pair.Key] = pair.Value;
        }
    }

    public class Material : FloatProperties { }

    public class MaterialPropertyBlock : FloatProperties { }

    public class Renderer : Component
    {
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public bool enabled = true;
        /// <summary>
        /// A plain field here. Unity's Renderer.material gives the renderer its own instantiated
        /// copy.
        /// </summary>
        public Material material;

        public void GetPropertyBlock(MaterialPropertyBlock properties) => block.CopyTo(properties);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(block);
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        private float playingUntil = -1f;
        public float volume = 1f;

        public bool isPlaying => Time.time < playingUntil;

        public void PlayOneShot(AudioClip clip) => playingUntil = Math.Max(playingUntil, Time.time + clip.length);
        public void Stop() => playingUntil = -1f;
    }

    public class Light : Behaviour { }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Light sun;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 1/90 s, where Unity measures each frame.
        /// </summary>
        public static float deltaTime => 1f / 90f;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator -(Vector3 v) => new Vector3(-v.x, -v.y, -v.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Only sends OnApplicationQuit to each MonoBehaviour and returns, whereas Unity's built
        /// player quits.
        /// </summary>
        public static void Quit()
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
                Engine.Invoke(b, "OnApplicationQuit");
        }
    }
}

namespace UnityEngine.AI
{
    // Moves straight toward its destination: a straight line stands in for the navmesh's path.
    public class NavMeshAgent : Behaviour
    {
        private Vector3? target;
        public float speed = 3.5f;
        public bool autoBraking = true;

        public Vector3 destination
        {
            get { return target ?? transform.position; }
            set { target = value; }
        }

        /// <summary>
        /// Always false here; Unity reports true while a path is being computed.
        /// </summary>
        public bool pathPending => false;
        public float remainingDistance => (destination - transform.position).magnitude;

        private void Update()
        {
            // Speed applies at once, with no acceleration or turning as Unity's agent has, and
            // autoBraking is ignored.
            float step = speed * Time.deltaTime, left = remainingDistance;
            transform.position = left <= step ? destination : transform.position + (destination - transform.position) * (step / left);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
