using System.Collections.Generic;

namespace Tallabex.Grid;

/// <summary>
/// The remote grid seen without its row type.
/// </summary>
public interface IRemoteGrid
{
}

/// <summary>
/// Remote grid exposes only the fetched page of rows plus its pager, not a queryable source.
/// </summary>
public interface IRemoteGrid<T> : IRemoteGrid
{
    string Name { get; }
    RemotePager Pager { get; }
    List<T> Rows { get; }
}
