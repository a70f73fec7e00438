using System;
using System.Diagnostics;

namespace NBlock.Core.Log
{
    /// <summary>
    /// Web 日志
    /// </summary>
    public static class WebLog
    {
        /// <summary>
        /// 将异常写入跟踪日志
        /// </summary>
        public static void WriteException(Exception exception)
        {
            Trace.TraceError("{0}", exception);
        }
    }
}
