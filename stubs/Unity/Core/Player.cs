// Stand-in for the Unity player loop: the host steps frames; each frame advances Time, finishes async operations,
// sends Start/Update/LateUpdate to MonoBehaviours (private methods too), runs coroutines and ends with the destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Object>> Destroys = new List<KeyValuePair<float, Object>>();
        private static readonly List<KeyValuePair<int, AsyncOperation>> Operations = new List<KeyValuePair<int, AsyncOperation>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Raised once each frame after Update and the coroutines (tweens hook in here).
        public static event Action Frame;

        // Frames come no faster than the wall clock, as on a device, so the engine's time never runs ahead of the system
        // clock (the start sets it; tests leave it off and run frames as fast as they can). Time when no frame runs
        // (waiting for a command) passes on the real-time clocks (unscaledTime, realtimeSinceStartup) at the next frame.
        public static bool RealTime;
        private static readonly System.Diagnostics.Stopwatch Wall = System.Diagnostics.Stopwatch.StartNew();
        private static double due;

        public static void Step(float deltaTime = 1f / 30)
        {
            if (RealTime)
            {
                var now = Wall.Elapsed.TotalSeconds;
                if (due > 0 && now > due) Time.Pass((float)(now - due));
                due = Math.Max(due, now) + deltaTime;
                if (due > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(due - now));
            }
            Time.Advance(deltaTime);
            FinishOperations();
            RunStarts();
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled) Send(behaviour, "Update");
            }
            ResumeCoroutines(false);
            foreach (var handler in Frame?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((Action)handler)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled) Send(behaviour, "LateUpdate");
            }
            ResumeCoroutines(true);
            RunDestroys();
        }

        public static void Run(float seconds, float deltaTime = 1f / 30)
        {
            for (var elapsed = 0f; elapsed < seconds - 1e-4f; elapsed += deltaTime) Step(deltaTime);
        }

        // Destroys every object and forgets scenes, coroutines and time (for tests).
        public static void Reset()
        {
            foreach (var go in GameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            }
            GameObjects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Destroys.Clear();
            Operations.Clear();
            Frame = null;
            Time.Reset();
            due = 0;
            Input.Reset();
            SceneManager.Reset();
        }

        // The host adds what the scene file of that name holds, after its blank placeholder is built (builders of the
        // same scene run in the order registered).
        public static void RegisterScene(string name, Action<Scene> build)
        {
            SceneManager.Builders.TryGetValue(name, out var earlier);
            SceneManager.Builders[name] = earlier + build;
        }

        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void SendApplicationFocus(bool focused)
        {
            Broadcast("OnApplicationFocus", focused);
        }

        public static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit", null);
        }

        private static void Broadcast(string message, object argument)
        {
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (!behaviour.destroyed && behaviour.isActiveAndEnabled) Send(behaviour, message, argument);
            }
        }

        // Sends a message to the object's method of that name (any visibility, declared on its class or a base),
        // logging what it throws as Unity does.
        internal static object Send(Object target, string message, object argument = null)
        {
            var method = FindMessage(target.GetType(), message, message.StartsWith("OnApplication") && message != "OnApplicationQuit" ? 1 : 0);
            if (method == null) return null;
            try
            {
                var arguments = method.GetParameters().Length == 1 ? new[] { argument } : null;
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int parameterCount)
        {
            if (!Messages.TryGetValue(type, out var methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                Messages[type] = methods;
            }
            if (methods.TryGetValue(message, out var found)) return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != message || method.IsGenericMethodDefinition) continue;
                    var parameters = method.GetParameters();
                    if (parameters.Length == parameterCount && (parameterCount == 0 || parameters[0].ParameterType == typeof(bool)))
                    {
                        found = method;
                        break;
                    }
                }
            }
            methods[message] = found;
            return found;
        }

        // A component that is (now) on an active object: Awake once, then OnEnable when enabled.
        internal static void Wake(Component component)
        {
            if (component is Animator animator && animator.gameObject.activeInHierarchy) AnimatorControllers.Enter(animator);
            var behaviour = component as MonoBehaviour;
            if (behaviour == null || behaviour.destroyed) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabledSelf && !behaviour.enableSent && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.enableSent) return;
            behaviour.enableSent = false;
            Send(behaviour, "OnDisable");
        }

        // The object became active in the hierarchy: wake its components and those of its active children.
        internal static void Activate(GameObject go)
        {
            foreach (var component in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(component);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
            }
        }

        // The object became inactive in the hierarchy: OnDisable, and its coroutines stop, as in Unity.
        internal static void Deactivate(GameObject go)
        {
            foreach (var component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    StopCoroutines(behaviour);
                    Disable(behaviour);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        private static void RunStarts()
        {
            foreach (var behaviour in Behaviours.ToArray())
            {
                if (behaviour.started || behaviour.destroyed || !behaviour.awoken || !behaviour.isActiveAndEnabled) continue;
                behaviour.started = true;
                if (Send(behaviour, "Start") is IEnumerator routine) StartCoroutine(behaviour, routine);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            Destroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        private static void RunDestroys()
        {
            foreach (var pending in Destroys.ToArray())
            {
                if (pending.Key > Time.time) continue;
                Destroys.Remove(pending);
                if (Object.IsAlive(pending.Value)) DestroyNow(pending.Value);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour) EndBehaviour(behaviour);
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour) EndBehaviour(behaviour);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (var component in go.components)
            {
                component.destroyed = true;
            }
            go.destroyed = true;
            GameObjects.Remove(go);
        }

        private static void EndBehaviour(MonoBehaviour behaviour)
        {
            StopCoroutines(behaviour);
            Disable(behaviour);
            if (behaviour.awoken) Send(behaviour, "OnDestroy");
            Behaviours.Remove(behaviour);
        }

        // Async operations finish on a later frame than the one that started them.
        internal static void Queue(AsyncOperation operation)
        {
            Operations.Add(new KeyValuePair<int, AsyncOperation>(Time.frameCount + 1, operation));
        }

        private static void FinishOperations()
        {
            foreach (var pending in Operations.ToArray())
            {
                if (pending.Key > Time.frameCount) continue;
                var operation = pending.Value;
                if (!operation.allowSceneActivation)
                {
                    operation.progress = 0.9f;
                    continue;
                }
                Operations.Remove(pending);
                try
                {
                    operation.Complete();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            coroutine.done = true;
            Coroutines.Remove(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.owner == (object)owner) StopCoroutine(coroutine);
            }
        }

        // Runs the coroutine until it waits; a yielded IEnumerator runs inside it, a finished one hands back at once.
        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(coroutine);
                    return;
                }
                if (coroutine.done) return;
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0) StopCoroutine(coroutine);
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingOn = current;
                coroutine.waitFrame = Time.frameCount;
                if (current is WaitForSeconds wait) coroutine.waitUntil = Time.time + wait.seconds;
                return;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.done) continue;
                var waiting = coroutine.waitingOn;
                bool ready;
                if (waiting is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (waiting is WaitForSeconds) ready = Time.time >= coroutine.waitUntil;
                else if (waiting is Coroutine other) ready = other.done;
                else if (waiting is AsyncOperation operation) ready = operation.isDone;
                else ready = coroutine.waitFrame < Time.frameCount;
                if (ready) Advance(coroutine);
            }
        }
    }
}
