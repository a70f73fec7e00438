/*
 * Wraps a Unity container so that every registration first passes a subclass's type check and then
 * carries the injection members the subclass supplies. The constructor adds Unity's Interception
 * extension, which interception behaviors passed in as injection members need in order to take
 * effect. Each RegisterType overload validates the implementation type (TTo, or T when a type is
 * registered by itself) before registering, so a type the check rejects is never registered.
 * Resolve passes straight through to Unity.
 */
namespace Enterprise.Framework.Core.Container
{
    /// <summary>
    /// 基于 Unity 的对象容器：注册前校验类型，注册时附加拦截行为
    /// </summary>
    public abstract class UnityContainer : IObjectContainer
    {
        /// <summary>
        /// Each instance owns its own Unity container, so registrations made through one instance
        /// are not seen by another.
        /// </summary>
        private Microsoft.Practices.Unity.UnityContainer _Container = new Microsoft.Practices.Unity.UnityContainer();

        protected UnityContainer()
        {
            _Container.AddNewExtension<Microsoft.Practices.Unity.InterceptionExtension.Interception>();
        }

        /// <summary>
        /// 校验注册的类型，不符合时抛出异常
        /// </summary>
        protected abstract void ValidOjectType<TValidType>();

        /// <summary>
        /// 注册时附加的注入成员（拦截行为）
        /// </summary>
        protected abstract Microsoft.Practices.Unity.InjectionMember[] GetInjectionMembers();

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            ValidOjectType<TTo>();
            _Container.RegisterType<TFrom, TTo>(GetInjectionMembers());
        }

        public void RegisterType<TFrom, TTo>(string name) where TFrom : class where TTo : class, TFrom
        {
            ValidOjectType<TTo>();
            _Container.RegisterType<TFrom, TTo>(name, GetInjectionMembers());
        }

        public void RegisterType<T>() where T : class
        {
            ValidOjectType<T>();
            _Container.RegisterType<T>(GetInjectionMembers());
        }

        public void RegisterType<T>(string name) where T : class
        {
            ValidOjectType<T>();
            _Container.RegisterType<T>(name, GetInjectionMembers());
        }

        public T Resolve<T>() where T : class
        {
            return _Container.Resolve<T>();
        }

        public T Resolve<T>(string name) where T : class
        {
            return _Container.Resolve<T>(name);
        }
    }
}
