/*
 * Checks that a grid is written to JSON and read back. Written builds one grid with a row key,
 * four columns, a footer, row attributes, a total row and a nested grid on one row, then applies
 * the defaults that add the pager. The tests read the output with JsonDocument and deserialize it
 * into IJsonGrid with dictionary rows or, through HtmlGridTypedJsonConverterFactory, into typed
 * Person rows. They also check that malformed input raises JsonException and that unknown
 * properties are skipped. A last test reads a RemoteGrid page.
 */
using System.Text.Json;
using Tallabex.Grid.Json;

namespace Tallabex.Grid.Tests;

public class JsonTests
{
    /// <summary>
    /// Only the row at index 1 among those shown gets a nested grid, built from the last two
    /// people. Every other row gets null and so carries no nested grids.
    /// </summary>
    private static JsonGrid<Person> Written(string query = "", IEnumerable<Person>? source = null)
    {
        var grid = People.Grid(query, source ?? People.All().Take(3));
        grid.Grid.RowKey = "Name";
        grid.Grid.Columns.AddProperty(p => p.Name).Filterable(true).Sortable(true).Css((p, i) => p.Age > 30 ? "old" : "");
        grid.Grid.Columns.AddProperty(p => p.Age).Filterable(true).Sortable(true).UsingFooter(g => g.Source.Sum(p => p.Age));
        grid.Grid.Columns.AddProperty(p => p.Active).Filterable(true);
        grid.Grid.Columns.AddProperty(p => p.Color).Filterable(true);
        grid.Grid.Rows.Attributes = p => new { @class = p.Active ? "on" : "off" };
        grid.Grid.FooterColumns.Add(new GridTotalColumns<Person>(grid.Grid, r =>
        {
            r.Add("Total").ColSpan(2);
            r.Add(g => g.Source.Count().ToString());
        }));
        grid.UsingRowGrid((p, i) => i == 1 ? People.Grid(source: People.All().Skip(3)).ApplyDefaults() : null!);
        return grid.ApplyDefaults();
    }

    [Fact]
    public void A_grid_is_written_with_rows_columns_totals_pager_and_sort()
    {
        // The filter keeps "Anna" and "Dan", the two of the first three names that contain a
        // lowercase n. The descending sort puts Dan (55) first.
        var json = JsonDocument.Parse(JsonSerializer.Serialize(Written("sort=Age desc&Name-contains=n"), new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase })).RootElement;

        Assert.Equal("Name", json.GetProperty("rowKey").GetString());
        var rows = json.GetProperty("rows");
        Assert.Equal(2, rows.GetArrayLength());
        Assert.Equal("Dan", rows[0].GetProperty("name").GetString());
        Assert.Equal(55, rows[0].GetProperty("age").GetInt32());
        Assert.True(rows[0].GetProperty("active").GetBoolean());
        // The enum is written as its number: Green is 2.
        Assert.Equal(2, rows[0].GetProperty("color").GetInt32());
        Assert.Equal("old", rows[0].GetProperty("nameCss").GetString());
        // Age 20 gives an empty css value, and an empty value is left out of the row rather than
        // written.
        Assert.False(rows[1].TryGetProperty("nameCss", out _));
        Assert.Equal("on", rows[0].GetProperty("attributes").GetProperty("class").GetString());
        // Dan is row 0, so only the second row carries the nested grid of two people.
        Assert.False(rows[0].TryGetProperty("grids", out _));
        Assert.Equal(2, rows[1].GetProperty("grids")[0].GetProperty("rows").GetArrayLength());

        var columns = json.GetProperty("columns");
        Assert.Equal(("Name", "Name", 0, 0), (columns[0].GetProperty("name").GetString(), columns[0].GetProperty("title").GetString(), columns[0].GetProperty("startColumnIndex").GetInt32(), columns[0].GetProperty("endColumnIndex").GetInt32()));
        // The footer sums the source ages, 20+40+55 = 115, not just those of the two filtered
        // rows.
        Assert.Equal(115, columns[1].GetProperty("footer").GetInt32());
        Assert.Equal("number", columns[1].GetProperty("info").GetProperty("tallabexPropertyType").GetString());
        Assert.Equal("contains", columns[0].GetProperty("filter").GetProperty("first").GetProperty("method").GetString());
        // The boolean has three options: the blank one, true and false. The enum list puts Blue
        // third, shown by its Display name.
        Assert.Equal(3, columns[2].GetProperty("filter").GetProperty("options").GetArrayLength());
        Assert.Equal("Sky blue", columns[3].GetProperty("filter").GetProperty("options")[2].GetProperty("text").GetString());
        // Age is the first sort key, index 0, and its descending order is written as 1.
        Assert.Equal((0, 1), (columns[1].GetProperty("sort").GetProperty("index").GetInt32(), columns[1].GetProperty("sort").GetProperty("order").GetInt32()));

