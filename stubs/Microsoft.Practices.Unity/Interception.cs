// Stand-in for Microsoft.Practices.Unity.InterceptionExtension, which no registry here serves:
// behaviours that run around each call of a virtual method, the proxies made by Castle DynamicProxy.
using System;
using System.Collections.Generic;
using System.Reflection;
using Castle.DynamicProxy;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public delegate IMethodReturn InvokeInterceptionBehaviorDelegate(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

    public delegate InvokeInterceptionBehaviorDelegate GetNextInterceptionBehaviorDelegate();

    /// <summary>One call of an intercepted method.</summary>
    public interface IMethodInvocation
    {
        object Target { get; }
        MethodBase MethodBase { get; }
        object[] Arguments { get; }
        IMethodReturn CreateMethodReturn(object returnValue);
        IMethodReturn CreateExceptionMethodReturn(Exception exception);
    }

    /// <summary>The outcome of a call: its return value, or the exception it threw.</summary>
    public interface IMethodReturn
    {
        object ReturnValue { get; set; }
        Exception Exception { get; set; }
    }

    /// <summary>A step of the pipeline that runs around each intercepted call.</summary>
    public interface IInterceptionBehavior
    {
        /// <summary>False leaves the behaviour out of the pipeline.</summary>
        bool WillExecute { get; }

        /// <summary>Runs the step; getNext()(input, getNext) passes the call on.</summary>
        IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);
    }

    /// <summary>The container extension without which no interception member takes effect.</summary>
    public class Interception : UnityContainerExtension
    {
    }

    public abstract class InterceptionBehaviorBase : InjectionMember
    {
        internal abstract IInterceptionBehavior GetBehavior(UnityContainer container);
    }

    /// <summary>Adds the given behaviour instance to the registration.</summary>
    public class InterceptionBehavior : InterceptionBehaviorBase
    {
        private readonly IInterceptionBehavior _Behavior;

        public InterceptionBehavior(IInterceptionBehavior interceptionBehavior)
        {
            _Behavior = interceptionBehavior;
        }

        internal override IInterceptionBehavior GetBehavior(UnityContainer container)
        {
            return _Behavior;
        }
    }

    /// <summary>Adds a behaviour of type T, resolved from the container.</summary>
    public class InterceptionBehavior<TBehavior> : InterceptionBehaviorBase where TBehavior : IInterceptionBehavior
    {
        internal override IInterceptionBehavior GetBehavior(UnityContainer container)
        {
            return (IInterceptionBehavior)container.Resolve(typeof(TBehavior), null);
        }
    }

    /// <summary>
    /// Applies the configured policies; none can be configured here, so every call passes on.
    /// </summary>
    public class PolicyInjectionBehavior : IInterceptionBehavior
    {
        public bool WillExecute { get { return true; } }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            return getNext()(input, getNext);
        }
    }

    /// <summary>Asks for the resolved object to be intercepted by TInterceptor.</summary>
    public class Interceptor<TInterceptor> : InjectionMember
    {
    }

    /// <summary>Intercepts virtual methods through a generated subclass.</summary>
    public class VirtualMethodInterceptor
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        internal static object CreateProxy(Type type, object[] arguments, List<IInterceptionBehavior> behaviors)
        {
            return Generator.CreateClassProxy(type, arguments, new Pipeline(behaviors.FindAll(b => b.WillExecute)));
        }

        private class Pipeline : IInterceptor
        {
            private readonly List<IInterceptionBehavior> _Behaviors;

            public Pipeline(List<IInterceptionBehavior> behaviors)
            {
                _Behaviors = behaviors;
            }

            public void Intercept(IInvocation invocation)
            {
                var input = new MethodInvocation(invocation);
                int index = 0;
                GetNextInterceptionBehaviorDelegate getNext = null;
                getNext = () =>
                {
                    if (index < _Behaviors.Count)
                        return _Behaviors[index++].Invoke;
                    return (call, next) =>
                    {
                        try
                        {
                            invocation.Proceed();
                            return call.CreateMethodReturn(invocation.ReturnValue);
                        }
                        catch (Exception e)
                        {
                            return call.CreateExceptionMethodReturn(e);
                        }
                    };
                };
                IMethodReturn result = getNext()(input, getNext);
                if (result.Exception != null)
                    throw result.Exception;
                invocation.ReturnValue = result.ReturnValue;
            }
        }

        private class MethodInvocation : IMethodInvocation, IMethodReturn
        {
            private readonly IInvocation _Invocation;

            public MethodInvocation(IInvocation invocation)
            {
                _Invocation = invocation;
            }

            public object Target { get { return _Invocation.InvocationTarget; } }
            public MethodBase MethodBase { get { return _Invocation.Method; } }
            public object[] Arguments { get { return _Invocation.Arguments; } }
            public object ReturnValue { get; set; }
            public Exception Exception { get; set; }

            public IMethodReturn CreateMethodReturn(object returnValue)
            {
                return new MethodInvocation(_Invocation) { ReturnValue = returnValue };
            }

            public IMethodReturn CreateExceptionMethodReturn(Exception exception)
            {
                return new MethodInvocation(_Invocation) { Exception = exception };
            }
        }
    }
}
