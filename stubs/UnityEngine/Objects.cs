// Stand-in for the Unity engine (UnityEngine): objects, components, behaviours, transforms and the frame loop.
// It does what Unity does for the calls the scripts make, rendering aside. Engine.Frame is the host's own call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool Alive(Object o) => o is not null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0f) => Engine.destroys.Add((obj, Time.time + t));

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, true, position, rotation);

        static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var root = Copy(original as GameObject ?? (original as Component).gameObject, parent, map);
            root.name += "(Clone)";
            // Only fields holding an Object directly are pointed at the copies; Objects inside
            // arrays or lists still refer to the originals, whereas Unity's Instantiate remaps
            // those too.
            foreach (var component in map.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var copy))
                            field.SetValue(component, copy);
            if (place)
                root.transform.SetPositionAndRotation(position, rotation);
            root.Wake();
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            Transform from = source.transform, to = copy.transform;
            (to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
            to.SetParent(parent, false);
            map[source] = copy;
            map[from] = to;
            foreach (var component in source.components.Skip(1))
            {
                // MemberwiseClone copies every field, private ones and the awake and started flags
                // included, unlike Unity, which copies serialized fields only; so here a clone of
                // a behaviour that has already woken gets no Awake or Start.
                var clone = (Component)component.MemberwiseClone();
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in from)
                Copy(child.gameObject, to, map);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true;
        internal readonly List<Component> components = new();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This stub never sends OnEnable or OnDisable, here or in AddComponent; Unity sends them
        /// when an object or component becomes active or inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Wake();
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.type.IsInstanceOfType))
                    AddComponent(required.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            !activeInHierarchy ? null : GetComponent<T>() ?? transform.Cast<Transform>().Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public T GetComponentInParent<T>() where T : class =>
            GetComponent<T>() ?? (transform.parent ? transform.parent.gameObject.GetComponentInParent<T>() : null);

        /// <summary>
        /// Unity's Find also accepts a path such as "UI/HUD"; here the string must equal a single
        /// object's name.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        /// <summary>
        /// An undefined tag gives null here; Unity throws for a tag not defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);

        /// <summary>
        /// Without a matching method nothing happens here; Unity's default option logs an error for
        /// a message with no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (activeInHierarchy)
                foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
                    behaviour.Call(methodName, value);
        }

        internal void Wake()
        {
            if (Engine.building || !activeInHierarchy)
                return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awake).ToArray())
            {
                behaviour.awake = true;
                behaviour.Call("Awake");
            }
            foreach (Transform child in transform)
                child.gameObject.Wake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        internal bool awake, started;

        internal void Call(string message, object value = null)
        {
            if (!methods.TryGetValue((GetType(), message), out var method))
                methods[(GetType(), message)] = method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            try
            {
                method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step())
                Engine.routines.Add(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        float _at;
        int _frame;

        internal bool Due => Engine.frame > _frame && Time.time >= _at;

        internal bool Step()
        {
            if (!owner || !owner.gameObject.activeInHierarchy || !routine.MoveNext())
                return false;
            // Any yield but WaitForSeconds waits one frame here, a yielded Coroutine too; Unity
            // waits for that coroutine to finish.
            _at = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            _frame = Engine.frame;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var (p, r) = (position, rotation);
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            // Only position and rotation are kept; Unity also adjusts localScale to keep the world
            // scale.
            if (worldPositionStays)
                SetPositionAndRotation(p, r);
        }

        public Vector3 position
        {
            get => _parent ? _parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = _parent ? _parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => _parent ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

        public Vector3 TransformPoint(Vector3 point)
        {
            point = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return _parent ? _parent.TransformPoint(point) : point;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (_parent)
                point = _parent.InverseTransformPoint(point);
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>The host's side of the engine: it runs frames, as the player loop would.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(Object target, float at)> destroys = new();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new();
        internal static readonly List<Coroutine> routines = new();
        internal static bool building;
        internal static int frame;
        static double _now, _fixedNow;

        /// <summary>One frame of the given length: the fixed steps due, then Update, coroutines, Invokes, LateUpdate, destroys and a scene load.</summary>
        public static void Frame(float seconds)
        {
            frame++;
            for (_now += seconds; _fixedNow + Time.fixedDeltaTime <= _now + 1e-6; )
            {
                _fixedNow += Time.fixedDeltaTime;
                (Time.time, Time.deltaTime) = ((float)_fixedNow, Time.fixedDeltaTime);
                Run("FixedUpdate");
                Physics.Step();
            }
            (Time.time, Time.deltaTime) = ((float)_now, seconds);
            Run("Update");
            foreach (var routine in routines.Where(r => r.Due).ToArray())
                if (!routine.Step())
                    routines.Remove(routine);
            foreach (var invoke in invokes.Where(i => Time.time >= i.at).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.owner)
                    invoke.owner.Call(invoke.method);
            }
            Run("LateUpdate");
            foreach (var destroy in destroys.Where(d => Time.time >= d.at).ToArray())
            {
                destroys.Remove(destroy);
                Remove(destroy.target);
            }
            SceneManagement.SceneManager.Load();
        }

        internal static void Run(string message)
        {
            var running = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.awake && b.isActiveAndEnabled).ToArray();
            foreach (var behaviour in running.Where(b => !b.started && b.isActiveAndEnabled))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            if (message != null)
                foreach (var behaviour in running.Where(b => b.isActiveAndEnabled))
                    behaviour.Call(message);
        }

        static void Remove(Object target)
        {
            if (target.destroyed)
                return;
            target.destroyed = true;
            // A lone destroyed component gets no OnDestroy here; Unity calls it on a destroyed
            // MonoBehaviour that had woken.
            if (target is Component component)
                component.gameObject.components.Remove(component);
            else if (target is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                foreach (Transform child in gameObject.transform)
                    Remove(child.gameObject);
                gameObject.components.ForEach(c => c.destroyed = true);
                gameObject.components.OfType<MonoBehaviour>().Where(b => b.awake).ToList().ForEach(b => b.Call("OnDestroy"));
                objects.Remove(gameObject);
            }
        }

        internal static void Build(Action build)
        {
            objects.ToList().ForEach(Remove);
            destroys.Clear();
            invokes.Clear();
            routines.Clear();
            Physics.Clear();
            building = true;
            build();
            building = false;
            objects.ToList().ForEach(o => o.Wake());
            Run(null);
        }
    }
}
