// Stand-in for the Unity player loop. The host (the example, or a test) registers each scene by build index
// as code that builds it, then drives frames of a fixed step: Start, physics, Update, coroutines, navigation,
// animation, LateUpdate, then destruction and scene loads at the end of the frame. An exception thrown by a
// script is logged, as Unity does, and counted in Engine.errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static float step = 0.02f;
        public static int frame;
        public static int errors;
        public static event Action<string, bool> logged;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Component> movers = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int loadingDepth;
        internal static int activeScene = -1;
        internal static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();

        // For the host: forgets every object, as a fresh start of the player.
        public static void Reset()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                DestroyNow(gameObject);
            }
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            movers.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            sceneLoads.Clear();
            scenes.Clear();
            loadingDepth = 0;
            activeScene = -1;
            frame = 0;
            errors = 0;
            step = 0.02f;
            Time.timeScale = 1;
            Time.time = 0;
            Time.realtime = 0;
            Input.axes.Clear();
        }

        public static void Frame()
        {
            frame++;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtime += step;
            MonoBehaviour[] current = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in current)
            {
                if (!behaviour.started && behaviour.awoken && behaviour.IsAlive && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Call(behaviour.start);
                }
            }
            Physics.Simulate(Time.deltaTime);
            foreach (MonoBehaviour behaviour in current)
            {
                if (behaviour.started && behaviour.IsAlive && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour.update);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.resumeFrame <= frame && Time.time >= coroutine.resumeTime)
                {
                    Resume(coroutine);
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
            foreach (Component mover in movers.ToArray())
            {
                if (mover.IsAlive && mover.gameObject.activeInHierarchy)
                {
                    (mover as AI.NavMeshAgent)?.Move(Time.deltaTime);
                    (mover as Animator)?.Evaluate(Time.deltaTime);
                }
            }
            foreach (MonoBehaviour behaviour in current)
            {
                if (behaviour.started && behaviour.IsAlive && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour.lateUpdate);
                }
            }
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (AsyncOperation operation in sceneLoads.ToArray())
            {
                sceneLoads.Remove(operation);
                LoadScene(operation);
            }
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in queue)
                {
                    DestroyNow(obj);
                }
            }
        }

        static void LoadScene(AsyncOperation operation)
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (gameObject.IsAlive && gameObject.transform.parent == null && !gameObject.persistent)
                {
                    DestroyNow(gameObject);
                }
            }
            activeScene = operation.buildIndex;
            int first = objects.Count;
            loadingDepth++;
            try
            {
                // An unregistered build index throws KeyNotFoundException out of Frame, as nothing
                // here catches it; Unity instead logs an error and loads nothing.
                scenes[operation.buildIndex]();
            }
            finally
            {
                loadingDepth--;
            }
            foreach (GameObject gameObject in objects.Skip(first).ToArray())
            {
                if (gameObject.transform.parent == null && gameObject.activeInHierarchy)
                {
                    Activate(gameObject);
                }
            }
            operation.isDone = true;
        }

        /// <summary>
        /// Calls no script callback and only marks and unlists the objects, whereas Unity sends
        /// OnDisable and OnDestroy.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                gameObject.destroyed = true;
                objects.Remove(gameObject);
                behaviours.RemoveAll(behaviour => behaviour.destroyed);
                colliders.RemoveAll(collider => collider.destroyed);
                movers.RemoveAll(mover => mover.destroyed);
                coroutines.RemoveAll(coroutine => ReferenceEquals(coroutine.owner.gameObject, gameObject));
            }
            else if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                behaviours.Remove(component as MonoBehaviour);
                colliders.Remove(component as Collider);
                movers.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void Activate(GameObject gameObject)
        {
            if (loadingDepth > 0 || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.components.ToArray())
            {
                Awaken(component);
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        internal static void Awaken(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || !gameObjectActive(behaviour))
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour.awake);
            }
            if (behaviour.enabled && !behaviour.live && gameObjectActive(behaviour))
            {
                behaviour.live = true;
                Call(behaviour.onEnable);
            }
        }

        static bool gameObjectActive(MonoBehaviour behaviour) => behaviour.IsAlive && behaviour.gameObject.activeInHierarchy;

        /// <summary>
        /// Unlike Unity, no OnDisable is called for scripts whose object went inactive; they are
        /// only marked not live.
        /// </summary>
        internal static void Deactivate()
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.live = false;
                }
            }
            foreach (Coroutine coroutine in coroutines)
            {
                if (!coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }
            }
        }

        internal static void Resume(Coroutine coroutine)
        {
            if (!coroutine.owner.IsAlive || !coroutine.owner.gameObject.activeInHierarchy)
            {
                coroutine.done = true;
                return;
            }
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception exception)
            {
                coroutine.done = true;
                Debug.LogException(exception);
                return;
            }
            coroutine.resumeFrame = frame + 1;
            // Any yield other than WaitForSeconds waits one frame, even a nested IEnumerator,
            // which Unity would run to its end first.
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static void Call(Action callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, params Type[] parameters)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        internal static void Log(string message, bool error)
        {
            if (error)
            {
                errors++;
            }
            logged?.Invoke(message, error);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
        public static float time;
        internal static float realtime;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString(), false);
        public static void LogError(object message) => Engine.Log(message?.ToString(), true);
        /// <summary>
        /// Logs only the inner exception when there is one, whereas Unity logs the exception passed
        /// in.
        /// </summary>
        public static void LogException(Exception exception) => Engine.Log((exception.InnerException ?? exception).ToString(), true);
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // For the host: what the named axis reads until it is set again.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        /// <summary>
        /// An axis never set reads 0, where Unity throws ArgumentException for an axis not set up;
        /// there is no smoothing, so GetAxisRaw matches GetAxis.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>
        /// Fixed false, as in a built player; Unity gives true in the Editor.
        /// </summary>
        public static bool isEditor => false;

        /// <summary>
        /// Comes from an environment variable or a folder under the user profile, created on each
        /// read, instead of Unity's per-platform path.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("STOMACH_HUNTERS_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stomach_hunters");
                }
                System.IO.Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// Drops the text, unlike Unity's attribute, which keeps it in its tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Drops the limits, unlike Unity's attribute, which keeps them in its min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        /// <summary>
        /// The whole load runs at the end of the current frame, not over several frames as Unity's
        /// may.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation operation = new AsyncOperation { buildIndex = sceneBuildIndex };
            Engine.sceneLoads.Add(operation);
            return operation;
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal int buildIndex;
        public bool isDone { get; internal set; }
    }
}
