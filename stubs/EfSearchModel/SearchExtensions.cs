// Stand-in for EfSearchModel, which no registry here serves: renames a rendered form control so
// that its posted name carries the query method, "[Method]Field".
using System.Text.RegularExpressions;
using System.Web.Mvc;
using EfSearchModel.Model;

namespace EfSearchModel.Extensions
{
    public static class SearchExtensions
    {
        private static readonly Regex NameAttribute = new Regex("\\bname=\"([^\"]*)\"");

        public static MvcHtmlString ForSearch(this MvcHtmlString html, QueryMethod method)
        {
            string renamed = NameAttribute.Replace(html.ToHtmlString(), m => "name=\"[" + method + "]" + m.Groups[1].Value + "\"", 1);
            return MvcHtmlString.Create(renamed);
        }
    }
}
