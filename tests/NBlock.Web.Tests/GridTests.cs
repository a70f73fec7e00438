/*
 * Renders the /Home/Show/Grid page and checks the flexigrid markup and script made by the grid
 * helpers inside the marker tags g1–g4, cut out with InputTests.Part. The checks cover the
 * columns, buttons, summary, quick and advanced search, list and detail variants, and grids fed
 * with local data. Carriage returns are removed first so the expected text can use \n.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace NBlock.Web.Tests
{
    [Collection("Site")]
    public class GridTests
    {
        private readonly Site _Site;
        public GridTests(Site site) { _Site = site; }

        [Fact]
        public void GridFor_renders_flexigrid_markup_and_options_from_the_settings()
        {
            string grid = InputTests.Part(_Site.Get("/Home/Show/Grid").Body, "g1").Replace("\r", "");
            Assert.Contains("<table id=\"people\" class=\"flexigrid\" style=\"display:none;\">", grid);
            Assert.Contains("var grid = $(\"#people\").flexigrid({\nid: 'people',\nurl: '/Home/List',\nusepager: true,\nshowFooter: true,", grid);
            // qtype lists the quick-search fields, and summaryTemplate shows the Salary sum in the
            // footer.
            Assert.Contains("sortname:'Id',\nsortorder:'asc',\nsearchtext:'请输入姓名或者薪水',\nqtype:'Name,Salary',\nsummaryTemplate:'薪水总计:${Salary}&nbsp;&nbsp;&nbsp;&nbsp;',", grid);
            // Each button carries display name, title, class, url and handler; Export has no class
            // or url.
            Assert.Contains("{displayname:'新建',title:'新建',bclass:'Add',url:'/Home/Edit',onpress:AddNewTwo,name:'Add'},\n"
                + "{displayname:'批量删除',title:'批量删除',bclass:'Delete',url:'/Home/DeleteAll',onpress:DeleteBatchRecord,name:'Delete'},\n"
                + "{displayname:'导出',title:'导出',onpress:exportAll,name:'Export'}", grid);
            // Id is the hidden key column, and Salary carries a Sum summary. Gender appears twice:
            // once with the enum suffix so it shows display text, and once hidden with the raw
            // value.
            Assert.Contains("{name:'Id',iskey:true,align:'Center',contentalign:'Center',hide:true,display:'Id'},\n"
                + "{name:'Name',width:100,sortable:true,align:'Center',contentalign:'Center',display:'姓名'},\n"
                + "{name:'Salary',width:100,sortable:true,align:'Center',contentalign:'Center',summary:'Sum',display:'薪水'},\n"
                + "{name:'Gender$NBlock.Web.Tests.Gender',width:60,sortable:true,align:'Center',contentalign:'Center',display:'Gender'},\n"
                + "{name:'Gender',width:60,sortable:true,align:'Center',contentalign:'Center',hide:true,display:'Gender'},", grid);
            Assert.Contains(";cell.html(FormatDate(value,'yyyy-MM-dd'));", grid);
            Assert.Contains("$.tmpl('<input type=\"text\" name=\"Hobbies\" value=\"${Hobbies}\" style=\"text-align:center; width:100px;\" class=\"control\" >',row)", grid);
            Assert.Contains("$.tmpl('<a href=\"Edit?id=${Id}\">编辑</a>',row)", grid);
        }

        [Fact]
        public void Advanced_search_panel_holds_renamed_search_controls()
        {
            string grid = InputTests.Part(_Site.Get("/Home/Show/Grid").Body, "g1").Replace("\r", "");
            // In g1 the advanced search panel comes before the grid table.
            Assert.StartsWith("<div id=\"advQueryPanel\" class=\"advQuery\">", grid);
            Assert.Contains("{ display: '姓名', name: 'Name' },\n{ display: '薪水', name: 'Salary' },\n{ display: 'Gender', name: 'Gender' },\n{ display: 'Birthday', name: 'Birthday' }", grid);
            // Search controls are renamed to [OP]Field. A range pair shares the field name, and
            // its upper bound uses an id ending in End with LessThanOrEqual.
            Assert.Contains("<input class=\"textInput\" id=\"Name\" name=\"[Like]Name\" type=\"text\" value=\"\" />", grid);
            Assert.Contains("<label for=\"SalaryEnd\">薪水小于</label>\n                    <input class=\"textInput textNumber\" id=\"SalaryEnd\" name=\"[LessThanOrEqual]Salary\"", grid);
            Assert.Contains("<select id=\"Gender\" name=\"[Equal]Gender\"><option value=\"\">&lt;请选择&gt;</option>\n<option value=\"Male\">男</option>", grid);
            Assert.Contains("<input class=\"textInput formatdate\" id=\"Birthday\" name=\"[GreaterThanOrEqual]Birthday\"", grid);
            Assert.Contains("<input class=\"textInput formatdate\" id=\"BirthdayEnd\" name=\"[LessThanOrEqual]Birthday\"", grid);
        }

        [Fact]
        public void FormList_and_Detail_render_without_pager_and_checkboxes_and_detail_carries_local_data()
        {
            string body = _Site.Get("/Home/Show/Grid").Body.Replace("\r", "");
            // g2 is a form list: no pager and no checkbox column, with the detail url supplied in
            // the options.
            string list = InputTests.Part(body, "g2");
            Assert.Contains("id: 'detail',\nurl: '/Person/Items',\nheight:", list);
            Assert.Contains("{name:'Name',width:100,align:'Center',contentalign:'Center',display:'姓名'}", list);
            Assert.DoesNotContain("usepager", list);
            Assert.DoesNotContain("showcheckbox", list);

            string detail = InputTests.Part(body, "g3");
            Assert.Contains("autoload: false,", detail);
            // The detail grid does not load from its url at start. Instead, onInit adds embedded
            // data in the same shape the grid data endpoint returns, with Gender shown both as
            // display text and as raw value.
            Assert.Contains("onInit: function () { var data = {\"page\":1,\"total\":2,\"summary\":{},\"rows\":[{\"id\":\"1\",\"cell\":[\"1\",\"Tom1\",\"女\",\"Female\"]},"
                + "{\"id\":\"2\",\"cell\":[\"2\",\"Tom2\",\"女\",\"Female\"]}],\"keys\":[\"Id\",\"Name\",\"Gender$NBlock.Web.Tests.Gender\",\"Gender\"],\"error\":null}; grid.flexAddData(data); },", detail);

            // a grid without an id is set up on the id generated for its own table, and its local
            // data without a key column gives rows without an id
            string local = InputTests.Part(body, "g4");
            // The table id is generated, so it is read from the markup and then looked for in the
            // script.
            string id = Regex.Match(local, "<table id=\"(FlexiGrid_\\w+)\"").Groups[1].Value;
            Assert.Contains("var grid = $(\"#" + id + "\").flexigrid({", local);
            Assert.Contains("var data = {\"page\":1,\"total\":1,\"summary\":{},\"rows\":[{\"id\":\"\",\"cell\":[\"Tom3\"]}]", local);
        }
    }
}
