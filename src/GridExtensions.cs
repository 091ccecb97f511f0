/*
 * Registers one shared grid filter set with dependency injection, after letting the caller adjust
 * it.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Tallabex.Grid;

public static class GridExtensions
{
    public static IServiceCollection AddGrid(this IServiceCollection services, Action<GridFilters> configure = null)
    {
        var filters = new GridFilters();
        if (configure is not null)
        {
            configure(filters);
        }
        // The single configured instance is registered as IGridFilters, so every resolve returns
        // that same object.
        return services.AddSingleton<IGridFilters>(filters);
    }

}
