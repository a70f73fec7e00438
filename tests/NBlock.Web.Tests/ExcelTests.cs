/*
 * Builds Excel workbooks with NPOI to drive the Excel endpoints. WriteTemplate saves a template
 * whose cell comments declare the field names, Upload builds matching data in memory, and the
 * tests post that data to /Excel/Import and inspect the JSON. Template() writes Order.xls into the
 * site folder's Templates directory and returns the import url, so it runs before each import.
 * Other tests cover a missing upload, a key outside the template folder, template urls and search
 * translation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace NBlock.Web.Tests
{
    [Collection("Site")]
    public class ExcelTests
    {
        private readonly Site _Site;
        public ExcelTests(Site site) { _Site = site; }

        /// <summary>
        /// Returns the cell at the given row and column, creating the row and the cell when they
        /// are absent, because NPOI returns null for cells that were never created.
        /// </summary>
        static ICell Cell(ISheet sheet, int row, int col)
        {
            var r = sheet.GetRow(row) ?? sheet.CreateRow(row);
            return r.GetCell(col) ?? r.CreateCell(col);
        }

        /// <summary>A template: two single cells, a default block and the "items" block, fields in comments.</summary>
        static void WriteTemplate(string path)
        {
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet("模板");
            var drawing = sheet.CreateDrawingPatriarch();
            // Each field sets a label in its cell and attaches a comment anchored there. The
            // comment names the field, and a second line can name the enum for the value.
            Action<int, int, string, string> field = (row, col, label, comment) =>
            {
                var cell = Cell(sheet, row, col);
                cell.SetCellValue(label);
                var note = drawing.CreateCellComment(new HSSFClientAnchor(0, 0, 0, 0, col, row, col + 2, row + 3));
                note.String = new HSSFRichTextString(comment);
                cell.CellComment = note;
            };
            // Row 0, columns 1 and 2, are single fields. Row 2 heads the default block in columns
            // 0–3 and the "items" block, whose fields are prefixed items., in columns 5–7. Column
            // 4 is left empty between the two blocks.
            field(0, 1, "", "字段：Title");
            field(0, 2, "", "字段：Price");
            field(2, 0, "名称", "字段：Name");
            field(2, 1, "数量", "字段：Qty");
            field(2, 2, "日期", "字段：Day");
            field(2, 3, "性别", "字段：Gender\n枚举：NBlock.Web.Tests.Gender");
            field(2, 5, "编号", "字段：items.Code");
            field(2, 6, "单价", "字段：items.Price");
            field(2, 7, "备注", "字段：items.Note");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
                book.Write(file);
        }

        static byte[] Upload()
        {
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet("数据");
            // Excel stores dates as numbers, so this date style is what marks those cells as
            // dates.
            var date = book.CreateCellStyle();
            date.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd");
            Cell(sheet, 0, 1).SetCellValue("订单一");
            Cell(sheet, 0, 2).SetCellValue(12.5);
            // The data rows go under the header, in rows 3–5. The third row fills only the items
            // columns, so the default block has two rows while items has three.
            object[][] rows =
            {
                new object[] { "苹果", 3, new DateTime(2024, 1, 2), "女", null, 101, 2.5 },
                new object[] { "梨", 4, new DateTime(2024, 2, 3), "男", null, 102, 3 },
                new object[] { null, null, null, null, null, 103, 4 }
            };
            for (int i = 0; i < rows.Length; i++)
                for (int col = 0; col < rows[i].Length; col++)
                {
                    object value = rows[i][col];
                    if (value is string) Cell(sheet, 3 + i, col).SetCellValue((string)value);
                    else if (value is DateTime) { Cell(sheet, 3 + i, col).SetCellValue((DateTime)value); Cell(sheet, 3 + i, col).CellStyle = date; }
                    else if (value != null) Cell(sheet, 3 + i, col).SetCellValue(Convert.ToDouble(value));
                }
            // a numeric formula and an error value in the "items" block
            Cell(sheet, 5, 6).SetCellFormula("2*2");
            // Evaluating caches the formula result, 4, in the third items Price cell, so the
            // importer reads a value rather than the formula text.
            HSSFFormulaEvaluator.EvaluateAllFormulaCells(book);
            // Puts an error value into the first row's items.Note, which is expected to import as
            // #DIV/0!.
            Cell(sheet, 3, 7).SetCellErrorValue(FormulaError.DIV0.Code);
            var stream = new MemoryStream();
            book.Write(stream);
            return stream.ToArray();
        }

        private string Template()
        {
            WriteTemplate(Path.Combine(_Site.Folder, "Templates", "Order.xls"));
            return "/Excel/Import?key=Order";
        }

        [Fact]
        public void Import_fills_single_cells_the_default_table_and_named_tables()
        {
            string json = _Site.PostFile(Template(), "file", "order.xls", Upload()).Body;
            Assert.Contains("\"Once\":[\"Title=订单一\",\"Price=12.5\"]", json);
            Assert.Contains("\"Genders\":[\"Female\",\"Male\"]", json);
            // Only the first items row has a Note cell, so the other two rows list only Code and
            // Price.
            Assert.Contains("\"items\":[\"items.Code=101;items.Price=2.5;items.Note=#DIV/0!\",\"items.Code=102;items.Price=3\",\"items.Code=103;items.Price=4\"]", json);
            Assert.Contains("\"default\":[\"Name=苹果;Qty=3;", json);
            // Exactly two Gender= entries appear, so the third row, empty in the default columns,
            // adds no default row.
            Assert.Equal(2, json.Split(new[] { "Gender=" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void ToEntity_converts_rows_into_typed_properties()
        {
            string json = _Site.PostFile(Template(), "file", "order.xls", Upload()).Body;
            // Price is null in Default because the default block has no Price column; the single
            // Price cell does not fill the rows.
            Assert.Contains("\"Default\":[{\"Name\":\"苹果\",\"Qty\":3,\"Day\":\"2024-01-02\",\"Price\":null},{\"Name\":\"梨\",\"Qty\":4,\"Day\":\"2024-02-03\",\"Price\":null}]", json);
            Assert.Contains("\"Items\":[{\"Code\":101,\"Price\":2.5},{\"Code\":102,\"Price\":3},{\"Code\":103,\"Price\":4}]", json);
        }

        [Fact]
        public void Import_refuses_a_missing_upload_and_a_template_outside_the_template_folder()
        {
            // A GET carries no file, so the importer refuses it with its missing-upload message.
            Assert.Equal("ExcelException: 请上传需要导入数据的Excel文件！", _Site.Get(Template()).Body);
            // A key containing ../ points outside the template folder and is refused before the
            // upload is read.
            Assert.Equal("ExcelException: 模板文件（../Secret.xls）不在模板目录中！", _Site.PostFile("/Excel/Import?key=../Secret", "file", "order.xls", Upload()).Body);
        }

        [Fact]
        public void TemplateUrl_uses_the_configured_or_the_default_folder_and_needs_a_key()
        {
            Assert.Equal("~/Templates/Order.xls", _Site.Get("/Excel/TemplateUrl", "key=Order").Body);
            Assert.Equal("~/Upload/Templates/Order.xls", _Site.Get("/ExcelDefault/TemplateUrl", "key=Order").Body);
            // An empty key raises ArgumentNullException with the parameter name excelKey.
            Assert.Equal("ArgumentNullException: excelKey", _Site.Get("/Excel/TemplateUrl", "key=").Body);
        }

        [Fact]
        public void Translator_filters_a_list_and_an_EF_query_by_the_posted_conditions()
        {
            // Conditions without a group must all hold: a name containing T and a salary of 200 or
            // more leave only the second person, since the first earns 100 and the third's name
            // has no T.
            Assert.Equal("Tina", _Site.Post("/Excel/Search", new Dictionary<string, string> { { "[Like]Name", "T" }, { "[GreaterThanOrEqual]Salary", "200" } }).Body);
            // Conditions sharing group g are or-ed: female (the second person) or born on or
            // before 1991-01-01 (the first). The empty Salary value adds no condition.
            Assert.Equal("Tom,Tina", _Site.Post("/Excel/Search", new Dictionary<string, string> { { "[Equal]{g}Gender", "Female" }, { "[LessThanOrEqual]{g}Birthday", "1991-01-01" }, { "[Equal]Salary", "" } }).Body);
            Assert.Equal("apple", _Site.Post("/Excel/Search?ef=true", new Dictionary<string, string> { { "[Like]Name", "apple" }, { "[LessThanOrEqual]Price", "10" } }).Body);
            // The misspelled field Nme makes the translator throw an ORMException, whose message
            // lists the requested fields.
            Assert.Equal("ORMException: 请检查查询字段是否正确！查询字段有：Nme，Salary", _Site.Post("/Excel/Search", new Dictionary<string, string> { { "[Like]Nme", "x" }, { "[Equal]Salary", "1" } }).Body);
        }
    }
}
