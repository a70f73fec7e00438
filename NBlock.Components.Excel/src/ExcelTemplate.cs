/*
 * Holds the layout parsed from a template: storage metadata, cells read once, and repeating
 * blocks. The constructor gets metadata through the MVC DependencyResolver, so an IExcelStorage
 * must be registered there. It also seeds Repeats with the unnamed "default" block, which
 * NPOIImporter.GetTemplate fills with unprefixed cells and then extends with named blocks.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace NBlock.Components.Excel
{
    public class ExcelTemplate
    {
        private ExcelMetadata metadata;
        private OnceImport once;
        private IList<RepeatImport> repeats;

        public ExcelTemplate(string excelKey)
        {
            this.Metadata = DependencyResolver.Current.GetService<IExcelStorage>().GetMetadataByKey(excelKey);
            this.Once = new OnceImport();
            this.Repeats = new List<RepeatImport>();
            // GetTemplate takes the first entry as the default block, so this entry has to stay
            // first.
            this.Repeats.Add(new RepeatImport() { DetailName = ExcelConstant.DEFAULT_DETAIL_NAME });
        }
        public ExcelMetadata Metadata
        {
            get { return metadata; }
            set { this.metadata = value; }
        }

        public OnceImport Once
        {
            get { return this.once; }
            set
            {
                this.once = value;
            }
        }
        /// <summary>
        /// 数据体模板，动态添加数据行，常用来表示明细数据
        /// </summary>
        public IList<RepeatImport> Repeats
        {
            get { return this.repeats; }
            set
            {
                this.repeats = value;
            }
        }
    }
}
