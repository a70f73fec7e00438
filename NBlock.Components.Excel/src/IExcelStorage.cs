/*
 * Looks up template metadata by key for templates and for importers.
 */
namespace NBlock.Components.Excel
{
    public interface IExcelStorage
    {
        ExcelMetadata GetMetadataByKey(string key);
    }
}
