namespace Tallabex.Grid
{
    /// <summary>
    /// Kolommen van de tabel
    /// </summary>
    public class GridColumnConfig
    {
        /// <summary>
        /// ID van de kolom
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Is deze kolom Zichtbaar
        /// </summary>
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Is deze kolom persisistent verbrogen
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public GridColumnConfig()
        {
            // Empty rather than null, so Name can be read without a null check.
            Name = "";
        }
    }

    /// <summary>
    /// Configuratie van de tabel
    /// </summary>
    public class GridConfig
    {
        /// <summary>
        /// Naam van de tabel
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Kolommen van de tabel
        /// </summary>
        public GridColumnConfig[] Columns { get; set; }

        public GridConfig()
        {
            Name = "";
            // Empty rather than null: a new config serializes and iterates as having zero columns.
            Columns = [];
        }
    }
}
