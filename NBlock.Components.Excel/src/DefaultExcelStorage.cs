/*
 * Builds metadata without any lookup. The file name is the key plus ".xls" (key "orders" gives
 * "orders.xls"), and Id is a new GUID on every call.
 */
using System;

namespace NBlock.Components.Excel
{
    /// <summary>
    /// 简单实现，文件名与Key一致
    /// </summary>
    public class DefaultExcelStorage : IExcelStorage
    {
        public ExcelMetadata GetMetadataByKey(string key)
        {
            return new ExcelMetadata()
            {
                Id = Guid.NewGuid().ToString(),
                Key = key,
                FileName = key + ".xls"
            };
        }
    }
}
