/*
 * A step that transforms an item query, tagged with a GridProcessorType.
 */
namespace Tallabex.Grid;

public interface IGridProcessor<T>
{
    GridProcessorType ProcessorType { get; set; }

    IQueryable<T> Process(IQueryable<T> items);
}
