/*
 * Collects the result of one import: values read once from fixed cells, keyed by field name, and
 * rows from repeating blocks, keyed by block name. The constructor registers RepeatData under
 * "default", so rows added with the default key land in RepeatData.
 */
using System.Collections.Generic;

namespace NBlock.Components.Excel
{
    public class ExcelData
    {
        private IDictionary<string, ImportCellDesc> onceData;
        private ImportTable repeatData;
        private IDictionary<string, ImportTable> repeatDatas;
        public ExcelData()
        {
            this.OnceData = new Dictionary<string, ImportCellDesc>();
            this.RepeatDatas = new Dictionary<string, ImportTable>();
            // Assigning RepeatData later does not update the "default" entry in RepeatDatas, which
            // keeps this first table.
            this.RepeatData = new ImportTable();
            this.RepeatDatas.Add(ExcelConstant.DEFAULT_DETAIL_NAME, this.RepeatData);
        }
        public IDictionary<string, ImportCellDesc> OnceData
        {
            get { return this.onceData; }
            set
            {
                this.onceData = value;
            }
        }

        /// <summary>
        /// 默认重复数据
        /// </summary>
        public ImportTable RepeatData
        {
            get { return this.repeatData; }
            set
            {
                this.repeatData = value;
            }
        }

        public IDictionary<string, ImportTable> RepeatDatas
        {
            get { return this.repeatDatas; }
            set
            {
                this.repeatDatas = value;
            }
        }

        /// <summary>
        /// A table is created the first time a key is seen, so each block name gets its own table.
        /// Rows keep the order in which they are added.
        /// </summary>
        public void AddRow(ImportRow row, string repeatKey = ExcelConstant.DEFAULT_DETAIL_NAME) {
            if (!this.RepeatDatas.ContainsKey(repeatKey))
            {
                this.RepeatDatas.Add(repeatKey, new ImportTable());
            }
            var table = this.RepeatDatas[repeatKey];
            table.Rows.Add(row);
        }
    }
}
