/*
 * Drives the shared test site through its Home routes and compares the exact JSON or markup each
 * returns: grid data with paging and summaries, tree and link helper output, ajax message and
 * upload results, the request binders, and the ajax exception filter. Each test sends requests
 * through the Site fixture that xUnit passes in. Several tests cut the page into pieces with
 * InputTests.Part, which returns the text between a pair of marker tags. The class belongs to the
 * "Site" collection, so it does not run in parallel with the other classes in that collection.
 */
using System.Collections.Generic;
using Xunit;

namespace NBlock.Web.Tests
{
    [Collection("Site")]
    public class DataTests
    {
        private readonly Site _Site;
        public DataTests(Site site) { _Site = site; }

        [Fact]
        public void ToGridData_pages_rows_with_enum_text_and_summary()
        {
            // Asks for page 2 with 2 rows per page (rp), with Id as the key column and three
            // columns. The "$NBlock.Web.Tests.Gender" suffix names the enum whose display text
            // replaces the stored Gender value.
            string json = _Site.Get("/Home/People", "page=2&rp=2&colkey=Id&colsinfo=Name,Gender$NBlock.Web.Tests.Gender,Salary").Body;
            // There are 5 records and 2 rows per page, so page 2 holds ids 3 and 4. The Salary
            // summary covers all 5 records, not just the page: 5 × 1200.5 = 6002.5, whereas the
            // two shown rows would give 2401. The keys array repeats the requested columns in the
            // same order.
            Assert.Equal("{\"page\":2,\"total\":5,\"summary\":{\"Salary\":6002.5},\"rows\":[{\"id\":\"3\",\"cell\":[\"Tom3\",\"女\",\"1200.5\"]},"
                + "{\"id\":\"4\",\"cell\":[\"Tom4\",\"女\",\"1200.5\"]}],\"keys\":[\"Name\",\"Gender$NBlock.Web.Tests.Gender\",\"Salary\"],\"error\":null}", json);
        }

        [Fact]
        public void Tree_renders_its_script_and_reloads_the_grid_when_asked()
        {
            // Carriage returns are stripped so that the expected script, written with \n, matches
            // whatever line endings the view emits.
            string body = _Site.Get("/Home/Show/Links").Body.Replace("\r", "");
            // Marker t1 holds a plain tree: a div, then a ready script that sets up the treeview
            // with checkboxes, the Line theme and the node url, and sizes it to the page height
            // minus 111.
            Assert.Equal("<div class=\"treeview\" id=\"org\" sync=\"False\"></div>\n<script type=\"text/javascript\">\n$(document).ready(function () { \n$(\"#org\").treeview({\n"
                + "showcheck: true,\ntheme:'Line',\nurl:'/Home/Nodes'\n}).height(getTotalHeight() - 111);\n});\n</script>", InputTests.Part(body, "t1"));
            // Marker t2 is a tree wired to a grid. Clicking a node reloads the "staff" grid with
            // the node id appended as ParentId, and the first node is clicked once the tree data
            // is loaded.
            string withGrid = InputTests.Part(body, "t2");
            Assert.Contains("onnodeclick: TreeNode_Click,\nurl:'/Dept/Nodes'", withGrid);
            Assert.Contains("var treeData = $(\"#dept\").getTreeData();", withGrid);
            Assert.Contains("$(\"#dept\").clickTreeNode($(\"#dept\").getTreeData()[0].id);", withGrid);
            Assert.Contains("var url = '/Dept/List?all=1' + '&ParentId=' + item.id;\n$('#staff').flexOptions({ url: url }).flexReload();", withGrid);
        }

        [Fact]
        public void Link_helpers_resolve_urls_against_the_current_controller()
        {
            string body = _Site.Get("/Home/Show/Links").Body;
            Assert.Equal("<link href=\"/Content/themes/Blue/main.css\" rel=\"Stylesheet\" type=\"text/css\" /><link href=\"/Content/themes/Blue/grid.css\" rel=\"Stylesheet\" type=\"text/css\" />", InputTests.Part(body, "k1"));
            Assert.Equal("<script src='/Scripts/jquery.js' type='text/javascript'></script>", InputTests.Part(body, "k2"));
            // The edit and delete links keep ${Id} and ${Name} as placeholders for client
            // templating, while the action urls are resolved on the server against the current
            // Home controller.
            Assert.Equal("<a href=\"javascript:OpenFormDialog('/Home/Edit?id=${Id}','编辑信息',{width:500})\" class=\"imgbtn2\"><span class=\"Edit\">编辑</span></a>&nbsp;", InputTests.Part(body, "k3"));
            Assert.Equal("<a href=\"javascript:DeleteRecord('/Home/Delete?id=${Id}','${Name}')\" class=\"imgbtn2\"><span class=\"Delete\">删除</span></a>&nbsp;", InputTests.Part(body, "k4"));
            Assert.Equal("<a href=\"javascript:DeleteClientItem('${Id}','people')\" class=\"imgbtn2\"><span class=\"Delete\">删除</span></a>&nbsp;", InputTests.Part(body, "k5"));
            Assert.Equal("javascript:ajaxTodo('/Home/Approve',{},ajaxCallBack,'确定?')", InputTests.Part(body, "k6"));
            // A url that names another controller keeps that controller; one that names only an
            // action gets the current Home controller.
            Assert.Equal("/Other/Page|/Home/Edit|/Shop/Count", InputTests.Part(body, "k7"));
            Assert.Equal("女|Sports", InputTests.Part(body, "d1"));
        }

