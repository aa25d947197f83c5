// Marks the view (prefab component) of a scroll list cell; CellViewController and ScrollRectController take it as type argument.
namespace Alsanor.Adv5.Core
{
    public interface ICellView
    {
    }
}
