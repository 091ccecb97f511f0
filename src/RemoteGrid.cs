/*
 * Holds one page of remote grid data: rows, name and pager.
 */
using System.Collections.Generic;

namespace Tallabex.Grid
{
    public class RemoteGrid<T> : IRemoteGrid<T>
    {
        #region Properties

        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public List<T> Rows { get; set; } = new();

        #endregion

        #region IRemoteGrid Members

        public string Name { get; set; }

        public RemotePager Pager { get; set; }

        #endregion
    }
}
