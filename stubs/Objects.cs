// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// objects that compare equal to null once destroyed, components found by type, activation that calls
// Awake, OnEnable and stops coroutines as Unity does, and Instantiate copying as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        internal bool IsAlive => !destroyed;

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && exists.IsAlive;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.destroyQueue.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            gameObject.transform.root.gameObject.persistent = true;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        /// <summary>
        /// Only a GameObject or a Component can be copied here, and any other Object fails with a
        /// NullReferenceException, while Unity also instantiates other Objects such as
        /// ScriptableObjects.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Serializer.Clone(source, parent, position, rotation, out Dictionary<Object, Object> map);
            return (T)map[original];
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            return FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        }

        /// <summary>
        /// The sort mode is ignored and results keep Engine.objects order, whereas Unity sorts by
        /// instance ID when given FindObjectsSortMode.InstanceID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in Engine.objects.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (gameObject is T self)
                {
                    found.Add(self);
                }
                found.AddRange(gameObject.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool persistent;
        [NonSerialized] internal bool activeSelfValue = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.Activate(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                Engine.Deactivate();
            }
        }

        /// <summary>
        /// Any string is compared as it stands here, whereas Unity logs an error when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.FillDefaults(component, 0);
            Attach(component);
            if (activeInHierarchy && Engine.loadingDepth == 0)
            {
                Engine.Awaken(component);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            else if (component is Collider collider)
            {
                Engine.colliders.Add(collider);
            }
            else if (component is Animator || component is AI.NavMeshAgent)
            {
                Engine.movers.Add(component);
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(gameObject => gameObject.activeInHierarchy && gameObject.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;

        public GameObject gameObject
        {
            get => owner;
            internal set => owner = value;
        }

        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (this is MonoBehaviour behaviour)
                {
                    behaviour.live = false;
                    if (value && gameObject != null && gameObject.activeInHierarchy && behaviour.awoken)
                    {
                        Engine.Awaken(behaviour);
                    }
                }
            }
        }

        /// <summary>
        /// This is internal here, so scripts cannot read it, while Unity's
        /// Behaviour.isActiveAndEnabled is public.
        /// </summary>
        internal bool isActiveAndEnabled => enabledValue && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool live;
        [NonSerialized] internal bool started;
        [NonSerialized] internal Action awake, onEnable, start, update, lateUpdate;
        [NonSerialized] internal Action<Collision> onCollisionEnter;

        public MonoBehaviour()
        {
            awake = Callback("Awake");
            onEnable = Callback("OnEnable");
            start = Callback("Start");
            update = Callback("Update");
            lateUpdate = Callback("LateUpdate");
            System.Reflection.MethodInfo method = Engine.FindMethod(GetType(), "OnCollisionEnter", typeof(Collision));
            if (method != null)
            {
                onCollisionEnter = (Action<Collision>)method.CreateDelegate(typeof(Action<Collision>), this);
            }
        }

        Action Callback(string methodName)
        {
            System.Reflection.MethodInfo method = Engine.FindMethod(GetType(), methodName);
            return method == null ? null : (Action)method.CreateDelegate(typeof(Action), this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(routine, this);
            Engine.coroutines.Add(coroutine);
            Engine.Resume(coroutine);
            return coroutine;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;
        internal readonly MonoBehaviour owner;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            this.routine = routine;
            this.owner = owner;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
