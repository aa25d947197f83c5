// Stand-in for StrangeIoC's strange.extensions.injector.impl: a working binder and injector. Bind<T>() alone makes a
// new T per request, ToSingleton() makes one T, ToValue(v) hands v (injected once, on its first request); [Inject]
// properties and fields (any visibility, whole class hierarchy) are filled from the bindings.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message)
        {
        }
    }

    public class InjectionBinding : IInjectionBinding
    {
        public readonly Type key;
        public bool isSingleton;
        public bool hasValue;
        public bool toInject;
        public object value;

        public InjectionBinding(Type key)
        {
            this.key = key;
        }

        public IInjectionBinding ToSingleton()
        {
            isSingleton = true;
            return this;
        }

        public IInjectionBinding ToValue(object value)
        {
            this.value = value;
            hasValue = true;
            toInject = true;
            return this;
        }
    }

    public class InjectionBinder : IInjectionBinder
    {
        private readonly Dictionary<Type, InjectionBinding> bindings = new Dictionary<Type, InjectionBinding>();

        public InjectionBinder()
        {
            injector = new Injector(this);
        }

        public IInjector injector { get; }

        public IInjectionBinding Bind<T>()
        {
            var binding = new InjectionBinding(typeof(T));
            bindings[typeof(T)] = binding;
            return binding;
        }

        public void Unbind<T>()
        {
            bindings.Remove(typeof(T));
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        public object GetInstance(Type type)
        {
            if (!bindings.TryGetValue(type, out var binding))
            {
                throw new InjectionException("No binding for " + type.FullName);
            }
            if (binding.hasValue)
            {
                if (binding.toInject)
                {
                    binding.toInject = false;
                    injector.Inject(binding.value);
                }
                return binding.value;
            }
            if (!binding.isSingleton)
            {
                var instance = Create(type);
                injector.Inject(instance);
                return instance;
            }
            // Kept before its injection, so singletons that inject each other resolve.
            binding.value = Create(type);
            binding.hasValue = true;
            binding.toInject = true;
            return GetInstance(type);
        }

        private object Create(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InjectionException("Cannot create " + type.FullName + ": bind it to a value");
            }
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                return Activator.CreateInstance(type);
            }
            var args = constructor.GetParameters().Select(p => GetInstance(p.ParameterType)).ToArray();
            return constructor.Invoke(args);
        }
    }

    public class Injector : IInjector
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, List<(string name, Type type, Action<object, object> set)>> targets =
            new ConcurrentDictionary<Type, List<(string, Type, Action<object, object>)>>();

        private readonly InjectionBinder owner;

        public Injector(InjectionBinder binder)
        {
            owner = binder;
        }

        public IInjectionBinder binder => owner;

        public void Inject(object target)
        {
            Inject(target, true);
        }

        // The target already exists, so there is no constructor left to inject: only its members are filled.
        public void Inject(object target, bool attemptConstructorInjection)
        {
            if (target == null)
            {
                throw new InjectionException("Attempt to inject into null");
            }
            foreach (var member in targets.GetOrAdd(target.GetType(), FindTargets))
            {
                object value;
                try
                {
                    value = owner.GetInstance(member.type);
                }
                catch (InjectionException e)
                {
                    throw new InjectionException(e.Message + ", for " + target.GetType().FullName + "." + member.name);
                }
                member.set(target, value);
            }
        }

        private static List<(string, Type, Action<object, object>)> FindTargets(Type type)
        {
            var found = new List<(string, Type, Action<object, object>)>();
            var seen = new HashSet<string>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var property in t.GetProperties(Members))
                {
                    if (!property.IsDefined(typeof(Inject), false) || !seen.Add(property.Name))
                    {
                        continue;
                    }
                    var setter = property.GetSetMethod(true);
                    if (setter == null)
                    {
                        throw new InjectionException("[Inject] property without setter: " + t.FullName + "." + property.Name);
                    }
                    found.Add((property.Name, property.PropertyType, (o, v) => setter.Invoke(o, new[] { v })));
                }
                foreach (var field in t.GetFields(Members))
                {
                    if (field.IsDefined(typeof(Inject), false) && seen.Add(field.Name))
                    {
                        found.Add((field.Name, field.FieldType, field.SetValue));
                    }
                }
            }
            return found;
        }
    }
}
