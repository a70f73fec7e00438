/*
 * Carries the result of an AJAX operation: a success flag, a message and an optional data payload.
 * Successful builds a fresh success message, and SetData returns the same instance so a payload
 * can be chained on.
 */
namespace NBlock.MVCControl
{
    public class AjaxMessage
    {
        /// <summary>
        /// 操作成功标识
        /// </summary>
        bool isSuccess;
        public bool IsSuccess
        {
            get => isSuccess;
            set => isSuccess = value;
        }
        /// <summary>
        /// 消息
        /// </summary>
        string msg;
        public string Msg
        {
            get => msg;
            set => msg = value;
        }
        object data;
        public object Data
        {
            get => data;
            set => data = value;
        }

        /// <summary>
        /// Each read creates a new instance, so chaining SetData onto it never changes a message
        /// that another caller holds.
        /// </summary>
        public static AjaxMessage Successful
        {
            get
            {
                return new AjaxMessage { IsSuccess=true, Msg="操作成功" };
            }
        }
        public AjaxMessage SetData(object data)
        {
            this.Data = data; return this;
        }
    }
}
