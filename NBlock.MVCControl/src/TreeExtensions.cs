/*
 * Html helper that creates TreeSettings, lets the caller's delegate configure them, and passes the
 * tree and grid urls through UrlHelper.ConvertActionUrl before rendering the markup as an
 * MvcHtmlString.
 */
using System.Web.Mvc;
using NBlock.Core;

namespace NBlock.MVCControl {
    public static class TreeExtensions {
        public static MvcHtmlString nbTree(this HtmlHelper helper, System.Action<Tree.TreeSettings> settings) {
            var treeSetting = new Tree.TreeSettings();
            settings(treeSetting);

            var urlHelper = new UrlHelper(helper.ViewContext.RequestContext);
            // The conversion runs after the delegate, so it applies to whatever url the caller
            // set.
            treeSetting.Action(urlHelper.ConvertActionUrl(treeSetting.TreeActionUrl));
            treeSetting.TreeGridActionUrl = urlHelper.ConvertActionUrl(treeSetting.TreeGridActionUrl);
            return MvcHtmlString.Create(treeSetting.ToString());
        }
    }
}
