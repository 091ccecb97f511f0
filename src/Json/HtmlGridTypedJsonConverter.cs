/*
 * Reads a grid from JSON with System.Text.Json. The factory answers only for IJsonGrid<> types and
 * builds an HtmlGridTypedJsonConverter for the element type. Reading walks one JSON object
 * property by property, matching names case-insensitively, and fills a new grid built over a list:
 * rows are deserialized into that list, while columns, pager, sort and filter settings are read by
 * nested loops that each consume exactly their own object or array. Unknown properties are
 * skipped, writing always throws, and read errors are logged and rethrown.
 */
using Microsoft.Extensions.Primitives;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tallabex.Grid.Json
{
  /// <summary>
  /// System.Text.Json asks this factory about each type it meets; it claims only constructed
  /// IJsonGrid&lt;T&gt; types.
  /// </summary>
  public class HtmlGridTypedJsonConverterFactory: JsonConverterFactory
  {
    /// <summary>
    /// The generic check must come first, because GetGenericTypeDefinition throws on a non-generic
    /// type.
    /// </summary>
    public override bool CanConvert(Type typeToConvert)
    {
      if(!typeToConvert.IsGenericType)
        return false;

      // Only IJsonGrid<> itself matches; a class implementing it, or another generic type, is
      // turned away here.
      if(typeToConvert.GetGenericTypeDefinition() != typeof(IJsonGrid<>))
        return false;

      return true;
    }

    public override JsonConverter? CreateConverter(
      Type type,
      JsonSerializerOptions options)
    {
      // For IJsonGrid<Product>, baseType is Product and the converter built is
      // HtmlGridTypedJsonConverter<Product>.
      var baseType = type.GetGenericArguments()[0];
      // The converter's where T: class constraint makes MakeGenericType throw for a value-type
      // argument.
      var converterType = typeof(HtmlGridTypedJsonConverter<>).MakeGenericType(
        baseType);

      // Uses the converter's public parameterless constructor; no arguments are passed.
      return (JsonConverter)Activator.CreateInstance(
        converterType,
        BindingFlags.Instance | BindingFlags.Public,
        binder: null,
        args: null,
          culture: null)!;
    }
  }

    /// <summary>
    /// Read-only converter for IJsonGrid&lt;T&gt;; T must be a reference type.
    /// </summary>
    public class HtmlGridTypedJsonConverter<T>: JsonConverter<IJsonGrid<T>>
      where T: class
    {
      /// <summary>
      /// Accepts IJsonGrid&lt;T&gt; and any type assignable to it, so concrete grid types can use
      /// this converter too.
      /// </summary>
      public override bool CanConvert(Type typeToConvert)
      {
        return typeof(IJsonGrid<T>).IsAssignableFrom(typeToConvert);
      }

      /// <summary>
      /// ReadGrid returns with the reader on the grid's closing EndObject, the position
      /// System.Text.Json requires a converter to leave.
      /// </summary>
      public override IJsonGrid<T> Read(
        ref Utf8JsonReader reader, 
        Type typeToConvert, 
        JsonSerializerOptions options)
      {
        // Any exception while reading is written to the console and thrown on to the caller, so
        // malformed input never passes as an empty grid.
        try
        {
          return ReadGrid(ref reader, options);
        }
        catch(Exception ex)
        {
          Console.WriteLine("Grid:Read" + ex.ToString());
          // A bare throw keeps the original exception and its stack trace.
          throw;
        }
      }

      /// <summary>
      /// The grid is built before any property is read, so properties may come in any order; rows
      /// are later added to the same list instance passed to Grid&lt;T&gt;.
      /// </summary>
      private IJsonGrid<T> ReadGrid(
        ref Utf8JsonReader reader, 
        JsonSerializerOptions options)
      {
        // The reader must sit on the grid's StartObject; an array or scalar throws a
        // JsonException.
        if(reader.TokenType != JsonTokenType.StartObject)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");

        var source = new List<T>();
        var grid = new JsonGrid<T>(new Grid<T>(source));

        // Each pass starts on a PropertyName or the closing EndObject; every case must leave the
        // reader on the last token of its value so the next Read lands on the next property.
        while(reader.Read())
        {
          if(reader.TokenType == JsonTokenType.EndObject)
            return grid;

          // GetPropertyName throws unless this is a non-blank property name; the following Read
          // moves onto the value.
          var propertyName = GetPropertyName(ref reader);
          reader.Read();

          // Invariant lowercasing means "RowKey", "rowKey" and "ROWKEY" all reach the "rowkey"
          // case.
          switch(propertyName.ToLowerInvariant())
          {
            case "id":
              // A JSON null is stored as null; a number or other non-string token makes GetString
              // throw. The same holds for the other string properties.
              grid.Grid.Id = reader.GetString()!;
              break;

            case "name":
              grid.Grid.Name = reader.GetString()!;
              break;

            case "rowkey":
              grid.Grid.RowKey = reader.GetString()!;
              break;

            case "emptytext":
              grid.Grid.EmptyText = reader.GetString()!;
              break;

            case "filtermode":
              // Null falls back to Excel; other integers are cast directly, so 0 is Row and 2 is
              // Header, and a number like 7 is stored as an undefined enum value.
              grid.Grid.FilterMode = reader.TokenType == JsonTokenType.Null 
                ? GridFilterMode.Excel 
                : (GridFilterMode)reader.GetInt32();
              break;

            case "url":
              grid.Grid.Url = reader.GetString()!;
              break;

            case "query":
              // Null gives an empty dictionary; otherwise each value becomes one StringValues via
              // ToString and lookups ignore case, so two keys differing only in case make
              // ToDictionary throw, and a null helper result leaves Query null.
              grid.Grid.Query = reader.TokenType == JsonTokenType.Null
                ? new()
                : DictionaryStringObjectJsonConverter.ReadAsDictionary(
                    ref reader, 
                    null, 
                    options)
                  ?.ToDictionary(d => d.Key, d => new StringValues(d.Value?.ToString()), StringComparer.OrdinalIgnoreCase);
              break;

            case "columns":
              // ReadColumns consumes the whole array and returns on its EndArray.
              ReadColumns(ref reader, grid, options);
              break;

            case "rows":
              // Rows use the caller's options; a rows property that appears twice appends both
              // lists to source.
              ReadRows(ref reader, grid, source, options);
              break;

            case "mode":
              // Null falls back to Automatic; integers are cast, 0 Automatic and 1 Manual.
              grid.Grid.Mode = reader.TokenType == JsonTokenType.Null 
                ? GridProcessingMode.Automatic 
                : (GridProcessingMode)reader.GetInt32();
              break;

            case "footerpartialviewname":
              grid.Grid.FooterPartialViewName = reader.GetString()!;
              break;

            case "headerpartialviewname":
              grid.Grid.HeaderPartialViewName = reader.GetString()!;
              break;

            case "attributes":
              // Only a value that ExtractValue returns as Dictionary<string, object> is merged;
              // each key overwrites any attribute already stored under it.
              if(DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is Dictionary<string, object> attributes)
              {
                foreach (var item in attributes)
                  grid.Grid.Attributes[item.Key] = item.Value;
              }
              break;

            case "pager":
              // A null pager leaves the grid's pager as it was; a pager is created only if the
              // grid has none, so repeated pager objects update one instance.
              if(reader.TokenType != JsonTokenType.Null)
              {
                if(grid.Grid.Pager == null)
                  grid.Grid.Pager = new GridPager<T>(grid.Grid);

                ReadPager(ref reader, grid.Grid.Pager, options);
              }
              break;

            case "HeaderColumns":
              break;

            case "FooterColumns":
              break;

            default:
              SkipMissing(ref reader);
              break;
          }
        }

        // Reached only if Read runs out of tokens before the grid's EndObject; the partly filled
        // grid is returned.
        return grid;
      }

      /// <summary>
      /// Moves past an unknown value: arrays and objects are skipped to their closing token, while
      /// a scalar needs no move because the reader already sits on its only token.
      /// </summary>
      private void SkipMissing(ref Utf8JsonReader reader)
      {
        if(reader.TokenType == JsonTokenType.StartArray)
          reader.Skip();

        if(reader.TokenType == JsonTokenType.StartObject)
          reader.Skip();
      }

      /// <summary>
      /// Fills an existing pager with the same property loop as ReadGrid and leaves the reader on
      /// the pager's EndObject.
      /// </summary>
      private void ReadPager(ref Utf8JsonReader reader, IGridPager<T> builder, JsonSerializerOptions options)
      {
        if(reader.TokenType != JsonTokenType.StartObject)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only object is supported");

        while(reader.Read())
        {
          if(reader.TokenType == JsonTokenType.EndObject)
            break;

          var propertyName = GetPropertyName(ref reader);
          reader.Read();

          switch (propertyName.ToLowerInvariant())
          {
            case "rowsperpage":
              // GetInt32 throws on null, non-numbers, fractions and values outside int range, so
              // the numeric pager fields do not accept null.
              builder.RowsPerPage = reader.GetInt32();
              break;

            case "totalrows":
              builder.TotalRows = reader.GetInt32();
              break;

            case "cssclasses":
              builder.CssClasses = reader.GetString()!;
              break;

            case "currentpage":
              builder.CurrentPage = reader.GetInt32();
              break;

            case "pagestodisplay":
              builder.PagesToDisplay = reader.GetInt32();
              break;

            case "showpagesizes":
              builder.ShowPageSizes = reader.GetBoolean();
              break;

            case "pagesizes":
              // Keys are numbers held as text, so {"10": "10 rows"} becomes 10 mapped to "10
              // rows"; a non-numeric key makes Convert.ToInt32 throw, and a non-object value or
              // null entry fails on the ! dereferences.
              var sizes = DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) as Dictionary<string, object>;
              builder.PageSizes = sizes!.ToDictionary(d => Convert.ToInt32(d.Key), d=> d.Value!.ToString()!);
              break;

            default:
              SkipMissing(ref reader);
              break;
          }
        }
      }

      /// <summary>
      /// Deserializes the whole array as List&lt;T&gt; and appends it to source; the token check
      /// rejects "rows": null as well.
      /// </summary>
      private void ReadRows(ref Utf8JsonReader reader, IJsonGrid<T> grid, List<T> source, JsonSerializerOptions options)
      {
        if(reader.TokenType != JsonTokenType.StartArray)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only array is supported");

        // Deserialize with a ref reader consumes the array and leaves the reader on its EndArray,
        // as the grid loop needs.
        var results = JsonSerializer.Deserialize<List<T>>(ref reader, options) ?? new();

        source.AddRange(results);
      }

      /// <summary>
      /// Each element must be an object; ReadColumn returns on that object's EndObject, so the next
      /// Read lands on the next element or the EndArray.
      /// </summary>
      private void ReadColumns(ref Utf8JsonReader reader, IJsonGrid<T> grid, JsonSerializerOptions options)
      {
        if(reader.TokenType != JsonTokenType.StartArray)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only array is supported");

        while(reader.Read())
        {
          if(reader.TokenType == JsonTokenType.EndArray)
            return;

          ReadColumn(ref reader, grid.Grid.Columns, options);
        }
      }

      /// <summary>
      /// Adds an untyped column before reading and then applies each known property through the
      /// column's fluent methods; even an empty {} leaves a new column in the list.
      /// </summary>
      public void ReadColumn(ref Utf8JsonReader reader, IGridColumnsOf<T> columns, JsonSerializerOptions options)
      {
        if(reader.TokenType != JsonTokenType.StartObject)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");

        var column = columns.Add();

        while(reader.Read())
        {
          if(reader.TokenType == JsonTokenType.EndObject)
            return;

          var propertyName = GetPropertyName(ref reader);
          reader.Read();

          switch(propertyName.ToLowerInvariant())
          {
            case "name":
              var nameValue = reader.GetString()!;
              column.Named(nameValue);
              break;

            case "title":
              var titleValue = reader.GetString()!;
              column.Titled(titleValue);
              break;

            case "format":
              var formatValue = reader.GetString()!;
              column.Formatted(formatValue);
              break;

            case "isencoded":
              var encoded = reader.GetBoolean();
              column.Encoded(encoded);
              break;

            case "ishidden":
              // Only true is applied; false leaves the column's hidden state as it was rather than
              // forcing it visible.
              if(reader.GetBoolean())
                column.Hidden(true);
              break;

            case "sort":
              // ReadSort and ReadFilter work on the column's existing Sort and Filter objects,
              // which must be non-null.
              ReadSort(ref reader, column);
              break;

            case "filter":
              ReadFilter(ref reader, column, options);
              break;

            case "footer":
              // The extracted value is captured once, and the delegate ignores the grid and
              // returns that fixed value; a null result leaves no footer set.
              if(DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is var footerValue && footerValue != null)
                column.UsingFooter(_ => footerValue);
              break;

            case "header":
              if(DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is var headerValue && headerValue != null)
                column.UsingHeader(_ => headerValue);
              break;

            case "attributes":
              // Same merge as the grid's attributes: each key overwrites an existing entry.
              if(DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is Dictionary<string, object> attributeValues && attributeValues != null)
              {
                foreach (var item in attributeValues)
                  column.Attributes[item.Key] = item.Value;
              }
              break;

            case "info":
              // Info entries go into the same Attributes map, so an info key equal to an attribute
              // key replaces whichever was read first.
              if(DictionaryStringObjectJsonConverter.ExtractValue(ref reader, options) is Dictionary<string,object> infoItems && infoItems != null)
              {
                foreach(var item in infoItems)
                  column.Attributes[item.Key] = item.Value;
              }
              break;

            case "cssclasses":
              {
                // A JSON null gives null from GetString and is ignored; any string is appended to
                // the column's CSS classes.
                var value = reader.GetString();
                if (value != null)
                  column.AppendCss(value);
              }
              break;

            case "htmlstyles":
              {
                var value = reader.GetString();
                if(value != null)
                  column.HtmlStyles.Add(value);
              }
              break;

            default:
              SkipMissing(ref reader);
              break;
          }
        }
      }

      /// <summary>
      /// Reads isEnabled and firstOrder into column.Sort; other sort properties, such as the
      /// read-only index and order, are skipped.
      /// </summary>
      public void ReadSort(ref Utf8JsonReader reader, IGridColumn column)
      {
        if(reader.TokenType != JsonTokenType.StartObject)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");

        while (reader.Read())
        {
          if (reader.TokenType == JsonTokenType.EndObject)
            return;

          var propertyName = GetPropertyName(ref reader);
          reader.Read();

          switch(propertyName.ToLowerInvariant())
          {
            case "isenabled":
              // A JSON null stores null rather than false.
              column.Sort!.IsEnabled = reader.TokenType == JsonTokenType.Null
                ? null
                : reader.GetBoolean();
              break;

            case "firstorder":
              // firstOrder cannot be null, since GetInt32 throws on it.
              column.Sort!.FirstOrder = (GridSortOrder)reader.GetInt32();
              break;

            default:
              SkipMissing(ref reader);
              break;
          }
        }
      }

      /// <summary>
      /// Copies filter settings onto column.Filter; properties without a case below, such as first
      /// and second, are skipped.
      /// </summary>
      public void ReadFilter(ref Utf8JsonReader reader, IGridColumn column, JsonSerializerOptions options)
      {
        if (reader.TokenType != JsonTokenType.StartObject)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");

        while (reader.Read())
        {
          if (reader.TokenType == JsonTokenType.EndObject)
            return;

          var propertyName = GetPropertyName(ref reader);
          reader.Read();

          switch(propertyName.ToLowerInvariant())
          {
            case "name":
              column.Filter!.Name = reader.GetString()!;
              break;

            case "isenabled":
              column.Filter!.IsEnabled = reader.TokenType == JsonTokenType.Null
                ? null
                : reader.GetBoolean();
              break;

            case "defaultmethod":
              column.Filter!.DefaultMethod = reader.GetString()!;
              break;
              
            case "case":
              {
                // Null gives null; integers map 0 to Original, 1 Upper, 2 Lower.
                GridFilterCase? filterCase = reader.TokenType == JsonTokenType.Null
                  ? null
                  : (GridFilterCase)reader.GetInt32();

                column.Filter!.Case = filterCase;
              }

              break;

            case "type":
              {
                // Null gives null; integers map 0 to Single, 1 Double, 2 Multi, 3 Auto.
                GridFilterType? filterType = reader.TokenType == JsonTokenType.Null
                  ? null
                  : (GridFilterType)reader.GetInt32();

                column.Filter!.Type = filterType;
              }
              break;

            case "operator":
              column.Filter!.Operator = reader.GetString()!;
              break;

            case "options":
              // Deserialized with the caller's options; a JSON null gives an empty list instead of
              // null.
              column.Filter!.Options = JsonSerializer.Deserialize<List<Models.SelectListItem>>(ref reader, options) 
                ?? new();
              break;

            default:
              SkipMissing(ref reader);
              break;
          }
        }
      }

      /// <summary>
      /// Reads method, case and values into an existing IGridFilter with the same property loop,
      /// leaving the reader on its EndObject.
      /// </summary>
      public void ReadSubFilter(ref Utf8JsonReader reader, IGridFilter column, JsonSerializerOptions options)
      {
        if (reader.TokenType != JsonTokenType.StartObject)
          throw new JsonException($"JsonTokenType was of type {reader.TokenType}, only objects are supported");

        while (reader.Read())
        {
          if (reader.TokenType == JsonTokenType.EndObject)
            return;

          var propertyName = GetPropertyName(ref reader);
          reader.Read();

          switch (propertyName.ToLowerInvariant())
          {
            case "method":
              column.Method = reader.GetString()!;
              break;

            case "case":
              // IGridFilter.Case is not nullable, so a JSON null becomes default, which is
              // Original.
              column.Case = reader.TokenType == JsonTokenType.Null
                ? default
                : (GridFilterCase)reader.GetInt32();
              break;

            case "values":
              {
                // values must be a string array or null; null gives an empty StringValues, and
                // ["a","b"] gives two values.
                var values = JsonSerializer.Deserialize<string[]>(ref reader, options);
                column.Values = new StringValues(values);
              }
              break;

            default:
              SkipMissing(ref reader);
              break;
          }
        }
      }

      /// <summary>
      /// Used by every loop: the token must be a PropertyName whose text is not null, empty or
      /// whitespace, so a property named " " throws instead of reaching a switch.
      /// </summary>
      private static string GetPropertyName(ref Utf8JsonReader reader)
      {
        if (reader.TokenType != JsonTokenType.PropertyName)
          throw new JsonException("JsonTokenType was not PropertyName");

        var propertyName = reader.GetString();

        if (string.IsNullOrWhiteSpace(propertyName))
          throw new JsonException("Failed to get property name");

        return propertyName;
      }

      /// <summary>
      /// Serializing an IJsonGrid&lt;T&gt; through this converter throws NotSupportedException.
      /// </summary>
      public override void Write(
        Utf8JsonWriter writer, 
        IJsonGrid<T> value, 
        JsonSerializerOptions options)
      {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// A JsonConverterAttribute that can be placed once on an interface and passes the converter
    /// type to its base.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
    public class IHtmlGridConverterAttribute : JsonConverterAttribute
    {
      public IHtmlGridConverterAttribute(Type converterType) 
        : base(converterType)
      {}
    }
}
