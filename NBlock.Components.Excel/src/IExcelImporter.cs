using System.Web;

namespace NBlock.Components.Excel
{
    public interface IExcelImporter
    {
        /// <summary>
        /// 解析Excel
        /// </summary>
        /// <param name="excelFile"></param>
        /// <param name="excelKey"></param>
        /// <returns></returns>
        ExcelData Import(HttpPostedFileBase excelFile, string excelKey);
        /// <summary>
        /// Throws ExcelException when the key has no metadata.
        /// </summary>
        string GetExcelTemplateUrl(string excelKey);
    }
}
