/*
 * Carries paging input and output for repository queries. The caller sets the page size, the
 * current page and whether to count. The query fills RecordCount when counting is requested.
 */
using System;

namespace Enterprise.Framework.DomainModel
{
    [Serializable]
    public class PagerCondition
    {
        /// <summary>
        /// Defaults are 10 rows per page, the first page, and a RecordCount of -1 until a count is
        /// taken.
        /// </summary>
        public PagerCondition()
        {
            this.RecordCount = -1;
            this.PageSize = 10;
            this.CurrentPage = 1;
        }
        public virtual int RecordCount { get; set; }
        public virtual int PageCount
        {
            get
            {
                if (this.PageSize > 0)
                    return ((RecordCount - 1) / this.PageSize) + 1;
                // A page size of zero or less counts as a single page.
                return 1;
            }
        }
        public virtual int PageSize { get; set; }
        public virtual int CurrentPage { get; set; }
        public bool IsGetRecordCount { get; set; }

        public override string ToString()
        {
            string innerText = "<PagerCondition "
                               + "PageSize=\"{0}\" "
                               + "CurrentPage=\"{1}\" "
                               + "IsGetRecordCount=\"{2}\" "
                               + "RecordCount=\"{3}\" "
                               + "PageCount=\"{4}\" />";
            innerText = string.Format(innerText,
                PageSize,
                CurrentPage,
                IsGetRecordCount,
                RecordCount,
                PageCount);
            return innerText;
        }
    }
}
