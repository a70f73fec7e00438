/*
 * Holds what the template scan learns about one annotated template cell: its position, the field
 * name from its comment, its visible text and an optional enum key. NPOIImporter builds it in
 * GetCellInfo, and Import later reads each CellInfo to decide where to look in the uploaded sheet
 * and how to convert the value.
 */
namespace NBlock.Components.Excel
{
    /// <summary>
    /// 单元格信息
    /// </summary>
    public class CellInfo
    {
        /// <summary>
        /// 起始行号
        /// 系统解析注释的时候锁赋值，无需关心
        /// </summary>
        private int rowIndex;

        /// <summary>
        /// 起始列号
        /// 系统解析注释的时候锁赋值，无需关心
        /// </summary>
        private int colIndex;

        /// <summary>
        /// 字段定义
        /// </summary>
        private string fieldName;

        /// <summary>
        /// 单元格文本
        /// </summary>
        private string name;

        /// <summary>
        /// 枚举Key
        /// </summary>
        private string enumKey;

        /// <summary>
        /// Zero-based template row. For a single cell, Import reads the uploaded sheet at this same
        /// row and column.
        /// </summary>
        public int RowIndex
        {
            get { return this.rowIndex; }
            set
            {
                this.rowIndex = value;
            }
        }

        /// <summary>
        /// Zero-based template column. For a repeat cell, every data row is read at this column.
        /// </summary>
        public int ColIndex
        {
            get { return this.colIndex; }
            set
            {
                this.colIndex = value;
            }
        }

        /// <summary>
        /// Either "name" or "block.name". Exactly one dot puts the cell in the repeating block
        /// named before the dot.
        /// </summary>
        public string FieldName
        {
            get { return this.fieldName; }
            set
            {
                this.fieldName = value;
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// When non-empty, repeat values are passed through IEnumService.GetEnumValue with this
        /// key.
        /// </summary>
        public string EnumKey
        {
            get { return this.enumKey; }
            set
            {
                this.enumKey = value;
            }
        }
    }
}
