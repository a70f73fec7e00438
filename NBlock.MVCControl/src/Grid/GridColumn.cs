/*
 * Pairs a grid field name with its GridColumnSettings builder, and offers static helpers that read
 * the enum-column naming convention. Under that convention a column name holds a field name and an
 * enum key joined by the separator constant.
 */
namespace NBlock.MVCControl.Grid
{
    public class GridColumn
    {
        string fieldName;
        GridColumnSettings columnSettings;
        public GridColumn(string fieldName)
        {
            ColumnSettings = new GridColumnSettings(fieldName);
            FieldName = fieldName;
        }
        public string FieldName
        {
            get => fieldName;
            private set => fieldName = value;
        }
        public GridColumnSettings ColumnSettings
        { get => columnSettings; private set => columnSettings = value; }
        /// <summary>
        /// The separator must sit after at least one character; a name that starts with it is not
        /// treated as an enum column.
        /// </summary>
        public static bool IsEnumColumn(string columnName)
        {
            return columnName.IndexOf(nbConstant.GRID_COLUMN_ENUM_KEY_SEPARATOR)>0;
        }
        public static string GetEnumColumnField(string columnName)
        {
            if (IsEnumColumn(columnName))
            {
                // Split treats each character of the separator as its own delimiter, and index 0
                // is the text before the first one.
                return columnName.Split(nbConstant.GRID_COLUMN_ENUM_KEY_SEPARATOR.ToCharArray())[0];
            }
            return columnName;
        }
        public static string GetEnumColumnKey(string columnName)
        {
            if (IsEnumColumn(columnName))
            {
                return columnName.Split(nbConstant.GRID_COLUMN_ENUM_KEY_SEPARATOR.ToCharArray())[1];
            }
            // Non-enum names have no key, so an empty string is returned instead of a split part.
            return string.Empty;
        }
    }
}
