/*
 * Holds one public string constant, used for grid enum column keys.
 */
namespace NBlock.MVCControl {
    public class nbConstant {
        /// <summary>
        /// 网格的枚举列，Key的分隔符
        /// </summary>
        public const string GRID_COLUMN_ENUM_KEY_SEPARATOR = "$";
    }
}
