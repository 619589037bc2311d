// Stand-in for the Unity player loop. One simulated clock: each Step advances time by a fixed
// frame and runs Start, Update, coroutines, Invoke, tweens and end-of-frame work, and the
// continuations of every Task a stand-in returns, all on this thread. Also the scenes
// registered by build index, and the lifecycle calls on activation, deactivation and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances Time.time by exactly this much, unlike a Unity player, where the
        /// time between frames varies.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool building;
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly LoopScheduler scheduler = new LoopScheduler();
        private static int pendingScene = -1;

        public static bool QuitRequested { get; internal set; }

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }

        /// <summary>Forgets every object, scene and timer: a fresh player.</summary>
        public static void Reset()
        {
            foreach (var go in AllObjects().ToList())
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            scenes.Clear();
            pendingScene = -1;
            building = false;
            QuitRequested = false;
            Time.time = 0;
            DG.Tweening.DOTween.Clear();
            Input.Clear();
            PlayerPrefs.Forget();
            NativeDialog.Reset();
        }

        /// <summary>The player quits: every active behaviour gets OnDisable, and PlayerPrefs are written.</summary>
        public static void Shutdown()
        {
            // Only OnDisable is sent on quitting; a Unity player also sends OnApplicationQuit and
            // OnDestroy.
            Run(() =>
            {
                foreach (var root in roots.ToList())
                {
                    if (root.activeInHierarchy)
                    {
                        Deactivate(root);
                    }
                }
            });
            PlayerPrefs.Save();
        }

        public static void RegisterScene(int buildIndex, Action build)
        {
            scenes[buildIndex] = build;
        }

        internal static void RequestScene(int buildIndex)
        {
            if (!scenes.ContainsKey(buildIndex))
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = buildIndex;
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
        }

        /// <summary>Runs an action as the game would run it: on the loop, errors logged.</summary>
        public static void Run(Action action)
        {
            scheduler.Run(() => Guard(action));
        }

        public static void Step()
        {
            Run(Frame);
        }

        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds - FrameTime / 2;
            while (Time.time < end && !QuitRequested)
            {
                Step();
            }
        }

        /// <summary>True while a tween, a wait or a pending Invoke ends within the horizon.</summary>
        public static bool Busy(float horizon)
        {
            return DG.Tweening.DOTween.HasTweensEndingWithin(horizon)
                || coroutines.Any(c => !c.done && (c.endOfFrame || c.resumeAt - Time.time <= horizon))
                || invokes.Any(i => i.repeat < 0 && i.at - Time.time <= horizon);
        }

        private static void Frame()
        {
            if (pendingScene >= 0)
            {
                LoadScene(pendingScene);
            }
            Input.NextFrame();
            Time.time += FrameTime;
            var behaviours = Behaviours().ToList();
            foreach (var b in behaviours)
            {
                if (!b.started && b.enabledState && b.enabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in behaviours)
            {
                if (b.started && b.enabledState && b.enabled && !b.destroyed)
                {
                    Call(b, "Update");
                }
            }
            RunCoroutines(false);
            RunInvokes();
            DG.Tweening.DOTween.Update(FrameTime);
            RunCoroutines(true);
            Input.EndFrame();
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var go in AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        yield return mb;
                    }
                }
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            Run(() =>
            {
                foreach (var b in Behaviours().ToList())
                {
                    Call(b, "OnApplicationPause", paused);
                }
            });
        }

        private static void LoadScene(int index)
        {
            pendingScene = -1;
            foreach (var root in roots.ToList())
            {
                Destroy(root);
            }
            roots.Clear();
            building = true;
            try
            {
                scenes[index]();
            }
            finally
            {
                building = false;
            }
            foreach (var root in roots.ToList())
            {
                if (root.activeInHierarchy)
                {
                    Activate(root);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            if (building)
            {
                return;
            }
            foreach (var c in go.components.ToList())
            {
                Activate(c);
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (mb.enabled && !mb.enabledState && mb.gameObject.activeInHierarchy)
                {
                    mb.enabledState = true;
                    Call(mb, "OnEnable");
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                // Coroutines are stopped only for behaviours that had received OnEnable, whereas
                // Unity stops those of every behaviour on a deactivated object.
                if (c is MonoBehaviour mb && mb.enabledState)
                {
                    mb.enabledState = false;
                    foreach (var co in coroutines.Where(x => x.owner == mb))
                    {
                        co.done = true;
                    }
                    Call(mb, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go == null)
            {
                var c = obj as Component;
                if (c == null)
                {
                    obj.destroyed = true;
                    return;
                }
                if (c is MonoBehaviour mb && mb.enabledState)
                {
                    mb.enabledState = false;
                    Call(mb, "OnDisable");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            foreach (var child in AllObjectsUnder(go))
            {
                child.destroyed = true;
                foreach (var c in child.components)
                {
                    c.destroyed = true;
                }
            }
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            roots.Remove(go);
            coroutines.RemoveAll(c => c.owner.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        private static IEnumerable<GameObject> AllObjectsUnder(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
            {
                foreach (var g in AllObjectsUnder(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found))
            {
                return found;
            }
            MethodInfo m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            }
            methods[(type, name)] = m;
            return m;
        }

        private static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length)
            {
                return;
            }
            Guard(() => m.Invoke(mb, args));
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            co.endOfFrame = false;
            co.waitFor = null;
            co.resumeAt = Time.time;
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more = false;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    co.resumeAt = Time.time + w.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.endOfFrame = true;
                }
                else if (y is Coroutine other)
                {
                    co.waitFor = other;
                }
                else
                {
                    co.resumeAt = Time.time + FrameTime / 2;
                }
                return;
            }
            co.done = true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.endOfFrame != endOfFrame)
                {
                    continue;
                }
                if (co.waitFor != null ? co.waitFor.done : (endOfFrame || Time.time >= co.resumeAt))
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        private static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (!invokes.Contains(inv) || Time.time < inv.at)
                {
                    continue;
                }
                if (inv.repeat >= 0)
                {
                    inv.at += Math.Max(inv.repeat, FrameTime);
                }
                else
                {
                    invokes.Remove(inv);
                }
                var m = FindMethod(inv.owner.GetType(), inv.method);
                // A method name that is not found is skipped silently here, whereas Unity logs an
                // error for it.
                if (m != null)
                {
                    Guard(() => m.Invoke(inv.owner, null));
                }
            }
        }

        private class LoopScheduler : TaskScheduler
        {
            private readonly Queue<Task> queue = new Queue<Task>();

            public void Run(Action action)
            {
                new Task(action).Start(this);
                while (queue.Count > 0)
                {
                    TryExecuteTask(queue.Dequeue());
                }
            }

            protected override void QueueTask(Task task)
            {
                queue.Enqueue(task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return false;
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                return queue;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }
}
