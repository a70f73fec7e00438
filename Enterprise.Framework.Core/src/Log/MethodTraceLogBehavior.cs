/*
 * Unity interception behavior that times each intercepted call and writes one Trace line under the
 * MethodTrace category, giving the declaring type, the method, the elapsed milliseconds and, when
 * the call failed, the exception.
 */
using System.Diagnostics;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace Enterprise.Framework.Core.Log
{
    /// <summary>
    /// 方法跟踪日志：记录每次调用的类型、方法、耗时及异常
    /// </summary>
    public class MethodTraceLogBehavior : IInterceptionBehavior
    {
        public bool WillExecute
        {
            get { return true; }
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            var watch = Stopwatch.StartNew();
            // The rest of the pipeline and the target run here; an exception from the target comes
            // back in result.Exception instead of being thrown, so it is logged and then returned
            // to the caller unchanged.
            IMethodReturn result = getNext()(input, getNext);
            watch.Stop();

            string method = input.MethodBase.DeclaringType.FullName + "." + input.MethodBase.Name;
            if (result.Exception == null)
                Trace.WriteLine(string.Format("方法调用：{0}，耗时 {1} 毫秒", method, watch.ElapsedMilliseconds), "MethodTrace");
            else
                Trace.WriteLine(string.Format("方法调用：{0}，耗时 {1} 毫秒，异常：{2}", method, watch.ElapsedMilliseconds, result.Exception), "MethodTrace");
            return result;
        }
    }
}
