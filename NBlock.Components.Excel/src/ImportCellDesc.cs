/*
 * Carries one value read from an uploaded sheet, together with its position and the template cell
 * that defined it. NPOIImporter fills it in two ways: for single cells it uses the template's row
 * and column, and for repeat rows it uses the data row's number.
 */
namespace NBlock.Components.Excel
{
    /// <summary>
    /// cell描述信息
    /// </summary>
    public class ImportCellDesc
    {
        /// <summary>
        /// 单元格描述信息
        /// </summary>
        private CellInfo cell;

        /// <summary>
        /// 行号（基于0）
        /// </summary>
        private int rowIndex;

        /// <summary>
        /// 列号
        /// </summary>
        private int colIndex;

        /// <summary>
        /// 字段名（比如:BidNo）
        /// </summary>
        private string fieldName;

        /// <summary>
        /// 字段值
        /// </summary>
        private string fieldValue;

        /// <summary>
        /// Only code in this assembly can set it. It points back to the template cell, so a value's
        /// enum key and header text stay reachable.
        /// </summary>
        public CellInfo Cell
        {
            get { return this.cell; }
            internal set { this.cell = value; }
        }

        /// <summary>
        /// 行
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
        /// 列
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
        /// 字段名
        /// </summary>
        public string FieldName
        {
            get { return this.fieldName; }
            set
            {
                this.fieldName = value;
            }
        }

        /// <summary>
        /// 值
        /// </summary>
        public string FieldValue
        {
            get { return this.fieldValue; }
            set
            {
                this.fieldValue = value;
            }
        }
    }
}
