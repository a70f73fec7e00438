/*
 * Sets the content type to text/html and writes the serialized JSON between an opening and a
 * closing textarea tag in the response body.
 */
using System.Web.Mvc;

namespace NBlock.MVCControl {
    public class FileUploadJsonResult : JsonResult {

        public override void ExecuteResult(ControllerContext context) {
            base.ContentType = "text/html";
            context.HttpContext.Response.Write("<textarea>");
            base.ExecuteResult(context);
            context.HttpContext.Response.Write("</textarea>");
        }
    }
}
