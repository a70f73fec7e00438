/*
 * Groups the values read from one data row of a repeating block. ToEntity and GetValue look values
 * up by field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NBlock.Components.Excel
{
    /// <summary>
    /// Excel数据单行封装实体
    /// </summary>
    public class ImportRow
    {
        private IList<ImportCellDesc> cells;
        public ImportRow()
        {
            this.cells = new List<ImportCellDesc>();
        }
        /// <summary>
        /// 数据行内Cell列表
        /// </summary>
        public IList<ImportCellDesc> Cells
        {
            get { return this.cells; }
            set { this.cells = value; }
        }
        /// <summary>
        /// 通过Key获取Value
        /// Key必须为Excel中的字段定义
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public string GetValue(string fieldName)
        {
            // Matches the whole FieldName, ignoring case and including any block prefix, so a cell
            // in block "skills" is found as "skills.Skill", not "Skill". It returns null when no
            // cell matches, and the first match wins when names repeat.
            var item = this.Cells.FirstOrDefault(c => c.FieldName.Equals(fieldName, StringComparison.CurrentCultureIgnoreCase));
            return item == null ? null : item.FieldValue;
        }
    }
}
