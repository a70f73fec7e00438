/*
 * Reads an uploaded .xls workbook into ExcelData, using the template workbook registered under the
 * same key as a map. GetTemplate scans the template's first sheet for commented cells, turns each
 * into a CellInfo through ParseComment and GetCellInfo, and sorts them into named blocks, the
 * default block or single cells. Import then reads the uploaded first sheet: first each repeat
 * block row by row from its start row, then each single cell at its template position.
 * GetCellValue turns cells into text, and GetValue applies enum mapping to repeat values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Configuration;
using NBlock.Core;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;

namespace NBlock.Components.Excel
{
    public class NPOIImporter : IExcelImporter
    {
        private readonly IEnumService enumService;
        /// <summary>
        /// GetExcelTemplateUrl uses this storage. GetTemplate's ExcelTemplate resolves its own
        /// IExcelStorage through DependencyResolver instead.
        /// </summary>
        private readonly IExcelStorage storage;
        /// <summary>
        /// App-relative fallbacks. The trailing slash matters because GetExcelTemplateUrl appends
        /// the file name directly.
        /// </summary>
        private readonly string DefaultTemplatePath = "~/Upload/Templates/";
        private readonly string DefaultUploadPath = "~/Upload/";
        public NPOIImporter(IExcelStorage storage, IEnumService enumService)
        {
            this.storage = storage;
            this.enumService = enumService;
        }
        /// <summary>
        /// A missing, empty or whitespace ExcelTemplateUploadPath setting falls back to
        /// DefaultTemplatePath.
        /// </summary>
        private string GetTemplatePath()
        {
            string path = ConfigurationManager.AppSettings["ExcelTemplateUploadPath"];
            if (string.IsNullOrWhiteSpace(path))
            {
                path = DefaultTemplatePath;
            }
            return path;
        }
        private string GetUploadPath()
        {
            string path = ConfigurationManager.AppSettings["ExcelUploadPath"];
            if (string.IsNullOrWhiteSpace(path))
            {
                path = DefaultUploadPath;
            }
            return path;
        }
        /// <summary>
        /// Builds the link by plain concatenation, so a configured folder needs its trailing slash.
        /// With DefaultExcelStorage, no setting and key "orders", the result is
        /// "~/Upload/Templates/orders.xls", still carrying "~" for the caller to resolve.
        /// </summary>
        public string GetExcelTemplateUrl(string excelKey)
        {
            if (string.IsNullOrWhiteSpace(excelKey))
                throw new System.ArgumentNullException("excelKey", "数据导入的注册Key不能为空，请确认是否传入Key!");
            ExcelMetadata excelInfo = storage.GetMetadataByKey(excelKey);
            if (excelInfo != null)
            {
                return this.GetTemplatePath() + excelInfo.FileName;
            }
            // Reached only when the storage returns null for the key.
            throw new ExcelException(string.Format("找不到指定Key（{0}）的注册信息，请到数据导入管理核对是否已经注册！", excelKey));
        }
        /// <summary>
        /// Repeating blocks are read before the single cells. Each block's rows go into the table
        /// named by its DetailName, "default" for the block without a name.
        /// </summary>
        public ExcelData Import(HttpPostedFileBase excelFile, string excelKey)
        {
            // An empty upload is rejected before the template is loaded or the file is parsed.
            if (excelFile == null || excelFile.ContentLength == 0)
                throw new ExcelException("请上传需要导入数据的Excel文件！");
            ExcelData excelData = new ExcelData();
            // The template is read from disk again on every import, and HttpContext.Current is
            // required for MapPath.
            ExcelTemplate excelTemplate = GetTemplate(excelKey);
            // HSSFWorkbook reads the binary .xls format. Only the first sheet is used below,
            // matching the template.
            HSSFWorkbook workbook = new HSSFWorkbook(excelFile.InputStream);
            ISheet sheet = workbook.GetSheetAt(0);
            // Blocks are read independently, each scanning to its end marker or the sheet's last
            // row. Data below a block, such as a totals area, is therefore also read as rows of
            // that block. GetTemplate never sets EndCode, so a null EndCode never matches and
            // reading runs to LastRowNum.
            foreach (var item in excelTemplate.Repeats)
            {
                for (int index = item.StartRowIndex; index <= sheet.LastRowNum; index++)
                {
                    // A missing row gives "", so the Equals call never sees null.
                    string startValue = GetCellValue(sheet.GetRow(index), item.StartColIndex);
                    if (startValue.Equals(item.EndCode, StringComparison.CurrentCultureIgnoreCase))
                    {
                        break;//读取结束
                    }
                    ImportRow row = new ImportRow();
                    foreach (var cellInfo in item.Cells)
                    {
                        // A missing row or an empty cell yields null here, so blank cells are
                        // simply left out of the row.
                        ImportCellDesc cellDesc = GetImportCellDesc(sheet.GetRow(index), cellInfo);
                        if (cellDesc != null)
                        {
                            row.Cells.Add(cellDesc);
                        }
                    }
                    // A row whose mapped cells are all empty is skipped rather than ending the
                    // block. Reading continues below it.
                    if (row.Cells.Count > 0)
                        excelData.AddRow(row, item.DetailName);
                }
            }

            // Single cells are read at the template's own coordinates in the uploaded sheet, and
            // no enum mapping is applied to them.
            foreach (var cellInfo in excelTemplate.Once.Cells)
            {
                // The row overload converts numeric, date and boolean cells to text.
                string value = GetCellValue(sheet.GetRow(cellInfo.RowIndex), cellInfo.ColIndex);
                // Empty cells leave their field out of OnceData rather than storing an empty
                // string.
                if (!string.IsNullOrEmpty(value))
                {
                    // Dictionary.Add throws ArgumentException if two single cells share a
                    // FieldName.
                    excelData.OnceData.Add(cellInfo.FieldName, new ImportCellDesc()
                    {
                        FieldName = cellInfo.FieldName,
                        FieldValue = value,
                        RowIndex = cellInfo.RowIndex,
                        ColIndex = cellInfo.ColIndex,
                        Cell = cellInfo
                    });
                }
            }
            return excelData;
        }

        /// <summary>
        /// Rebuilds the layout from the template file on each call. A header cell with a "block."
        /// field starts or extends that block. An unprefixed commented cell with text joins the
        /// default block. A commented cell with empty text becomes a single value read once.
        /// </summary>
        public ExcelTemplate GetTemplate(string excelKey)
        {
            var template = new ExcelTemplate(excelKey);
            // Both paths are made absolute so the containment check compares resolved paths.
            // Path.Combine returns a rooted FileName unchanged, and GetFullPath collapses "..", so
            // a name like "../x.xls" resolves outside the folder and is rejected.
            string templateFolder = Path.GetFullPath(HttpContext.Current.Server.MapPath(this.GetTemplatePath()));
            string excelFileName = Path.GetFullPath(Path.Combine(templateFolder, template.Metadata.FileName));
            // The trailing separator keeps a sibling folder from passing the prefix test. With
            // folder "C:\t\Templates", the path "C:\t\Templates2\a.xls" would otherwise match.
            string folderPrefix = templateFolder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? templateFolder
                : templateFolder + Path.DirectorySeparatorChar;
            if (!excelFileName.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
                throw new ExcelException(string.Format("模板文件（{0}）不在模板目录中！", template.Metadata.FileName));
            IWorkbook workbook;
            // The file is opened read-only, and the stream is closed once the constructor returns.
            // The sheet is then read from the loaded workbook.
            using (var fs = new FileStream(excelFileName, FileMode.Open, FileAccess.Read))
            {
                workbook = new HSSFWorkbook(fs);
            }
            ISheet sheet = workbook.GetSheetAt(0);
            int rows = sheet.LastRowNum;
            // LastRowNum is zero-based, so <= scans the template's final row too.
            for (int index = 0; index <= rows; index++)
            {
                var row = sheet.GetRow(index);
                // Rows with no cells at all come back null and are skipped.
                if (row == null)
                    continue;
                // LastCellNum is one past the last cell index, and -1 for a row without cells, so
                // < visits every cell and none for an empty row.
                int columns = row.LastCellNum;
                for (int colIndex = 0; colIndex < columns; colIndex++)
                {
                    var cell = row.GetCell(colIndex);
                    // Only cells whose comment parses to at least one entry produce a CellInfo.
                    // Other cells are ignored.
                    var cellInfo = GetCellInfo(cell);
                    if (cellInfo == null)
                        continue;
                    string detailName = GetDetailTableName(cellInfo.FieldName);
                    if (!string.IsNullOrEmpty(detailName))//明细数据
                    {
                        // The first header cell of a block fixes its start. For example, a header
                        // at row 3, column 2 makes data start at row 4 and sets column 2 as the
                        // end-marker column. Later headers of that block only add their cells.
                        var repeatData = template.Repeats.FirstOrDefault(r => r.DetailName == detailName);
                        if (repeatData == null)
                        {
                            repeatData = new RepeatImport()
                            {
                                DetailName = detailName,
                                StartRowIndex = index + 1,
                                StartColIndex = colIndex
                            };
                            if (repeatData.StartRowIndex <= index)
                            {
                                repeatData.StartRowIndex = index + 1;
                            }
                            template.Repeats.Add(repeatData);
                        }
                        repeatData.Cells.Add(cellInfo);
                    }
                    else if (!string.IsNullOrEmpty(cell.StringCellValue))//如果没有下标且存在值，则为默认无标记Cell
                    {
                        var repeatData = template.Repeats.FirstOrDefault();
                        // The first unprefixed header sets the default block's end-marker column
                        // and start row.
                        if (repeatData.Cells.Count == 0)
                        {
                            repeatData.StartColIndex = colIndex;
                            repeatData.StartRowIndex = index + 1;
                        }
                        // A later header on a lower row pushes the start down. With headers at
                        // rows 2 and 4, the start becomes 3 and then 5, so data begins below the
                        // lowest header.
                        if (repeatData.StartRowIndex <= index)
                        {
                            repeatData.StartRowIndex = index + 1;
                        }
                        repeatData.Cells.Add(cellInfo);
                    }
                    else
                    {
                        // An annotated cell with no text marks a value that is read once at this
                        // same position.
                        template.Once.Cells.Add(cellInfo);
                    }
                }
            }
            return template;
        }
        /// <summary>
        /// Returns "" when the sheet, row or cell is missing; otherwise it returns the row
        /// overload's text for the cell.
        /// </summary>
        public string GetCellValue(ISheet sheet, int rowIndex, int colIndex)
        {
            if (sheet != null)
            {
                IRow row = sheet.GetRow(rowIndex);
                if (row != null)
                {
                    ICell cell = row.GetCell(colIndex);
                    if (cell != null)
                    {
                        // Numeric, date, boolean and formula cells are converted to text.
                        return GetCellValue(row, colIndex);
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Converts booleans, numbers and dates to text with the current culture. For example, 12.5
        /// may become "12,5" under some cultures. An error value gives its text, such as "#DIV/0!".
        /// </summary>
        public string GetCellValue(IRow row, int colIndex)
        {
            if (row != null)
            {
                ICell cell = row.GetCell(colIndex);
                if (cell != null)
                {
                    // A formula cell is read by the type of its cached result.
                    switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
                    {
                        case CellType.Boolean://如果是boolean类型
                            return cell.BooleanCellValue.ToString();
                        case CellType.Numeric://数字类型
                            if (DateUtil.IsCellDateFormatted(cell))//日期类型
                            {
                                return cell.DateCellValue.ToString();
                            }
                            return cell.NumericCellValue.ToString();
                        case CellType.Error://错误值，如#DIV/0!
                            return FormulaError.ForInt(cell.ErrorCellValue).String;
                        // String and blank cells reach this branch, and a blank cell gives an
                        // empty string, which callers treat as no value.
                        default:
                            return cell.StringCellValue;
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns null for empty text, which also covers a missing row before row.RowNum is read.
        /// RowIndex records the data row, and the value passes through enum mapping.
        /// </summary>
        public ImportCellDesc GetImportCellDesc(IRow row, CellInfo cellInfo)
        {
            string value = GetCellValue(row, cellInfo.ColIndex);
            if (!string.IsNullOrEmpty(value))
            {
                return new ImportCellDesc() { FieldName = cellInfo.FieldName, FieldValue = GetValue(cellInfo, value), RowIndex = row.RowNum, ColIndex = cellInfo.ColIndex, Cell = cellInfo };
            }
            return null;
        }
        /// <summary>
        /// With an EnumKey, the text is replaced by whatever IEnumService.GetEnumValue returns.
        /// Without one, it is returned unchanged.
        /// </summary>
        private string GetValue(CellInfo cellInfo, string value)
        {
            if (!string.IsNullOrEmpty(cellInfo.EnumKey))
            {
                value = enumService.GetEnumValue(cellInfo.EnumKey, value);
            }
            return value;
        }

        /// <summary>
        /// Takes the position and header text from the template cell itself. Any comment that
        /// parses to entries must include a "字段" entry, or the indexer throws KeyNotFoundException.
        /// </summary>
        public CellInfo GetCellInfo(ICell cell)
        {
            CellInfo cellInfo = null;
            if (cell != null && cell.CellComment != null)
            {
                IDictionary<string, string> comment = ParseComment(cell.CellComment.String.ToString());
                if (comment != null && comment.Count > 0)
                {
                    cellInfo = new CellInfo()
                    {
                        FieldName = comment["字段"],
                        Name = cell.StringCellValue,
                        ColIndex = cell.ColumnIndex,
                        RowIndex = cell.RowIndex
                    };
                    // "枚举" is optional and sets the key used later by GetValue.
                    if (comment.ContainsKey("枚举"))
                    {
                        cellInfo.EnumKey = comment["枚举"];
                    }
                }
            }
            return cellInfo;
        }

        public string GetName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Splits lines on each character of Environment.NewLine, so CRLF text leaves empty pieces
        /// that are dropped. Each line splits on an ASCII or full-width colon and is kept only with
        /// exactly two parts, so "字段：skills.Skill；" gives key "字段" and value "skills.Skill". A
        /// value containing another colon, such as "10:30", drops the line. A repeated key keeps
        /// its last value.
        /// </summary>
        public IDictionary<string, string> ParseComment(string comment)
        {
            Dictionary<string, string> dics = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(comment))
            {
                var items = comment.Split(Environment.NewLine.ToCharArray());
                foreach (var item in items)
                {
                    var infos = item.Split(":：".ToCharArray());
                    if (infos.Length == 2)
                    {
                        var key = infos[0].Trim();
                        var value = infos[1].TrimEnd(";；".ToCharArray()).Trim();
                        if (dics.ContainsKey(key))
                        {
                            dics[key] = value;
                        }
                        else
                        {
                            dics.Add(key, value);
                        }
                    }
                }
            }
            return dics;
        }
        /// <summary>
        /// "skills.Skill" gives "skills". "Skill" and "a.b.c" both give "", so those cells are not
        /// placed in a named block.
        /// </summary>
        public string GetDetailTableName(string fieldName)
        {
            if (!string.IsNullOrEmpty(fieldName))
            {
                var names = fieldName.Split('.');
                if (names.Length == 2)
                {
                    return names[0];
                }
            }
            return string.Empty;
        }
    }
}
