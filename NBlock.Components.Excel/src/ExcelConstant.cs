namespace NBlock.Components.Excel
{
    public class ExcelConstant
    {
        /// <summary>
        /// Must stay equal to the literal "default" used by ExcelTemplate and ExcelData.
        /// </summary>
        public const string DEFAULT_DETAIL_NAME = "default";
    }
}