        [Fact]
        public void AjaxMessage_and_FileUploadJsonResult_write_their_json()
        {
            // The message result serialises the success flag, the message text and the data value.
            Assert.Equal("{\"IsSuccess\":true,\"Msg\":\"操作成功\",\"Data\":5}", _Site.Get("/Home/Message").Body);
            var upload = _Site.Get("/Home/Upload");
            // The upload result wraps its JSON in a textarea element and is sent with a text/html
            // content type rather than a JSON one.
            Assert.Equal("<textarea>{\"IsSuccess\":false,\"Msg\":\"ok\",\"Data\":null}</textarea>", upload.Body);
            Assert.StartsWith("text/html", upload.Headers["Content-Type"]);
        }

        [Fact]
        public void Binders_read_paging_sorting_summaries_and_search_fields_from_the_request()
        {
            // Page number 3 binds to PageIndex 2, so the posted page is one-based and the index
            // zero-based. In "Name$x" only the part before $ becomes the sort name, and
            // "Salary$Sum,Id$Max" splits into member/method pairs. Search fields are named
            // [OP]Field, with optional {group} and (type) parts in either order. Values are
            // trimmed (" To " becomes "To"), and the empty [Equal]Gender field yields no item.
            Assert.Equal("{\"PageIndex\":2,\"PageSize\":15,\"SortName\":\"Name\",\"SortOrder\":\"desc\",\"Keywords\":\"k\",\"SearchData\":\"s\",\"ColKey\":\"Id\",\"ColsInfo\":[\"A\",\"B\"],"
                + "\"SummaryItems\":[{\"Member\":\"Salary\",\"Method\":\"Sum\"},{\"Member\":\"Id\",\"Method\":\"Max\"}],"
                + "\"Items\":[{\"Field\":\"Name\",\"OP\":\"Like\",\"Value\":\"To\",\"OrGroup\":\"\"},{\"Field\":\"Id\",\"OP\":\"Equal\",\"Value\":\"1\",\"OrGroup\":\"g\"},"
                + "{\"Field\":\"Salary\",\"OP\":\"Equal\",\"Value\":\"5\",\"OrGroup\":\"h\"}]}",
                _Site.Post("/Home/Bind", new Dictionary<string, string> { { "pagepageNum", "3" }, { "numPerPage", "15" }, { "orderField", "Name$x" }, { "orderDirection", "desc" },
                    { "keywords", "k" }, { "searchData", "s" }, { "colkey", "Id" }, { "colsinfo", "A,B" }, { "summary", "Salary$Sum,Id$Max" },
                    { "[Like]Name", " To " }, { "[Equal]{g}(int)Id", "1" }, { "[Equal]Salary(decimal){h}", "5" }, { "[Equal]Gender", "" } }).Body);
            // In the grid-style query, page 2 gives index 1. Each field listed in qtype gets a
            // Like item on the keywords, and all of these items share the QuickQuery or-group.
            Assert.Equal("{\"PageIndex\":1,\"PageSize\":5,\"SortName\":\"Id\",\"SortOrder\":\"asc\",\"Keywords\":\"ab\",\"SearchData\":null,\"ColKey\":null,\"ColsInfo\":[],\"SummaryItems\":[],"
                + "\"Items\":[{\"Field\":\"Name\",\"OP\":\"Like\",\"Value\":\"ab\",\"OrGroup\":\"QuickQuery\"},{\"Field\":\"Hobbies\",\"OP\":\"Like\",\"Value\":\"ab\",\"OrGroup\":\"QuickQuery\"}]}",
                _Site.Get("/Home/Bind", "page=2&rp=5&sortname=Id&sortorder=asc&qtype=Name,Hobbies&keywords=ab").Body);
            // With no parameters the binder falls back to index 0, size 20 and sort Id asc.
            // ColsInfo, SummaryItems and Items come back as empty lists rather than nulls.
            Assert.Equal("{\"PageIndex\":0,\"PageSize\":20,\"SortName\":\"Id\",\"SortOrder\":\"asc\",\"Keywords\":null,\"SearchData\":null,\"ColKey\":null,\"ColsInfo\":[],\"SummaryItems\":[],\"Items\":[]}",
                _Site.Get("/Home/Bind").Body);
        }

        [Fact]
        public void AjaxException_answers_ajax_requests_with_json_and_logs_every_exception()
        {
            // The X-Requested-With header marks the post as ajax, so the filter answers with a
            // failed message whose text is the exception message.
            var ajax = _Site.Post("/Home/Fail", new Dictionary<string, string> { { "message", "坏了" } }, "X-Requested-With=XMLHttpRequest");
            Assert.Equal("{\"IsSuccess\":false,\"Msg\":\"坏了\",\"Data\":null}", ajax.Body);
            // Without that header the same failure comes back as status 500.
            Assert.Equal(500, _Site.Get("/Home/Fail", "message=plain").Status);
            // The trace page shows that both exceptions were logged, including the one answered as
            // ajax.
            string log = _Site.Get("/Home/Trace").Body;
            Assert.Contains("System.InvalidOperationException: 坏了", log);
            Assert.Contains("System.InvalidOperationException: plain", log);
        }
    }
}
