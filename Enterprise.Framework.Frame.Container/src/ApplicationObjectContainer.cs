/*
 * Each concrete subclass closes the generic over its own type, so it gets one lazily built shared
 * container, reached through CurrentContainer. ValidOjectType checks a candidate type against
 * TInjectType and throws when it does not match. GetInjectionMembers supplies the same
 * interception setup for every registration: method trace logging, policy injection and
 * virtual-method interception.
 */
using System;
using Enterprise.Framework.Core.Container;
using Enterprise.Framework.Core.Log;
using Enterprise.Framework.Frame.Architecture;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace Enterprise.Framework.Frame.Container
{
    /// <summary>
    /// 应用程序对象容器，支持方法跟踪日志记录、IOC容器（针对rpc/service）、aop动态建模
    /// </summary>
    public class ApplicationObjectContainer<TInjectType, TChildContainer> : UnityContainer
        where TInjectType : class
        where TChildContainer : ApplicationObjectContainer<TInjectType, TChildContainer>, new()
    {
        /// <summary>
        /// Generic statics exist once per closed type, so each subclass, such as
        /// DomainQueryObjectContainer and DomainServiceObjectContainer, holds its own separate
        /// instance here.
        /// </summary>
        private static IObjectContainer Container = null;
        private static readonly object ContainerLock = new object();

        public static IObjectContainer CurrentContainer
        {
            get
            {
                // Lazy creation under a lock, so concurrent first access builds one instance.
                lock (ContainerLock)
                {
                    if (Container == null)
                    {
                        // The new() constraint on TChildContainer is what lets the base class
                        // build the derived container type.
                        Container = new TChildContainer();
                    }
                }
                return Container;
            }
        }

        protected override void ValidOjectType<TValidType>()
        {
            var type = typeof(TInjectType);
            var valid = false;
            if (type.IsInterface)
            {
                // An interface target is matched by its full name among the interfaces TValidType
                // implements; for example, a class implementing IDomainQueryObject passes for
                // DomainQueryObjectContainer.
                valid = typeof(TValidType).GetInterface(type.FullName) != null;
            }
            else if (type.IsClass)
            {
                var validType = typeof(TValidType);
                // A class target accepts the exact type or any type derived from it.
                valid = validType.Equals(type) || validType.IsSubclassOf(type);
            }
            if (!valid)
            {
                // A type that fails either check is rejected with a general exception, not a
                // specific exception type.
                throw new Exception("类型不正确");
            }
        }
        /// <summary>
        /// 拦截时的行为
        /// </summary>
        protected override Microsoft.Practices.Unity.InjectionMember[] GetInjectionMembers()
        {
            // The two behaviors only take effect together with an interceptor;
            // VirtualMethodInterceptor catches only virtual members, so calls to non-virtual
            // methods are not logged or policy-injected.
            var injectionMembers = new Microsoft.Practices.Unity.InjectionMember[]
            {              
                //日志、方法trace
                new InterceptionBehavior(new MethodTraceLogBehavior()),
                //动态建模
                new InterceptionBehavior<PolicyInjectionBehavior>(),
                //虚方法拦截
                new Interceptor<VirtualMethodInterceptor>()
            };
            return injectionMembers;
        }
    }

    /// <summary>
    /// Uses the same shared-container pattern for query objects, restricted to
    /// IApplicationQueryObject.
    /// </summary>
    public class ApplicationQueryObjectContainer : ApplicationObjectContainer<IApplicationQueryObject, ApplicationQueryObjectContainer>
    {
    }
}
