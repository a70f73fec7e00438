/*
 * Describes where a template is stored. Key identifies it, FileName is appended to the template
 * folder to open or link the file, and Id is whatever the storage assigns.
 */
namespace NBlock.Components.Excel
{
    /// <summary>
    /// 模板文件存储信息
    /// </summary>
    public class ExcelMetadata
    {
        private string id;
        private string key;
        private string fileName;
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        public string Key
        {
            get { return this.key; }
            set { this.key = value; }
        }
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }
    }

}
