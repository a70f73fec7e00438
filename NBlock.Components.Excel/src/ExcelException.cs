/*
 * The exception raised by the Excel import when no upload is given, a key has no metadata or a
 * template resolves outside the template folder. Each constructor forwards to
 * ApplicationException.
 */
using System;
using System.Runtime.Serialization;

namespace NBlock.Components.Excel
{
    [Serializable]
    public class ExcelException : ApplicationException
    {
        //ApplicationException类和Exception类的成员方法和属性相同
        //提供4个构造函数，供用户创建ApplicationException类的实例时调用
        public ExcelException() : base() { }
        public ExcelException(string message)
            : base(message)
        {
        }
        public ExcelException(string message, Exception inner)
            : base(message, inner) { }
        protected ExcelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
