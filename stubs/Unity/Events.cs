// Stand-in for Unity's UnityEngine.Events. Persistent calls are what a scene file holds (a target
// object, a method name and, optionally, a fixed argument); AddPersistentListener stands in for the
// inspector that sets them. Runtime listeners come after them, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<(Object target, MethodInfo method, object[] arguments)> persistentCalls = new List<(Object, MethodInfo, object[])>();
        protected readonly List<Delegate> listeners = new List<Delegate>();

        protected abstract Type[] ArgumentTypes { get; }

        public int GetPersistentEventCount() => persistentCalls.Count;
        public Object GetPersistentTarget(int index) => persistentCalls[index].target;
        public string GetPersistentMethodName(int index) => persistentCalls[index].method.Name;

        /// <summary>Host side: calls the named method of target, with the event's own arguments
        /// when it takes them, with the fixed arguments given, or with none.</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] arguments)
        {
            var candidates = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName).ToList();
            bool Fits(MethodInfo m, Type[] types) => m.GetParameters().Select(p => p.ParameterType).SequenceEqual(types);
            var fixedTypes = arguments.Select(a => a.GetType()).ToArray();
            var method = arguments.Length > 0
                ? candidates.FirstOrDefault(m => m.GetParameters().Length == arguments.Length && m.GetParameters().Zip(fixedTypes).All(p => p.First.ParameterType.IsAssignableFrom(p.Second)))
                : candidates.FirstOrDefault(m => Fits(m, ArgumentTypes)) ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null) throw new MissingMethodException(target.GetType().Name, methodName);
            // Unity's persistent calls hold at most one fixed argument, of a few serializable
            // kinds; this stub keeps any number of arguments of any type.
            persistentCalls.Add((target, method, arguments.Length > 0 ? arguments : null));
        }

        protected void Call(object[] eventArguments)
        {
            foreach (var (target, method, arguments) in persistentCalls.ToList())
            {
                if (!target) continue;
                try
                {
                    method.Invoke(target, arguments ?? (method.GetParameters().Length == 0 ? null : eventArguments));
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        protected override Type[] ArgumentTypes => Type.EmptyTypes;

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            Call(null);
            // Runtime listeners whose target is a destroyed object are still called here, while
            // Unity skips any listener whose target is a destroyed UnityEngine.Object; only the
            // persistent calls above skip destroyed targets in this stub.
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0) };

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            Call(new object[] { arg0 });
            foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0), typeof(T1), typeof(T2) };

        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => listeners.Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            Call(new object[] { arg0, arg1, arg2 });
            foreach (UnityAction<T0, T1, T2> call in listeners.ToList()) call(arg0, arg1, arg2);
        }
    }
}
