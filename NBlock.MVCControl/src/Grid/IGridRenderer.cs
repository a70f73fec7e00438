/*
 * Contract that renders one data object of type T to a string.
 */
namespace NBlock.MVCControl.Grid
{
    public interface IGridRenderer<T> where T : class
    {
        string Render(T data);
    }
}
