/*
 * Checks how grid columns turn each row into display values. It covers number, currency, date and
 * boolean formats, HTML encoding, render callbacks, per-row CSS and style, footers, column names,
 * insert order, row keys, column spans and row attributes. Each test builds a grid through
 * People.Grid, adds columns, then reads Rows and asks each column for its value on the rows the
 * grid yields.
 */
using System.Globalization;

namespace Tallabex.Grid.Tests;

public class ColumnTests
{
    [Fact]
    public void Columns_give_each_row_its_values_css_and_style()
    {
        // Number text depends on the current culture, so the test pins the invariant culture. Its
        // group separator and decimal point give "1,234.50".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var people = People.All().Take(3).ToList();
        // The ampersand shows that ValueFor HTML-encodes text: the third row's name comes back as
        // "Dan &amp; Co".
        people[2].Name = "Dan & Co";
        var grid = People.Grid(source: people).Grid;
        // The footer reads the grid's source, here three rows, so ColumnFooterValue is 3.
        var name = grid.Columns.AddProperty(p => p.Name).UsingFooter(g => g.Source.Count());
        var amount = grid.Columns.AddNumberProperty(p => p.Amount);
        var ratio = grid.Columns.AddNumberProperty(p => p.Ratio);
        var euro = grid.Columns.AddCurrencyProperty(p => p.Amount, "EUR");
        // The currency code comes from each row's Team, so the third row (Team "A", Amount 100)
        // writes "A 100.00".
        var perRow = grid.Columns.AddCurrencyProperty(p => p.Amount, p => p.Team!);
        var birth = grid.Columns.AddDateProperty(p => p.Birth);
        var active = grid.Columns.AddBooleanProperty(p => p.Active);
        var member = grid.Columns.AddBooleanProperty(p => p.Member);
        var age = grid.Columns.Add(p => p.Age).Formatted("{0} years");
        var bold = grid.Columns.Add(p => "<b>" + p.Name + "</b>");
        var rendered = grid.Columns.Add(p => p.Age).RenderedAs((p, i) => i + ":" + p.Name);
        var css = grid.Columns.Add(p => p.Age).Css((p, i) => p.Age > 30 ? "old" : "");
        var style = grid.Columns.Add(p => p.Age).Style((p, i) => "width:" + i);
        var color = grid.Columns.Add(p => p.Age).TextColor((p, i) => p.Active ? "red" : null!);

        var rows = grid.Rows.ToList();

        Assert.Equal(new object?[] { "Anna", "Bob", "Dan &amp; Co" }, rows.Select(name.ValueFor));
        Assert.Equal(3, name.ColumnFooterValue());
        Assert.True(name.HasFooter);
        Assert.False(name.HasHeader);
        Assert.Null(name.ColumnHeaderValue());
        // Amounts get two decimals: 12.5 becomes "12.50" and 7 becomes "7.00".
        Assert.Equal(new object?[] { "12.50", "7.00", "100.00" }, rows.Select(amount.ValueFor));
        // A double also gets a thousands separator: 1234.5 becomes "1,234.50".
        Assert.Equal(new object?[] { "1,234.50", "0.25", "2.00" }, rows.Select(ratio.ValueFor));
        Assert.Equal("EUR 12.50", euro.ValueFor(rows[0]));
        Assert.Equal("A 100.00", perRow.ValueFor(rows[2]));
        Assert.Equal("2004-05-01", birth.ValueFor(rows[0]));
        Assert.Equal(new object?[] { "Yes", "No", "Yes" }, rows.Select(active.ValueFor));
        // A null bool? writes an empty string, where the plain bool column above only ever writes
        // Yes or No.
        Assert.Equal(new object?[] { "Yes", "", "No" }, rows.Select(member.ValueFor));
        Assert.Equal("40 years", age.ValueFor(rows[1]));
        Assert.Equal("&lt;b&gt;Anna&lt;/b&gt;", bold.ValueFor(rows[0]));
        // ColumnValueFor gives the raw value, while ValueFor gives the encoded one.
        Assert.Equal("<b>Anna</b>", bold.ColumnValueFor(rows[0]));
        // The render callback gets the row's zero-based index, so the second row gives "1:Bob".
        Assert.Equal("1:Bob", rendered.ValueFor(rows[1]));
        // Ages 20, 40 and 55 give "", "old" and "old". A column with no Css callback gives null
        // instead.
        Assert.Equal(new[] { "", "old", "old" }, rows.Select(css.ColumnCssValueFor));
        Assert.Null(age.ColumnCssValueFor(rows[0]));
        Assert.Equal("width:2", style.ColumnStyleValueFor(rows[2]));
        // The rows have Active true, false, true. A colour gives "color: red;" and the null colour
        // gives an empty style.
        Assert.Equal(new[] { "color: red;", "", "color: red;" }, rows.Select(color.ColumnStyleValueFor));
    }

    [Fact]
    public void Unencoded_and_typed_values_pass_unchanged()
    {
        var grid = People.Grid().Grid;
        var raw = grid.Columns.Add(p => "<i>" + p.Name).Encoded(false);
        var age = grid.Columns.Add(p => p.Age);
        var row = grid.Rows.First();

        // With encoding off, the markup passes through unchanged. An int column keeps its int
        // rather than turning it into text.
        Assert.Equal("<i>Anna", raw.ValueFor(row));
        Assert.Equal(20, age.ValueFor(row));
    }

