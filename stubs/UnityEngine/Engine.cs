// Stand-in only: the host's part of the engine. It keeps the scene's objects, calls the scripts'
// messages by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) as the
// engine does, runs Invoke timers and coroutines, and steps simulated time in fixed frames so
// that runs are repeatable. The start (Player) and the tests drive it with Step and Wait.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool inFrame;

        /// <summary>Raised once a frame after Update and LateUpdate (tweens and players advance here).</summary>
        public static event Action OnFrame;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The folder of this run: data, persistent data, streaming assets and Resources.</summary>
        public static string RunFolder { get; private set; } = Path.Combine(Path.GetTempPath(), "engine-run");

        /// <summary>Exceptions thrown by scripts' messages, logged as the engine does and kept here.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static IEnumerable<GameObject> Objects => objects.Where(g => !g.destroyed);

        /// <summary>The scene's root objects, in creation order.</summary>
        public static IEnumerable<GameObject> Roots => Objects.Where(g => g.transform.parent == null).ToList();

        /// <summary>Unloads the scene (OnDisable and OnDestroy as the engine does) and starts anew in runFolder.</summary>
        public static void Reset(string runFolder)
        {
            foreach (GameObject root in Roots)
            {
                DestroyNow(root);
            }
            objects.Clear();
            pendingDestroy.Clear();
            invocations.Clear();
            coroutines.Clear();
            Errors.Clear();
            OnFrame = null;
            QuitRequested = false;
            RunFolder = Path.GetFullPath(runFolder);
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.streamingAssetsPath);
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            RenderTexture.active = null;
            PlayerPrefs.Load();
        }

        /// <summary>The application's end: the scene is destroyed as at quit, then the prefs are saved.</summary>
        public static void Shutdown()
        {
            // No OnApplicationQuit message is sent before the scene is destroyed, unlike Unity,
            // which sends OnApplicationQuit to scripts when the application quits.
            foreach (GameObject root in Roots)
            {
                DestroyNow(root);
            }
            PlayerPrefs.Save();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            inFrame = true;
            Time.Advance(FrameTime);
            Input.BeginFrame();
            foreach (Component c in Live().Where(c => !c.started && Runs(c)).ToList())
            {
                if (!c.started && Runs(c))
                {
                    c.started = true;
                    // A Start that returns IEnumerator is only called here and its iterator is
                    // dropped, so its body never runs; Unity runs such a Start as a coroutine.
                    Call(c, "Start");
                }
            }
            // No FixedUpdate message is sent anywhere in this frame, while Unity calls FixedUpdate
            // on its fixed physics timestep.
            foreach (Component c in Live().Where(c => c.started).ToList())
            {
                if (Runs(c))
                {
                    Call(c, "Update");
                }
            }
            RunInvocations();
            Resume(false);
            foreach (Component c in Live().Where(c => c.started).ToList())
            {
                if (Runs(c))
                {
                    Call(c, "LateUpdate");
                }
            }
            try
            {
                OnFrame?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Resume(true);
            FlushDestroy();
            inFrame = false;
        }

        /// <summary>Runs frames until the given simulated time has passed.</summary>
        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        private static IEnumerable<Component> Live()
        {
            return objects.Where(g => !g.destroyed).SelectMany(g => g.components).Where(c => !c.destroyed);
        }

        private static bool Runs(Component c)
        {
            return !c.destroyed && c.awoken && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<Component> FindComponents(Type type, bool includeInactive)
        {
            return Objects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        internal static Component AddComponent(GameObject go, Type type, bool runLifecycle)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (runLifecycle && go.activeInHierarchy)
            {
                Activate(c);
            }
            return c;
        }

        // ---------------------------------------------------------------- messages

        /// <summary>Calls a parameterless method by name, public or not, as the engine's messages do.</summary>
        public static object Call(object target, string methodName)
        {
            MethodInfo m = Find(target.GetType(), methodName);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message to every component of the object that has that method.</summary>
        public static void SendMessage(GameObject go, string methodName)
        {
            // A receiver is reached only through a method with no parameters on a running
            // component, and a message that nothing receives is dropped silently; Unity's
            // SendMessage logs an error by default when there is no receiver.
            foreach (Component c in go.components.ToList())
            {
                if (Runs(c))
                {
                    Call(c, methodName);
                }
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            methods[(type, name)] = found;
            return found;
        }

        // ---------------------------------------------------------------- activation

        internal static void Activate(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c.destroyed && !c.enabledCalled && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || !b.awoken)
            {
                return;
            }
            if (b.enabled)
            {
                Activate(b);
            }
            else
            {
                Deactivate(b);
            }
        }

        /// <summary>Called after an object's own flag or parent changed: wakes or sleeps the part of the tree whose state changed.</summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            Propagate(go, now);
        }

        private static void Propagate(GameObject go, bool active)
        {
            // An object off by its own flag has nothing awake to sleep, and stays asleep on waking.
            if (active && !go.activeSelf)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (active)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
            if (!active)
            {
                coroutines.RemoveAll(r => r.owner.gameObject == go);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Propagate(child.gameObject, active);
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj)
        {
            if (Object.IsNull(obj) || pendingDestroy.Contains(obj))
            {
                return;
            }
            // A ScriptableObject is marked destroyed at once here and gets no OnDestroy, while
            // Unity delays every Destroy until after the current Update loop and sends OnDestroy
            // to a ScriptableObject.
            if (obj is ScriptableObject || !inFrame && obj is Component && ((Component)obj).gameObject == null)
            {
                obj.destroyed = true;
                return;
            }
            pendingDestroy.Add(obj);
        }

        private static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go);
                go.transform.DetachInternal();
            }
            else if (obj is Component c)
            {
                Deactivate(c);
                if (c.awoken)
                {
                    Call(c, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(r => r.owner == c);
                invocations.RemoveAll(i => i.target == c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToList())
                {
                    Deactivate(c);
                }
            }
            foreach (Component c in go.components.ToList())
            {
                if (c.awoken)
                {
                    Call(c, "OnDestroy");
                }
                c.destroyed = true;
                coroutines.RemoveAll(r => r.owner == c);
                invocations.RemoveAll(i => i.target == c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---------------------------------------------------------------- Invoke

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invocations.Add(new Invocation { target = target, method = method, due = Time.time + Math.Max(0f, delay) });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        private static void RunInvocations()
        {
            foreach (Invocation i in invocations.Where(i => i.due <= Time.time + 1e-4f).OrderBy(i => i.due).ToList())
            {
                // A method name with no parameterless match is skipped silently by Call, while
                // Unity logs an error that the invoked method couldn't be called.
                if (invocations.Remove(i) && !Object.IsNull(i.target))
                {
                    Call(i.target, i.method);
                }
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine gives null here, while Unity's StartCoroutine throws a
            // NullReferenceException for a null routine.
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on '" + owner.name + "': the object is not active, so the routine does not run.");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null)
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || !coroutines.Contains(co) || co.waitEndOfFrame != endOfFrame)
                {
                    continue;
                }
                if (co.resumeAt > Time.time + 1e-4f || co.waitOperation != null && !co.waitOperation.isDone)
                {
                    continue;
                }
                if (co.startedFrame == Time.frameCount && !endOfFrame)
                {
                    continue;
                }
                Advance(co);
            }
        }

        private static void Advance(Coroutine co)
        {
            co.resumeAt = 0;
            co.waitEndOfFrame = false;
            co.waitOperation = null;
            co.startedFrame = Time.frameCount;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                StopCoroutine(co);
                return;
            }
            if (co.done)
            {
                return;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            // Any other yielded value, including a Coroutine or a nested IEnumerator, is treated
            // like a null and resumes on the next frame; Unity waits for a yielded Coroutine or
            // enumerator to finish.
            switch (co.routine.Current)
            {
                case WaitForSeconds w:
                    co.resumeAt = Time.time + w.seconds;
                    co.startedFrame = -1;
                    break;
                case WaitForEndOfFrame _:
                    co.waitEndOfFrame = true;
                    break;
                case AsyncOperation op:
                    co.waitOperation = op;
                    break;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal float resumeAt;
        internal bool waitEndOfFrame;
        internal AsyncOperation waitOperation;
        internal int startedFrame;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
