// Stand-in for Ninject, which no registry here serves: modules, a kernel that binds services to
// types in transient, singleton or request scope, and resolution for an MVC IDependencyResolver. The
// resolving itself (constructor injection, lifetimes) is handed on to the Unity container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Ninject.Modules;
using Unity;
using Unity.Lifetime;

namespace Ninject
{
    public interface IKernel
    {
        BindingSyntax<TService> Bind<TService>();

        void Load(params NinjectModule[] modules);

        /// <summary>The first binding of the type, a self-bound concrete class, or null.</summary>
        object TryGet(Type service);

        /// <summary>Every binding of the type, in binding order.</summary>
        IEnumerable<object> GetAll(Type service);
    }

    public class BindingSyntax<TService>
    {
        private readonly StandardKernel _Kernel;
        private readonly string _Name;
        private Type _Implementation = typeof(TService);

        internal BindingSyntax(StandardKernel kernel, string name)
        {
            _Kernel = kernel;
            _Name = name;
            _Kernel.Register(typeof(TService), _Implementation, _Name, new TransientLifetimeManager());
        }

        public BindingSyntax<TService> To<TImplementation>() where TImplementation : TService
        {
            _Implementation = typeof(TImplementation);
            return InTransientScope();
        }

        public BindingSyntax<TService> InTransientScope()
        {
            _Kernel.Register(typeof(TService), _Implementation, _Name, new TransientLifetimeManager());
            return this;
        }

        public BindingSyntax<TService> InSingletonScope()
        {
            _Kernel.Register(typeof(TService), _Implementation, _Name, new ContainerControlledLifetimeManager());
            return this;
        }

        /// <summary>One instance per web request, kept in the request's HttpContext.Items.</summary>
        public BindingSyntax<TService> InRequestScope()
        {
            InTransientScope();
            _Kernel.RequestScoped.Add(_Name);
            return this;
        }
    }

    public class StandardKernel : IKernel
    {
        private readonly IUnityContainer _Container = new UnityContainer();
        private readonly Dictionary<Type, List<string>> _Bindings = new Dictionary<Type, List<string>>();
        internal readonly HashSet<string> RequestScoped = new HashSet<string>();

        public StandardKernel(params NinjectModule[] modules)
        {
            Load(modules);
        }

        public void Load(params NinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        public BindingSyntax<TService> Bind<TService>()
        {
            List<string> names;
            lock (_Bindings)
            {
                if (!_Bindings.TryGetValue(typeof(TService), out names))
                    _Bindings[typeof(TService)] = names = new List<string>();
                names.Add(typeof(TService).FullName + "#" + names.Count);
            }
            // Unlike Ninject, which throws an ActivationException when one instance is asked for
            // and a service has several unconditional bindings, this stub answers every unnamed
            // request and TryGet with the first binding.
            string name = names.Last();
            // The first binding also answers the unnamed requests that constructor injection makes.
            if (names.Count == 1)
                _Container.RegisterFactory(typeof(TService), null, (container, type, n) => Resolve(type, name), new TransientLifetimeManager());
            return new BindingSyntax<TService>(this, name);
        }

        internal void Register(Type service, Type implementation, string name, ITypeLifetimeManager lifetime)
        {
            _Container.RegisterType(service, implementation, name, lifetime);
        }

        public object TryGet(Type service)
        {
            List<string> names;
            lock (_Bindings)
                _Bindings.TryGetValue(service, out names);
            if (names != null)
                return Resolve(service, names[0]);
            if (service.IsClass && !service.IsAbstract && service != typeof(string))
                return _Container.Resolve(service, null);
            return null;
        }

        public IEnumerable<object> GetAll(Type service)
        {
            List<string> names;
            lock (_Bindings)
                _Bindings.TryGetValue(service, out names);
            return (names ?? new List<string>()).Select(name => Resolve(service, name)).ToList();
        }

        private object Resolve(Type service, string name)
        {
            if (!RequestScoped.Contains(name))
                return _Container.Resolve(service, name);
            // Outside a web request HttpContext.Current is null and this stub throws, whereas
            // Ninject treats a null request scope as transient; the stub also never disposes these
            // instances when the request ends.
            var items = HttpContext.Current.Items;
            string key = "Ninject.RequestScope:" + name;
            if (!items.Contains(key))
                items[key] = _Container.Resolve(service, name);
            return items[key];
        }
    }
}

namespace Ninject.Modules
{
    /// <summary>A set of bindings, loaded into a kernel.</summary>
    public abstract class NinjectModule
    {
        public IKernel Kernel { get; internal set; }

        public abstract void Load();
    }
}
