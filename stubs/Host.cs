// Stand-in for Unity's player loop: the host (example, tests) runs frames and clears the scene through it, since there is no engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static bool inFrame;

        static readonly Dictionary<Type, MethodInfo> startMethods = new Dictionary<Type, MethodInfo>();
        static readonly Dictionary<Type, MethodInfo> updateMethods = new Dictionary<Type, MethodInfo>();
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

        // One frame: Start on the behaviours not yet started, Update on all, then the pending
        // destroys; the mouse button and key are down for this frame only. Objects created during
        // the frame wait for the next one. A behaviour that throws doesn't stop the frame; the
        // exception is rethrown once the frame is over (several: an AggregateException).
        public static void Frame(float deltaTime, int mouseButtonDown = -1, KeyCode keyDown = KeyCode.None)
        {
            Time.deltaTime = deltaTime;
            Input.buttonDown = mouseButtonDown;
            Input.keyDown = keyDown;
            long frameStart = Registry.NextIndex;
            List<Exception> errors = new List<Exception>();
            inFrame = true;
            try
            {
                foreach (MonoBehaviour b in Behaviours(frameStart))
                {
                    if (b.destroyed || b.started || !b.gameObject_.activeInHierarchy)
                        continue;
                    b.started = true;
                    Call(b, Method(b.GetType(), "Start", startMethods), errors);
                }
                foreach (MonoBehaviour b in Behaviours(frameStart))
                {
                    if (b.destroyed || !b.started || !b.gameObject_.activeInHierarchy)
                        continue;
                    Call(b, Method(b.GetType(), "Update", updateMethods), errors);
                }
            }
            finally
            {
                inFrame = false;
                List<Object> destroys = new List<Object>(pendingDestroys);
                pendingDestroys.Clear();
                foreach (Object o in destroys)
                    Object.DestroyNow(o);
                Input.ClearFrame();
            }
            if (errors.Count == 1)
                ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors.Count > 1)
                throw new AggregateException(errors);
        }

        // Destroys every object at once and resets the engine's state, for a new scene.
        public static void Clear()
        {
            Registry.Clear();
            pendingDestroys.Clear();
            Input.ClearFrame();
            Input.mousePosition = Vector3.zero;
            Time.deltaTime = 0;
        }

        // The behaviours that existed when the frame began, by execution order, then creation.
        static List<MonoBehaviour> Behaviours(long frameStart)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Object o in Registry.Live())
                if (o is MonoBehaviour b && b.creationIndex < frameStart)
                    list.Add(b);
            list.Sort((a, b) =>
            {
                int c = Order(a.GetType()).CompareTo(Order(b.GetType()));
                return c != 0 ? c : a.creationIndex.CompareTo(b.creationIndex);
            });
            return list;
        }

        static int Order(Type type)
        {
            int order;
            if (!orders.TryGetValue(type, out order))
            {
                DefaultExecutionOrder attribute = type.GetCustomAttribute<DefaultExecutionOrder>(true);
                order = attribute != null ? attribute.order : 0;
                orders[type] = order;
            }
            return order;
        }

        // A parameterless instance method of that name declared by the class or a base class
        // below MonoBehaviour, of any access; null when there is none.
        static MethodInfo Method(Type type, string name, Dictionary<Type, MethodInfo> cache)
        {
            MethodInfo method;
            if (cache.TryGetValue(type, out method))
                return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            cache[type] = method;
            return method;
        }

        static void Call(MonoBehaviour b, MethodInfo method, List<Exception> errors)
        {
            if (method == null)
                return;
            try
            {
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                errors.Add(e);
            }
        }
    }
}
