/*
 * Checks that the /Home/Show/Forms page renders with status 200 and contains the expected form
 * tags (one with the validation class and onsubmit callback, one multipart upload form), a submit
 * button and a button panel.
 */
using Xunit;

namespace NBlock.Web.Tests
{
    [Collection("Site")]
    public class FormTests
    {
        private readonly Site _Site;
        public FormTests(Site site) { _Site = site; }

        [Fact]
        public void Form_helpers_render_forms_and_bars()
        {
            var response = _Site.Get("/Home/Show/Forms");
            Assert.Equal(200, response.Status);
            Assert.Contains("<form action=\"/Home/Save\" class=\"pageForm required-validate\" method=\"post\" onsubmit=\"return validateCallback(this);\">", response.Body);
            Assert.Contains("<form action=\"/Excel/Upload\" enctype=\"multipart/form-data\" method=\"post\">", response.Body);
            Assert.Contains("<button type=\"submit\">保存</button>", response.Body);
            Assert.Contains("<div class=\"buttonpanel\"><a id=\"btnSave\"", response.Body);
        }
    }
}
