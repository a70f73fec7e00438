/*
 * Exception type for data-access failures, with or without a wrapped inner exception.
 */
using System;

namespace NBlock.Core.ORM
{
    /// <summary>
    /// 数据访问异常
    /// </summary>
    [Serializable]
    public class ORMException : Exception
    {
        public ORMException(string message) : base(message) { }

        public ORMException(string message, Exception innerException) : base(message, innerException) { }
    }
}
