// Stand-in for Microsoft.Practices.Unity (a dependency-injection container), which no registry here
// serves: registration by type and name, resolution with constructor injection, and the injection
// members that ask for interception. Only the members Enterprise.Framework calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Something added to a registration; the interception members derive from it.
    /// </summary>
    public abstract class InjectionMember
    {
    }

    /// <summary>
    /// Something added to a container; Interception is the one extension that this stand-in knows.
    /// </summary>
    public abstract class UnityContainerExtension
    {
    }

    public class UnityContainer
    {
        private readonly List<UnityContainerExtension> _Extensions = new List<UnityContainerExtension>();

        public UnityContainer AddNewExtension<TExtension>() where TExtension : UnityContainerExtension, new()
        {
            lock (_Extensions)
                _Extensions.Add(new TExtension());
            return this;
        }

        private class Registration
        {
            public Type To;
            public InjectionMember[] Members;
        }

        private readonly Dictionary<KeyValuePair<Type, string>, Registration> _Registrations =
            new Dictionary<KeyValuePair<Type, string>, Registration>();

        public UnityContainer RegisterType<TFrom, TTo>(params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return RegisterType(typeof(TFrom), typeof(TTo), null, injectionMembers);
        }

        public UnityContainer RegisterType<TFrom, TTo>(string name, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return RegisterType(typeof(TFrom), typeof(TTo), name, injectionMembers);
        }

        public UnityContainer RegisterType<T>(params InjectionMember[] injectionMembers)
        {
            return RegisterType(typeof(T), typeof(T), null, injectionMembers);
        }

        public UnityContainer RegisterType<T>(string name, params InjectionMember[] injectionMembers)
        {
            return RegisterType(typeof(T), typeof(T), name, injectionMembers);
        }

        private UnityContainer RegisterType(Type from, Type to, string name, InjectionMember[] injectionMembers)
        {
            lock (_Registrations)
                _Registrations[new KeyValuePair<Type, string>(from, name)] = new Registration { To = to, Members = injectionMembers };
            return this;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        public T Resolve<T>(string name)
        {
            return (T)Resolve(typeof(T), name);
        }

        internal object Resolve(Type type, string name)
        {
            Registration registration;
            lock (_Registrations)
                _Registrations.TryGetValue(new KeyValuePair<Type, string>(type, name), out registration);
            if (registration == null)
            {
                if (name != null || type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string))
                    throw new InvalidOperationException(string.Format("No registration for {0} named \"{1}\"", type, name));
                registration = new Registration { To = type, Members = new InjectionMember[0] };
            }

            // The constructor with the most parameters, each resolved from this container.
            var constructor = registration.To.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            object[] arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, null)).ToArray();

            // The interception members take effect only once the Interception extension is added.
            bool intercepting;
            lock (_Extensions)
                intercepting = _Extensions.OfType<Interception>().Any();
            if (!intercepting || !registration.Members.OfType<Interceptor<VirtualMethodInterceptor>>().Any())
                return constructor.Invoke(arguments);

            var behaviors = registration.Members.OfType<InterceptionBehaviorBase>().Select(b => b.GetBehavior(this)).ToList();
            return VirtualMethodInterceptor.CreateProxy(registration.To, arguments, behaviors);
        }
    }
}
