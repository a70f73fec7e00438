using System.Web.Mvc;

namespace NBlock.MVCExtensions
{
    internal class InputListItem
    {
        /// <summary>
        /// MvcHtmlString is written to the page without further HTML encoding.
        /// </summary>
        public MvcHtmlString InputHTML { get; set; } //an html string that represents the input matching the text
        public string Text { get; set; }  //the text matching the input
    }
}
