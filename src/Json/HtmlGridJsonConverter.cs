/*
 * Converts grids to and from a JSON shape using System.Text.Json. Write accepts any IJsonGrid and
 * emits the grid's scalar settings, then each row as an object keyed by column name, then the
 * header and footer total rows, the column definitions, the pager and the grid's sort. Read walks
 * the same shape token by token and builds a grid whose rows are case-insensitive string-keyed
 * dictionaries. ReadGrid dispatches each property and hands arrays and nested objects to ReadRows,
 * ReadColumns, ReadPager and their helpers, each of which expects the reader on the opening token
 * and leaves it on the matching closing token. Property names are matched case-insensitively on
 * read and passed through GetPropertyKey on write, so camelCase output reads back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Primitives;
using Tallabex.Models;

namespace Tallabex.Grid.Json
{
    /// <summary>
    /// Whatever concrete grid type is requested, Read builds the same dictionary-backed JsonGrid,
    /// so typed row models are not restored.
    /// </summary>
    public class HtmlGridJsonConverter : JsonConverter<IJsonGrid?>
    {
        /// <summary>
        /// Any type that implements IJsonGrid is accepted, so one converter instance serves every
        /// grid implementation.
        /// </summary>
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(IJsonGrid).IsAssignableFrom(typeToConvert);
        }

        /// <summary>
        /// Entry point for deserialization. The reader arrives on the grid's first token, and
        /// ReadGrid leaves it on the grid's EndObject, the position a System.Text.Json converter
        /// must finish on.
        /// </summary>
        public override IJsonGrid? Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // Any failure while reading is written to the console and thrown on to the caller, so
            // malformed input never passes as an empty grid.
            try
            {
                return ReadGrid(ref reader, options);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Grid:Read: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds a grid from one JSON object, and ReadRow also calls it for nested row grids. Each
        /// pass reads a property name and advances once onto its value. A scalar is read in place;
        /// any other value goes to a helper that consumes all of it. That pairing keeps the loop
        /// aligned on the next property name.
        /// </summary>
        private IJsonGrid? ReadGrid(ref Utf8JsonReader reader, JsonSerializerOptions options)
        {
            // A grid must be a JSON object, so an array or scalar at this position is rejected.
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");
            }

            // Rows go into this list, which is the list handed to the Grid constructor. ReadRows
            // appends to it after the grid exists, which is why the list is passed down
            // separately.
            var source = new List<Dictionary<string, object?>>();
            var grid = new JsonGrid<Dictionary<string, object?>>(new Grid<Dictionary<string, object?>>(source));

            // The method returns as soon as the object closes. The return after the loop is
            // reached only if the reader runs out of tokens first.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return grid;
                }

                string propertyName = GetPropertyName(ref reader);

                // Get the value of the property.
                reader.Read();
                // Names are lowercased before matching, so "RowKey", "rowKey" and "rowkey" all set
                // the same setting, including the camelCase keys that Write produces.
                switch (propertyName.ToLowerInvariant())
                {
                    case "id":
                        // GetString returns null for a JSON null and throws for a number or other
                        // non-string token. The same holds for every GetString case below.
                        grid.Grid.Id = reader.GetString();
                        break;
                    case "name":
                        grid.Grid.Name = reader.GetString();
                        break;
                    case "rowkey":
                        grid.Grid.RowKey = reader.GetString();
                        break;
                    case "emptytext":
                        grid.Grid.EmptyText = reader.GetString();
                        break;
                    case "filtermode":
                        // A null filter mode is read as Excel.
                        grid.Grid.FilterMode = reader.TokenType == JsonTokenType.Null ? GridFilterMode.Excel : (GridFilterMode)reader.GetInt32();
                        break;
                    case "url":
                        grid.Grid.Url = reader.GetString();
                        break;
                    case "query":
                        // A JSON null gives an empty query dictionary. Otherwise each value
                        // becomes a single StringValues through ToString, so {"page": 2} gives
                        // "page" → "2", and keys match regardless of case. If ReadAsDictionary
                        // yields null, Query is set to null.
                        grid.Grid.Query =
                            reader.TokenType != JsonTokenType.Null
                                ? DictionaryStringObjectJsonConverter.ReadAsDictionary(ref reader, null, options)?
                                    .ToDictionary(d => d.Key, d => new StringValues(d.Value?.ToString()), StringComparer.OrdinalIgnoreCase)
                                : new Dictionary<string, StringValues>();
                        break;
                    case "columns":
                        // ReadColumns and ReadRows consume the entire array and leave the reader
                        // on its EndArray, so the next Read lands on the following property.
                        ReadColumns(ref reader, grid, options);
                        break;
                    case "rows":
                        ReadRows(ref reader, grid, source, options);
                        break;
                    case "mode":
                        // A null mode becomes Automatic.
                        grid.Grid.Mode = reader.TokenType == JsonTokenType.Null ? GridProcessingMode.Automatic : (GridProcessingMode)reader.GetInt32();
                        break;
                    case "footerpartialviewname":
                        grid.Grid.FooterPartialViewName = reader.GetString();
                        break;
                    case "headerpartialviewname":
                        grid.Grid.HeaderPartialViewName = reader.GetString();
                        break;
                    case "attributes":
                        // Only an object value is merged. Its entries overwrite existing
                        // attributes with the same key, and a null or non-object value leaves the
                        // attributes as they were.
                        if (DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is Dictionary<string, object?> attributes)
                        {
                            foreach (KeyValuePair<string, object?> item in attributes)
                            {
                                grid.Grid.Attributes[item.Key] = item.Value;
                            }
                        }
                        break;
                    case "pager":
                        // A null pager keeps whatever pager the grid already has.
                        if (reader.TokenType == JsonTokenType.Null)
                        {
                            break;
                        }
                        // The pager is created only when missing, so a second "pager" property
                        // updates the same instance instead of replacing it.
                        grid.Grid.Pager ??= new GridPager<Dictionary<string, object?>>(grid.Grid);
                        ReadPager(ref reader, grid.Grid.Pager, options);
                        break;
                    case "HeaderColumns": // Ignore this!
                        break;
                    case "FooterColumns": // Ignore this!
                        break;
                    default:
                        SkipMissing(ref reader);
                        break;
                }
            }
            return grid;
        }

        /// <summary>
        /// Discards the value of an unrecognised property. A scalar needs nothing, because the
        /// caller has already read onto the value token and its next Read moves past it. An array
        /// or object is skipped to its closing token, so the caller's loop resumes on the next
        /// property name.
        /// </summary>
        private void SkipMissing(ref Utf8JsonReader reader)
        {

            if (reader.TokenType == JsonTokenType.StartArray)
            {
                reader.Skip();
            }

            // After Skip the reader sits on EndArray, so this second check cannot also fire for
            // the same value.
            if (reader.TokenType == JsonTokenType.StartObject)
            {
                reader.Skip();
            }
        }

        /// <summary>
        /// Fills an existing pager from a JSON object using the same one-Read-per-value pattern as
        /// ReadGrid. Properties absent from the JSON keep the pager's current values.
        /// </summary>
        private void ReadPager(ref Utf8JsonReader reader, IGridPager<Dictionary<string, object?>> builder, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only object is supported");
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }

                string propertyName = GetPropertyName(ref reader);

                // Get the value of the property.
                reader.Read();
                switch (propertyName.ToLowerInvariant())
                {
                    case "rowsperpage":
                        // Pager numbers must be JSON integers, and GetInt32 throws on null. That
                        // throw reaches the caller through Read.
                        builder.RowsPerPage = reader.GetInt32();
                        break;
                    case "totalrows":
                        builder.TotalRows = reader.GetInt32();
                        break;
                    case "cssclasses":
                        builder.CssClasses = reader.GetString();
                        break;
                    case "currentpage":
                        builder.CurrentPage = reader.GetInt32();
                        break;
                    case "pagestodisplay":
                        builder.PagesToDisplay = reader.GetInt32();
                        break;
                    case "showpagesizes":
                        // GetBoolean accepts only the true or false tokens.
                        builder.ShowPageSizes = reader.GetBoolean();
                        break;
                    case "pagesizes":
                        // Page sizes arrive as a JSON object whose keys are the sizes, so {"10":
                        // "10", "25": "25 rows"} gives 10 → "10" and 25 → "25 rows". Each key goes
                        // through Convert.ToInt32, so a key that is not an integer string throws.
                        var sizes = DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) as Dictionary<string, object?>;
                        builder.PageSizes = sizes!.ToDictionary(
                            d => Convert.ToInt32(d.Key),
                            d => d.Value.ToString()!
                          );
                        break;
                    default:
                        SkipMissing(ref reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the rows array into source and numbers the rows from 0 in array order. ReadRow
        /// uses that index to attach nested grids to the right row.
        /// </summary>
        private void ReadRows(
            ref Utf8JsonReader reader,
            IJsonGrid<Dictionary<string, object?>> grid,
            List<Dictionary<string, object?>> source,
            JsonSerializerOptions options
            )
        {
            if (reader.TokenType != JsonTokenType.StartArray)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only array is supported");
            }

            int i = 0;
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndArray)
                {
                    break;
                }
                // The reader is on the row's StartObject here, and ReadRow returns with it on that
                // row's EndObject.
                source.Add(ReadRow(ref reader, grid, i, options));
                i++;
            }
        }

        /// <summary>
        /// Reads one row object into a dictionary and returns it when the object closes. Every
        /// property becomes a cell except "grids", whose items are read as full grids.
        /// </summary>
        public Dictionary<string, object?> ReadRow(
            ref Utf8JsonReader reader,
            IJsonGrid<Dictionary<string, object?>> html,
            int rowIndex,
            JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");
            }

            // Keys ignore case, so a column named "Price" finds the cell written as "price" under
            // a camelCase policy.
            Dictionary<string, object?> row = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return row;
                }

                // Get the key.
                string propertyName = GetPropertyName(ref reader);

                // Get the value.
                reader.Read();
                // "grids" is expected to hold an array. The first inner Read moves from StartArray
                // onto the first grid's StartObject. After each ReadGrid returns on that grid's
                // EndObject, the next Read lands on the next grid or on EndArray.
                if (propertyName.ToLowerInvariant() == "grids")
                {
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonTokenType.EndArray) // We ran out of grids...
                        {
                            break;
                        }
                        var subGrid = ReadGrid(ref reader, options);
                        // The registered callback returns the nested grid only when the index
                        // passed in equals this row's index. For example, with rowIndex 2 it
                        // answers for row 2 and returns null for every other row. It captures
                        // subGrid and rowIndex, not the reader.
                        html.UsingRowGrid<Dictionary<string, object?>>((h, i) => rowIndex == i ? subGrid : null);
                    }
                }
                else
                {
                    // Every other property is kept as a cell under its JSON name, as a plain .NET
                    // value that HandleValue writes back.
                    row[propertyName] = DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options);
                }
            }
            return row;
        }

        /// <summary>
        /// Adds one column per object in the array, in array order.
        /// </summary>
        private void ReadColumns(ref Utf8JsonReader reader, IJsonGrid<Dictionary<string, object?>> grid, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartArray)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only array is supported");
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndArray)
                {
                    break;
                }
                ReadColumn(ref reader, grid.Grid.Columns, options);
            }
        }

        /// <summary>
        /// The column is added before any property is read, so even an empty object {} yields a
        /// column. Each property then configures it through the column's fluent methods.
        /// </summary>
        public void ReadColumn(
            ref Utf8JsonReader reader,
            IGridColumnsOf<Dictionary<string, object?>> columns,
            JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");
            }

            var column = columns.Add();

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return;
                }

                string propertyName = GetPropertyName(ref reader);

                // Get the value of the property.
                reader.Read();
                switch (propertyName.ToLowerInvariant())
                {
                    case "name":
                        // IsEncoded is read inside the render callback, when a cell is rendered,
                        // so the result does not depend on whether "isEncoded" comes before or
                        // after "name" in the JSON.
                        var name = reader.GetString()!;
                        // The column renders the row cell that has the same key as its name.
                        // Because rows ignore case, the lookup ignores case too. An encoded cell
                        // was written encoded, so it is decoded here and ValueFor encodes it once.
                        column
                            .RenderedAs(c => column.IsEncoded && c[name] is string text ? WebUtility.HtmlDecode(text) : c[name])
                            .Named(name);
                        break;
                    case "title":
                        var title = reader.GetString()!;
                        column.Titled(title);
                        break;
                    case "format":
                        var format = reader.GetString();
                        column.Formatted(format);
                        break;
                    case "isencoded":
                        var isEncoded = reader.GetBoolean();
                        column.Encoded(isEncoded);
                        break;
                    case "ishidden":
                        // Only true hides the column; false leaves its current visibility
                        // unchanged.
                        if (reader.GetBoolean())
                            column.Hidden();
                        break;
                    case "sort":
                        ReadSort(ref reader, column);
                        break;
                    case "filter":
                        // ReadSort and ReadFilter each consume the whole nested object and leave
                        // the reader on its EndObject.
                        ReadFilter(ref reader, column, options);
                        break;
                    case "footer":
                        // The footer value is read once and captured, so every call of the footer
                        // callback returns that same value. A JSON null leaves the column's footer
                        // as it was.
                        var footer = DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options);
                        if (footer != null)
                        {
                            column.UsingFooter(_ => footer);
                        }
                        break;
                    case "header":
                        // As with the footer, a null header leaves the column's header unchanged.
                        var header = DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options);
                        if (header != null)
                        {
                            column.UsingHeader(_ => header);
                        }
                        break;
                    case "attributes":
                        if (DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is Dictionary<string, object?> attributes)
                        {
                            foreach (KeyValuePair<string, object?> item in attributes)
                            {
                                column.Attributes[item.Key] = item.Value;
                            }
                        }
                        break;
                    case "info":
                        // Both "attributes" and "info" objects are merged into column.Attributes,
                        // and a later key overwrites an earlier one of the same name. Write emits
                        // AsAttributes() under "Attributes" and column.Attributes under "Info".
                        if (DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is Dictionary<string, object?> info)
                        {
                            foreach (KeyValuePair<string, object?> item in info)
                            {
                                column.Attributes[item.Key] = item.Value;
                            }
                        }
                        break;
                    case "cssclasses":
                        // CSS classes are appended to those already on the column rather than
                        // replacing them.
                        var cssClasses = reader.GetString();
                        if (cssClasses != null)
                        {
                            column.AppendCss(cssClasses);
                        }
                        break;
                    case "htmlstyles":
                        var htmlStyles = reader.GetString();
                        if (htmlStyles != null)
                        {
                            // Each style string is added as one entry.
                            column.HtmlStyles.Add(htmlStyles);
                        }
                        break;
                    default:
                        SkipMissing(ref reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a column's sort settings. isEnabled may be null to clear it, while firstOrder must
        /// be a JSON integer and is cast to GridSortOrder.
        /// </summary>
        public void ReadSort(ref Utf8JsonReader reader, IGridColumn column)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return;
                }

                string propertyName = GetPropertyName(ref reader);

                reader.Read();
                switch (propertyName.ToLowerInvariant())
                {
                    case "isenabled":
                        column.Sort.IsEnabled = reader.TokenType != JsonTokenType.Null ? reader.GetBoolean() : null;
                        break;
                    case "firstorder":
                        column.Sort.FirstOrder = (GridSortOrder)reader.GetInt32();
                        break;
                    default:
                        SkipMissing(ref reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads a column's filter settings. The nullable flag and enums accept JSON null and store
        /// null. First and second are rebuilt from a fresh StringFilter each time they appear,
        /// which replaces any earlier condition, while a null value keeps the existing one.
        /// </summary>
        public void ReadFilter(ref Utf8JsonReader reader, IGridColumn column, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return;
                }

                string propertyName = GetPropertyName(ref reader);

                reader.Read();
                switch (propertyName.ToLowerInvariant())
                {
                    case "name":
                        column.Filter.Name = reader.GetString();
                        break;
                    case "isenabled":
                        column.Filter.IsEnabled = reader.TokenType != JsonTokenType.Null ? reader.GetBoolean() : null;
                        break;
                    case "defaultmethod":
                        column.Filter.DefaultMethod = reader.GetString();
                        break;
                    case "case":
                        column.Filter.Case = reader.TokenType != JsonTokenType.Null ? (GridFilterCase?)reader.GetInt32() : null;
                        break;
                    case "type":
                        column.Filter.Type = reader.TokenType != JsonTokenType.Null ? (GridFilterType?)reader.GetInt32() : null;
                        break;
                    case "operator":
                        column.Filter.Operator = reader.GetString();
                        break;
                    case "first":
                        if (reader.TokenType == JsonTokenType.Null)
                        {
                            break;
                        }

                        column.Filter.First = new StringFilter();
                        ReadSubFilter(ref reader, column.Filter.First, options);
                        break;
                    case "second":
                        if (reader.TokenType == JsonTokenType.Null)
                        {
                            break;
                        }

                        column.Filter.Second = new StringFilter();
                        ReadSubFilter(ref reader, column.Filter.Second, options);
                        break;
                    case "options":
                        // Options are read by the serializer with the caller's options, and a JSON
                        // null gives an empty list rather than null.
                        column.Filter.Options = JsonSerializer.Deserialize<List<SelectListItem>>(ref reader, options) ?? new List<SelectListItem>();
                        break;
                    default:
                        SkipMissing(ref reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one filter condition: its method, case and values. A null case resets Case to the
        /// enum's default value.
        /// </summary>
        public void ReadSubFilter(ref Utf8JsonReader reader, IGridFilter column, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return;
                }

                string propertyName = GetPropertyName(ref reader);

                reader.Read();
                switch (propertyName.ToLowerInvariant())
                {
                    case "method":
                        column.Method = reader.GetString();
                        break;
                    case "case":
                        column.Case = reader.TokenType != JsonTokenType.Null ? (GridFilterCase)reader.GetInt32() : default;
                        break;
                    case "values":
                        // Values must be a JSON array of strings or null, and the array is wrapped
                        // in a single StringValues.
                        column.Values = new StringValues(JsonSerializer.Deserialize<string[]>(ref reader, options));
                        break;
                    default:
                        SkipMissing(ref reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the grid as one JSON object. Scalar settings go through HandleValue, which writes
        /// the types it recognises natively and anything else as null. Rows are built from the
        /// columns. Each cell holds the column's value under the column's name, plus
        /// "&lt;Name&gt;Css" and "&lt;Name&gt;Style" entries when the column has non-blank CSS or
        /// style for that row. ReadRow keeps those extra entries as ordinary cells.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, [DisallowNull] IJsonGrid html, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            // Every key passes through GetPropertyKey, so a camelCase policy gives "id", "rowKey",
            // "filterMode" and so on. HandleValue applies it again, which leaves an already
            // converted name unchanged.
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.Id), options), html.Grid.Id, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.Name), options), html.Grid.Name, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.RowKey), options), html.Grid.RowKey, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.Title), options), html.Grid.Title, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.Url), options), html.Grid.Url, options);
            // The query is a dictionary of StringValues, which HandleValue writes with each value
            // joined into one string, so ["a","b"] becomes "a,b".
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.Query), options), html.Grid.Query, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.EmptyText), options), html.Grid.EmptyText, options);
            // Enums are written as their integer values, matching the integer reads in ReadGrid.
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.FilterMode), options), html.Grid.FilterMode, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.Mode), options), html.Grid.Mode, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.FooterPartialViewName), options), html.Grid.FooterPartialViewName, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.HeaderPartialViewName), options), html.Grid.HeaderPartialViewName, options);
            HandleValue(writer, GetPropertyKey(nameof(html.Grid.Attributes), options), html.Grid.Attributes, options);

            writer.WritePropertyName(GetPropertyKey("Rows", options));
            writer.WriteStartArray();

            // Each row object is keyed by column names, not by the row model's own properties. A
            // grid with no columns still writes Attributes for every row, and Grids when present.
            foreach (IGridRow<object?> row in html.Grid.Rows)
            {
                writer.WriteStartObject();

                foreach (IGridColumn column in html.Grid.Columns)
                {
                    // The key is column.Name, converted inside HandleValue, so "UnitPrice" becomes
                    // "unitPrice" under camelCase. The Css suffix is added before that conversion,
                    // which gives "unitPriceCss".
                    HandleValue(writer, column.Name, column.ValueFor(row), options);
                    var css = column.ColumnCssValueFor(row);
                    var style = column.ColumnStyleValueFor(row);
                    if (!String.IsNullOrWhiteSpace(css))
                    {
                        HandleValue(writer, column.Name + "Css", css, options);
                    }
                    if (!String.IsNullOrWhiteSpace(style))
                    {
                        HandleValue(writer, column.Name + "Style", style, options);
                    }
                }

                writer.WritePropertyName(GetPropertyKey(nameof(row.Attributes), options));
                // Row attributes use the serializer's default options rather than the caller's.
                JsonSerializer.Serialize(writer, row.Attributes, options: null);

                // Nested grids are written only when the row has at least one, so a row without
                // them has no Grids key.
                if (row.Grids?.Count > 0)
                {
                    writer.WritePropertyName(GetPropertyKey(nameof(row.Grids), options));
                    JsonSerializer.Serialize(writer, row.Grids, options);
                }

                writer.WriteEndObject();
            }

            writer.WriteEndArray();

            // This runs after the rows and before the header, footer and column arrays below, each
            // of which writes StartColumnIndex and EndColumnIndex.
            html.Grid.Columns.Where(w => !w.IsHidden).AddColumnIndexes(); // So hidden columns are excluded.
            // Empty header or footer rows are filtered out first, so each inner array written
            // holds at least one total column.
            AddTotalColumns(
                writer,
                nameof(html.Grid.HeaderColumns),
                html.Grid
                    .HeaderColumns
                    .Where(w => w.Any())
                    .ToArray(),
                options);
            AddTotalColumns(
                writer,
                nameof(html.Grid.FooterColumns),
                html.Grid
                    .FooterColumns
                    .Where(w => w.Any())
                    .ToArray(),
                options);

            writer.WritePropertyName(GetPropertyKey(nameof(html.Grid.Columns), options));
            writer.WriteStartArray();
            foreach (IGridColumn column in html.Grid.Columns)
            {
                writer.WriteStartObject();

                HandleValue(writer, GetPropertyKey(nameof(column.Name), options), column.Name, options);
                // A missing title is written as the column name.
                HandleValue(writer, GetPropertyKey(nameof(column.Title), options), column.Title?.ToString() ?? column.Name, options);
                HandleValue(writer, GetPropertyKey(nameof(column.IsEncoded), options), column.IsEncoded, options);
                HandleValue(writer, GetPropertyKey(nameof(column.IsHidden), options), column.IsHidden, options);
                HandleValue(writer, GetPropertyKey(nameof(column.Format), options), column.Format, options);
                HandleValue(writer, GetPropertyKey(nameof(column.StartColumnIndex), options), column.StartColumnIndex, options);
                HandleValue(writer, GetPropertyKey(nameof(column.EndColumnIndex), options), column.EndColumnIndex, options);
                HandleValue(writer, GetPropertyKey("Footer", options), column.ColumnFooterValue(), options);
                HandleValue(writer, GetPropertyKey("Header", options), column.ColumnHeaderValue(), options);
                HandleValue(writer, GetPropertyKey(nameof(column.Attributes), options), column.AsAttributes(), options);
                HandleValue(writer, GetPropertyKey("Info", options), column.Attributes, options);
                HandleValue(writer, GetPropertyKey(nameof(column.CssClasses), options), column.CssClasses.Build(), options);
                HandleValue(writer, GetPropertyKey(nameof(column.HtmlStyles), options), column.HtmlStyles.Build(), options);

                writer.WritePropertyName(GetPropertyKey(nameof(column.Filter), options));
                // Filter and sort go to the serializer with the caller's options rather than
                // through HandleValue. ReadFilter and ReadSort pick out the property names they
                // expect and skip the rest.
                JsonSerializer.Serialize(writer, column.Filter, options);
                writer.WritePropertyName(GetPropertyKey(nameof(column.Sort), options));
                JsonSerializer.Serialize(writer, column.Sort, options);

                writer.WriteEndObject();
            }
            writer.WriteEndArray();


            writer.WritePropertyName(GetPropertyKey(nameof(html.Grid.Pager), options));
            JsonSerializer.Serialize(writer, html.Grid.Pager, options);

            writer.WritePropertyName(GetPropertyKey("Sort", options));
            // The grid's sort is fetched by reflection from a public "Sort" property on the
            // runtime type. If there is no such property, null is serialized.
            JsonSerializer.Serialize(writer, html.Grid.GetType().GetProperty("Sort")?.GetValue(html.Grid), options);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Writes a named array of arrays: one inner array per header or footer row, and one object
        /// per total column holding its title, its start and end column indexes and its attributes.
        /// </summary>
        private static void AddTotalColumns(Utf8JsonWriter writer, string name, IEnumerable<IGridTotalColumns<IGridTotalColumn>> columnsList, JsonSerializerOptions options)
        {
            writer.WritePropertyName(GetPropertyKey(name, options));
            writer.WriteStartArray();

            foreach (IGridTotalColumns<IGridTotalColumn> columns in columnsList)
            {
                writer.WriteStartArray();
                foreach (IGridTotalColumn column in columns)
                {
                    writer.WriteStartObject();

                    HandleValue(writer, GetPropertyKey("Title", options), column.ColumnValue(), options);
                    HandleValue(writer, GetPropertyKey(nameof(column.StartColumnIndex), options), column.StartColumnIndex, options);
                    HandleValue(writer, GetPropertyKey(nameof(column.EndColumnIndex), options), column.EndColumnIndex, options);

                    // The attributes are copied into a new Dictionary before reaching HandleValue.
                    // Only Dictionary<string, object?> and Dictionary<string, StringValues> are
                    // written as JSON objects there; any other dictionary type comes out as null.
                    HandleValue(writer, GetPropertyKey(nameof(column.Attributes), options), column.Attributes.ToDictionary(d => d.Key, d => d.Value), options);

                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes one value, preceded by its property name when key is non-null; array items are
        /// written with a null key. Types are matched in case order, and anything not listed,
        /// including null, lists and other objects, is written as JSON null.
        /// </summary>
        private static void HandleValue(Utf8JsonWriter writer, string? key, object? objectValue, JsonSerializerOptions options)
        {
            if (key is { })
            {
                writer.WritePropertyName(GetPropertyKey(key, options));
            }

            switch (objectValue)
            {
                case Enum enumValue:
                    // The boxed enum is unboxed to int, which gives its numeric value.
                    writer.WriteNumberValue((int)objectValue);
                    break;

                case Guid guid:
                    // Guid.ToString gives the hyphenated 36-character form.
                    writer.WriteStringValue(objectValue.ToString());
                    break;

                case string stringValue:
                    writer.WriteStringValue(stringValue);
                    break;
                case DateTime dateTimeValue:
                    // Utf8JsonWriter writes DateTime values in ISO 8601 form.
                    writer.WriteStringValue(dateTimeValue);
                    break;
                case long longValue:
                    writer.WriteNumberValue(longValue);
                    break;
                case int intValue:
                    writer.WriteNumberValue(intValue);
                    break;
                case float floatValue:
                    writer.WriteNumberValue(floatValue);
                    break;
                case double doubleValue:
                    writer.WriteNumberValue(doubleValue);
                    break;
                case decimal decimalValue:
                    writer.WriteNumberValue(decimalValue);
                    break;
                case bool boolValue:
                    writer.WriteBooleanValue(boolValue);
                    break;

                // Dictionaries recurse, so nested cells read back by ExtractValue are written
                // again under the same rules, with each key going through GetPropertyKey.
                case Dictionary<string, object?> dictionaryValue:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, object?> item in dictionaryValue)
                    {
                        HandleValue(writer, item.Key, item.Value, options);
                    }
                    writer.WriteEndObject();
                    break;

                case Dictionary<string, StringValues> dictionaryValue:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, StringValues> item in dictionaryValue)
                    {
                        // StringValues.ToString joins multiple values with commas, so a query
                        // value written this way reads back as one string.
                        HandleValue(writer, item.Key, item.Value.ToString(), options);
                    }
                    writer.WriteEndObject();
                    break;

                // Only object?[] is written as an array. Each element is written without a key
                // through the overload below.
                case object?[] anonymousArray:
                    writer.WriteStartArray();
                    foreach (object? item in anonymousArray)
                    {
                        HandleValue(writer, item, options);
                    }
                    writer.WriteEndArray();
                    break;

                default:
                    writer.WriteNullValue();
                    break;
            }
        }

        private static void HandleValue(Utf8JsonWriter writer, object? value, JsonSerializerOptions options)
        {
            HandleValue(writer, null, value, options);
        }

        /// <summary>
        /// Requires the reader to sit on a property name and rejects null, empty or whitespace
        /// names, so every switch in the reader works with a non-blank string.
        /// </summary>
        private static string GetPropertyName(ref Utf8JsonReader reader)
        {
            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException("JsonTokenType was not PropertyName");
            }

            string? propertyName = reader.GetString();
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new JsonException("Failed to get property name");
            }

            return propertyName;
        }

        /// <summary>
        /// Converts a C# property name into the JSON key. Only the built-in camelCase policy
        /// instance changes the name; any other policy, or none, returns it as is. A name whose
        /// first char is not uppercase, such as "id", comes back unchanged, so a second call on an
        /// already converted key has no effect.
        /// </summary>
        private static string GetPropertyKey(string name, JsonSerializerOptions options)
        {
            if (options.PropertyNamingPolicy == JsonNamingPolicy.CamelCase)
            {
                // Don't modify a name if no uppercase characters exist at first char.
                if (String.IsNullOrEmpty(name) || !Char.IsUpper(name[0]))
                    return name;

                var chars = name.ToCharArray();
                // The string is copied to a char array so it can be lowercased in place.
                FixCasing(chars);
                return new string(chars);
            }

            // By default, serialize using the name of the property when writing JSON names.
            return name;
        }

        /// <summary>
        ///  Based on Microsoft's http://source.roslyn.io/#System.Text.Json/System/Text/Json/Serialization/JsonSerializerOptions.Helpers.cs,yff5f96366257f3ec
        /// </summary>
        private static void FixCasing(Span<char> chars)
        {
            // Lowercases the leading run of capitals. "Id" → "id" stops at i == 1 because 'd' is
            // not uppercase. "URLValue" lowercases U, R and L, then stops at V because the
            // following 'a' is lowercase, giving "urlValue". "FilterMode" becomes "filterMode".
            for (int i = 0; i < chars.Length; i++)
            {
                if (i == 1 && !char.IsUpper(chars[i]))
                {
                    break;
                }

                bool hasNext = (i + 1 < chars.Length);

                // Stop when next char is already lowercase.
                if (i > 0 && hasNext && !char.IsUpper(chars[i + 1]))
                {
                    // If the next char is a space, lowercase current char before exiting.
                    if (chars[i + 1] == ' ')
                    {
                        // When the run of capitals is followed by a space, the last capital is
                        // lowercased too, so "AB C" becomes "ab C".
                        chars[i] = char.ToLowerInvariant(chars[i]);
                    }

                    break;
                }

                chars[i] = char.ToLowerInvariant(chars[i]);
            }
        }

    }
}
