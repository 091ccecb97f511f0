using System.Text.Json.Serialization;
using Tallabex.Grid.Json;

namespace Tallabex.Grid
{
    /// <summary>
    /// The default JSON mutable grid class.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    [JsonConverter(typeof(HtmlGridJsonConverter))]
    public class JsonGrid<T> : IJsonGrid<T>
    {
        #region Constructors

        /// <summary>
        /// Constructs a mutable grid.
        /// </summary>
        /// <param name="grid">The HTML grid.</param>
        public JsonGrid(IGrid<T> grid)
        {
            // The typed Grid and the untyped IJsonGrid.Grid both read this one property.
            Grid = grid;
            // This default view renders the grid as HTML during serialization. Set PartialViewName
            // to use a different view.
            PartialViewName = "MvcGrid/_Grid";
        }

        #endregion


        #region IJsonGrid Members

        /// <summary>
        /// The underlying HTML grid.
        /// </summary>
        public IGrid<T> Grid { get; set; }


        /// <summary>
        /// The partial view name for rendering grid serialized to HTML.
        /// </summary>
        public string PartialViewName { get; set; }


        /// <summary>
        /// The underlying HTML grid for serialization.
        /// </summary>
        IGrid IJsonGrid.Grid => Grid;

        #endregion
    }
}
