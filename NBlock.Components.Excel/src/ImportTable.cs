/*
 * Holds the rows of one repeating block in the order they were read. ExcelData keeps one table per
 * block name.
 */
using System.Collections.Generic;

namespace NBlock.Components.Excel
{
    public class ImportTable
    {
        private IList<ImportRow> rows;

        public ImportTable()
        {
            this.rows = new List<ImportRow>();
        }
        public IList<ImportRow> Rows
        {
            get { return this.rows; }
            set
            {
                this.rows = value;
            }
        }
    }
}