        var total = json.GetProperty("footerColumns")[0];
        Assert.Equal(("Total", 0, 1), (total[0].GetProperty("title").GetString(), total[0].GetProperty("startColumnIndex").GetInt32(), total[0].GetProperty("endColumnIndex").GetInt32()));
        // The count cell reads the source as well, so it shows 3 although only two rows are shown.
        Assert.Equal(("3", 2), (total[1].GetProperty("title").GetString(), total[1].GetProperty("startColumnIndex").GetInt32()));
        // The pager counts the filtered rows: 2 rows fill one page.
        Assert.Equal((2, 1), (json.GetProperty("pager").GetProperty("totalRows").GetInt32(), json.GetProperty("pager").GetProperty("totalPages").GetInt32()));
        Assert.Equal(JsonValueKind.Object, json.GetProperty("sort").ValueKind);
    }

    [Fact]
    public void A_written_grid_reads_back_into_dictionary_rows_and_writes_the_same_rows()
    {
        var people = People.All().Take(3).ToList();
        people[0].Name = "Anna & Jo";
        // No naming policy is set here, so property names keep their Pascal case.
        var json = JsonSerializer.Serialize(Written("Name-contains=n&rows=5", people));

        var read = JsonSerializer.Deserialize<IJsonGrid>(json)!;
        var grid = read.Grid;

        Assert.Equal("Name", grid.RowKey);
        // The key was written as "Name-contains", so this lookup with other casing shows the query
        // is read back with case-insensitive keys.
        Assert.Equal("n", grid.Query!["name-CONTAINS"]);
        Assert.Equal(new[] { "Name", "Age", "Active", "Color" }, grid.Columns.Select(c => c.Name));
        // With no sort the rows keep source order, and each row key is the raw, unencoded name.
        Assert.Equal(new[] { "Anna & Jo", "Dan" }, grid.Rows.Select(r => r.Key));
        // Numbers read back without a type come back as long, and the enum as its number 0. Text
        // is encoded again on output.
        Assert.Equal(new object?[] { "Anna &amp; Jo", 20L, true, 0L }, grid.Columns.Select(c => c.ValueFor(grid.Rows.First())));
        Assert.Equal(115L, grid.Columns.ElementAt(1).ColumnFooterValue());
        Assert.True(grid.Columns.First().Filter!.IsEnabled);
        // rows=5 sets the page size; the two rows in total sit on page 1.
        Assert.Equal((5, 2, 1), (grid.Pager!.RowsPerPage, grid.Pager.TotalRows, grid.Pager.CurrentPage));
        Assert.Empty(grid.Rows.First().Grids);
        var nested = Assert.Single(grid.Rows.Last().Grids);
        Assert.Equal(2, nested.Grid.Rows.Count());

        // Writing the read grid again must give the same raw JSON for each column of each row.
        var again = JsonDocument.Parse(JsonSerializer.Serialize(read)).RootElement.GetProperty("Rows");
        var first = JsonDocument.Parse(json).RootElement.GetProperty("Rows");
        foreach (var key in new[] { "Name", "Age", "Active", "Color" })
        {
            Assert.Equal(first.EnumerateArray().Select(r => r.GetProperty(key).GetRawText()), again.EnumerateArray().Select(r => r.GetProperty(key).GetRawText()));
        }
    }

    [Fact]
    public void A_written_grid_reads_back_as_typed_rows()
    {
        var json = JsonSerializer.Serialize(Written("sort=Age desc"), new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
        // This converter factory is what lets rows be read back as Person objects.
        var options = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, Converters = { new HtmlGridTypedJsonConverterFactory() } };

        var read = JsonSerializer.Deserialize<IJsonGrid<Person>>(json, options)!;

        var people = read.Grid.Rows.Select(r => r.Model).ToList();
        Assert.Equal(new[] { "Dan", "Bob", "Anna" }, people.Select(p => p.Name));
        // Color 2 is read back as Green.
        Assert.Equal((55, true, Color.Green), (people[0].Age, people[0].Active, people[0].Color));
        Assert.Equal(new[] { "Name", "Age", "Active", "Color" }, read.Grid.Columns.Select(c => c.Name));
        // This query has no filter, so all three rows count.
        Assert.Equal(3, read.Grid.Pager.TotalRows);
    }

    private static readonly JsonSerializerOptions Typed = new() { Converters = { new HtmlGridTypedJsonConverterFactory() } };

    /// <summary>
    /// Each input breaks the expected shape: rows as a number, rows holding a number, a missing
    /// comma, or a bare number. Both the dictionary reader and the typed reader must throw.
    /// </summary>
    [Theory]
    [InlineData("{\"rows\": 3}")]
    [InlineData("{\"rows\": [1]}")]
    [InlineData("{\"name\": \"x\" \"y\"}")]
    [InlineData("3")]
    public void Malformed_input_is_reported_by_the_serializer(string json)
    {
        Assert.ThrowsAny<JsonException>(() => JsonSerializer.Deserialize<IJsonGrid>(json));
        Assert.ThrowsAny<JsonException>(() => JsonSerializer.Deserialize<IJsonGrid<Person>>(json, Typed));
    }

    [Fact]
    public void Unknown_properties_are_skipped()
    {
        // Properties the reader does not know, including nested objects and arrays, are skipped.
        // Attribute numbers come back as decimal, and arrays as object arrays.
        var read = JsonSerializer.Deserialize<IJsonGrid>("{\"extra\": {\"a\": [1, 2]}, \"other\": [], \"name\": \"g\", \"attributes\": {\"n\": 1.5, \"list\": [\"a\", null]}}")!;

        Assert.Equal("g", read.Grid.Name);
        Assert.Equal(1.5m, read.Grid.Attributes["n"]);
        Assert.Equal(new object?[] { "a", null }, read.Grid.Attributes["list"]);
    }

    [Fact]
    public void A_remote_page_read_from_json_keeps_its_first_display_page()
    {
        // The pager keeps FirstDisplayPage as read, 5, even though CurrentPage is 7.
        var remote = JsonSerializer.Deserialize<RemoteGrid<Person>>("{\"Name\": \"g\", \"Rows\": [{\"Name\": \"Anna\"}], \"Pager\": {\"CurrentPage\": 7, \"FirstDisplayPage\": 5}}")!;

        Assert.Equal("Anna", remote.Rows.Single().Name);
        Assert.Equal((7, 5), (remote.Pager.CurrentPage, remote.Pager.FirstDisplayPage));
    }
}
