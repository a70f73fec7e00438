/*
 * Tree theme choices; members take default values from zero upward.
 */
namespace NBlock.MVCControl.Tree
{
    public enum TreeTheme
    {
        Arrow,
        Line,
        No_Line
    }
}
