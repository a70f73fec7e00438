/*
 * Binds a service type to an implementation in a Ninject kernel with a chosen lifetime, Singleton
 * unless stated.
 */
using System.Web.Mvc;
using Ninject;

namespace NBlock.Core.Ioc
{
    /// <summary>
    /// 服务的生命周期
    /// </summary>
    public enum IocScope
    {
        /// <summary>
        /// 每次解析创建新实例
        /// </summary>
        Transient,

        /// <summary>
        /// 整个容器共用一个实例
        /// </summary>
        Singleton
    }

    public static class IocExtensions
    {
        /// <summary>
        /// 在 Ninject 容器中注册服务
        /// </summary>
        public static void RegisterService<TService, TImpl>(this IDependencyResolver resolver, IKernel kernel, IocScope scope = IocScope.Singleton)
            where TImpl : TService
        {
            var binding = kernel.Bind<TService>().To<TImpl>();
            // Transient maps to InTransientScope, so Ninject builds a new TImpl on each
            // resolution; Singleton shares one instance for the kernel's lifetime.
            if (scope == IocScope.Singleton)
                binding.InSingletonScope();
            else
                binding.InTransientScope();
        }
    }
}
