/*
 * Exception type the framework core throws for its own failures, such as a configured type that
 * cannot be loaded.
 */
using System;

namespace Enterprise.Framework.Core.Exceptions
{
    /// <summary>
    /// 框架异常
    /// </summary>
    [Serializable]
    public class FrameException : Exception
    {
        public FrameException(string message) : base(message) { }

        public FrameException(string message, Exception innerException) : base(message, innerException) { }
    }
}
