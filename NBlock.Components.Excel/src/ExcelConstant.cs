namespace NBlock.Components.Excel
{
    public class ExcelConstant
    {
        /// <summary>
        /// The block of cells that carry no "detail." prefix, in ExcelTemplate and ExcelData.
        /// </summary>
        public const string DEFAULT_DETAIL_NAME = "default";
    }
}
