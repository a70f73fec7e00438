/*
 * Unlike ApplicationObjectContainer, this container has no shared instance and no type
 * restriction. Its registrations still get the same trace logging, policy injection and
 * virtual-method interception.
 */
using Enterprise.Framework.Core.Container;
using Enterprise.Framework.Core.Log;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace Enterprise.Framework.Frame.Container
{
    public class DefaultObjectContainer : UnityContainer
    {
        /// <summary>
        /// The empty override accepts every type, so no registration is rejected here.
        /// </summary>
        protected override void ValidOjectType<TValidType>()
        {
        }
            protected override Microsoft.Practices.Unity.InjectionMember[] GetInjectionMembers()
        {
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
}