    [Fact]
    public void A_null_inside_the_expression_gives_null()
    {
        var grid = People.Grid().Grid;
        var length = grid.Columns.Add(p => p.Name!.Length);

        // The fifth row's Name is null, so reading Length would throw in plain code, yet the
        // column yields null. The first row's four-letter name gives 4.
        Assert.Null(length.ValueFor(grid.Rows.Last()));
        Assert.Equal(4, length.ValueFor(grid.Rows.First()));
    }

    [Fact]
    public void A_column_is_named_after_the_member_it_reads()
    {
        var grid = People.Grid().Grid;

        Assert.Equal("Age", grid.Columns.Add(p => p.Age).Name);
        // Only an expression that reads a member names the column. A computed expression and a
        // column without an expression both get "".
        Assert.Equal("", grid.Columns.Add(p => p.Age + 1).Name);
        Assert.Equal("", grid.Columns.Add().Name);
    }

    [Fact]
    public void Add_and_insert_without_expression_make_empty_object_columns_that_process()
    {
        var grid = People.Grid().Grid;
        var last = grid.Columns.Add();
        var first = grid.Columns.Insert(0);

        // Insert(0) puts the new column before the one added earlier, and the inserted column is
        // also registered among the grid's processors.
        Assert.Same(first, grid.Columns[0]);
        Assert.Same(last, grid.Columns[1]);
        Assert.Contains(first, grid.Processors);
        Assert.Equal("", last.ValueFor(grid.Rows.First()));
    }

    [Fact]
    public void Row_key_comes_from_the_row_key_column_else_the_grid_name_and_index()
    {
        var grid = People.Grid().Grid;
        grid.Columns.Add(p => p.Name);
        grid.RowKey = "Name";
        grid.Name = "people";

        // The fifth row's Name is null, so its key falls back to the grid name plus the row index:
        // "people" and 4.
        Assert.Equal(new[] { "Anna", "Bob", "Dan", "Ivan", "people4" }, grid.Rows.Select(r => r.Key));
    }

    [Fact]
    public void Footer_total_rows_get_values_and_span_indexes_once_rows_are_read()
    {
        var grid = People.Grid().Grid;
        grid.FooterColumns.Add(new GridTotalColumns<Person>(grid, r =>
        {
            r.Add("Total").ColSpan(2);
            r.Add(g => g.Source.Sum(p => p.Age).ToString());
            r.Add("hidden").IsHidden = true;
            r.Add();
        }));

        // The total cells are filled in only when the rows are read; before that the total row
        // holds no cells.
        Assert.Empty(grid.FooterColumns[0]);
        _ = grid.Rows.Count();

        var cells = grid.FooterColumns[0];
        // 210 is the sum of all five ages: 20+40+55+30+65.
        Assert.Equal(new[] { "Total", "210", "hidden", "" }, cells.Select(c => c.ColumnValue()));
        Assert.Equal((0, 1), (cells[0].StartColumnIndex, cells[0].EndColumnIndex));
        Assert.Equal((2, 2), (cells[1].StartColumnIndex, cells[1].EndColumnIndex));
        // The empty last cell lands on index 3, right after the age cell on 2, so the hidden cell
        // between them takes no index.
        Assert.Equal((3, 3), (cells[3].StartColumnIndex, cells[3].EndColumnIndex));
    }

    [Fact]
    public void Column_indexes_follow_colspans()
    {
        var grid = People.Grid().Grid;
        var a = grid.Columns.Add(p => p.Name).ColSpan(2);
        var b = grid.Columns.Add(p => p.Age);
        var c = grid.Columns.Add(p => p.Team);

        grid.Columns.AddColumnIndexes();

        // A colspan of 2 makes the first column cover indexes 0 and 1, which pushes the next two
        // columns to 2 and 3.
        Assert.Equal(new[] { (0, 1), (2, 2), (3, 3) }, new IGridColumn[] { a, b, c }.Select(x => (x.StartColumnIndex, x.EndColumnIndex)));
    }

    [Fact]
    public void Row_attributes_and_style_mappers()
    {
        var grid = People.Grid().Grid;
        // Each property of the anonymous object becomes an attribute, and @class gives the key
        // "class".
        grid.Rows.Attributes = p => new { @class = "late", data = p.Age };

        var attributes = grid.Rows.First().Attributes;

        Assert.Equal("late", attributes["class"]);
        Assert.Equal(20, attributes["data"]);
        Assert.Empty(People.Grid().Grid.Rows.First().Attributes);
        // The expected text puts the later-added "color:red" ahead of width and ends each
        // declaration with a semicolon. The second check shows that a semicolon already present is
        // not doubled.
        Assert.Equal("color:red; width:10px;", StyleMapper.Create(s => s.Add("width", "10px")).Add("color:red").Build());
        Assert.Equal("color:red;", new StyleMapper().Add("color:red;").Build());
    }
}
