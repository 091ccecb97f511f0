/*
 * Stage tag that each IGridProcessor<T> carries in its ProcessorType property.
 */
namespace Tallabex.Grid
{
    public enum GridProcessorType
    {
        Pre,

        Post,

        Materialize
    }
}
