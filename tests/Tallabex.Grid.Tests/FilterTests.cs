/*
 * Checks how filter conditions in the query string narrow the grid's rows. Keys take the form
 * Column-method=value; a second condition repeats the key, and a Column-op key joins the two. A
 * named grid reads only keys prefixed with its name. The Filtered helper makes every Person
 * property filterable and returns the names left, where an empty entry stands for the fifth row,
 * whose Name is null. Other tests cover filter case, filters set in code, filters registered
 * through dependency injection, the filter registry and the options offered for booleans, enums
 * and column values.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;

namespace Tallabex.Grid.Tests;

public class FilterTests
{
    /// <summary>
    /// Builds a grid from the query, makes nine columns filterable and lets a test add more. It
    /// then returns the names of the rows kept; reading Rows is what applies the filters.
    /// </summary>
    private static string?[] Filtered(string query, Action<IGridColumnsOf<Person>>? columns = null)
    {
        var grid = People.Grid(query).Grid;
        grid.Columns.Add(p => p.Name).Filterable(true);
        grid.Columns.Add(p => p.Age).Filterable(true);
        grid.Columns.Add(p => p.Birth).Filterable(true);
        grid.Columns.Add(p => p.Active).Filterable(true);
        grid.Columns.Add(p => p.Member).Filterable(true);
        grid.Columns.Add(p => p.Color).Filterable(true);
        grid.Columns.Add(p => p.Id).Filterable(true);
        grid.Columns.Add(p => p.Tags).Filterable(true);
        grid.Columns.Add(p => p.Amount).Filterable(true);
        columns?.Invoke(grid.Columns);
        return People.Names(grid);
    }

    /// <summary>
    /// Each case lists the names kept, in source order. "Anna" has no lowercase "an", so contains
    /// is case-sensitive, while the key's own case is not. Two equals conditions keep either match,
    /// and two not-equals conditions drop both names. A value that does not parse, such as "abc"
    /// for Age, is dropped, leaving the other condition or no filter at all. Member-equals with an
    /// empty value keeps the rows whose Member is null. A method the type lacks, such as contains
    /// on Age, filters nothing.
    /// </summary>
    [Theory]
    [InlineData("Name-contains=an", "Dan,Ivan")]
    [InlineData("name-CONTAINS=an", "Dan,Ivan")]
    [InlineData("Name-equals=Bob&Name-equals=Dan", "Bob,Dan")]
    [InlineData("Name-not-equals=Bob&Name-not-equals=Dan", "Anna,Ivan,")]
    [InlineData("Name-starts-with=I", "Ivan")]
    [InlineData("Name-ends-with=n", "Dan,Ivan")]
    [InlineData("Age-greater-than=30&Age-less-than=60&Age-op=and", "Bob,Dan")]
    [InlineData("Age-equals=20&Age-equals=40&Age-op=or", "Anna,Bob")]
    [InlineData("Age-less-than=25&Age-greater-than=50&Age-op=or", "Anna,Dan,")]
    [InlineData("Age-less-than=25&Age-greater-than=50&Age-op=xor", "Anna")]
    [InlineData("Age-equals=abc&Age-equals=40&Age-op=or", "Bob")]
    [InlineData("Age-less-than-or-equal=30&Age-greater-than-or-equal=30&Age-op=and", "Ivan")]
    [InlineData("Age-not-equals=20", "Bob,Dan,Ivan,")]
    [InlineData("Amount-greater-than=10.5", "Anna,Dan")]
    [InlineData("Birth-less-than=1970-01-01", "Dan,")]
    [InlineData("Active-equals=true", "Anna,Dan,")]
    [InlineData("Member-equals=", "Bob,")]
    [InlineData("Color-equals=Red&Color-equals=Green", "Anna,Dan,Ivan")]
    [InlineData("Color-not-equals=Blue", "Anna,Dan,Ivan")]
    [InlineData("Id-equals=6f1c2a54-9c8e-4e0b-8d5a-2f3b1c0d9e7a", "Dan")]
    [InlineData("Tags-contains=x", "Anna,Dan")]
    [InlineData("Age-equals=abc", "Anna,Bob,Dan,Ivan,")]
    [InlineData("Active-equals=maybe", "Anna,Bob,Dan,Ivan,")]
    [InlineData("Age-contains=4", "Anna,Bob,Dan,Ivan,")]
    [InlineData("sort=Name&page=2", "Anna,Bob,Dan,Ivan,")]
    public void The_query_keeps_the_rows_its_conditions_match(string query, string names)
    {
        Assert.Equal(names, string.Join(",", Filtered(query)));
    }

    /// <summary>
    /// The case setting changes both the row text and the query value before they are compared.
    /// With Lower, "A" and "Anna" meet as "a" and "anna"; with Original, "a" stays apart from
    /// "Anna".
    /// </summary>
    [Theory]
    [InlineData(GridFilterCase.Lower, "Name-starts-with=A", "Anna")]
    [InlineData(GridFilterCase.Original, "Name-starts-with=a", "")]
    [InlineData(GridFilterCase.Upper, "Name-equals=anna", "Anna")]
    public void Case_applies_to_the_text_and_the_value(GridFilterCase filterCase, string query, string names)
    {
        var grid = People.Grid(query).Grid;
        grid.Columns.Add(p => p.Name).Filterable(filterCase);

        Assert.Equal(names, string.Join(",", People.Names(grid)));
    }

    [Fact]
    public void A_column_without_filterable_keeps_every_row()
    {
        var grid = People.Grid("Name-contains=an").Grid;
        grid.Columns.Add(p => p.Name);

        // Without Filterable, the contains key is ignored and all five rows remain.
        Assert.Equal(5, grid.Rows.Count());
    }

    [Fact]
    public void A_named_grid_reads_only_its_own_keys()
    {
        // Once the grid is named "people", the unprefixed key is ignored and only
        // "people-Name-equals=Dan" applies.
        var grid = People.Grid("Name-equals=Bob&people-Name-equals=Dan").Grid;
        grid.Name = "people";
        grid.Columns.Add(p => p.Name).Filterable(true);

        Assert.Equal(new[] { "Dan" }, People.Names(grid));
    }

    [Fact]
    public void Set_filters_stand_over_the_query()
    {
        var grid = People.Grid("Name-equals=Bob").Grid;
        var name = grid.Columns.Add(p => p.Name).Filterable(true);
        // Filters set in code take the place of the one read from the query, so Bob drops out and
        // the rows equal to Dan or Ivan remain.
        name.Filter!.First = new StringFilter { Method = "equals", Values = "Dan" };
        name.Filter.Second = new StringFilter { Method = "equals", Values = "Ivan" };
        name.Filter.Operator = "OR";

        Assert.Equal(new[] { "Dan", "Ivan" }, People.Names(grid));
        // When nothing is set in code, First is read from the query; with no query it stays null.
        Assert.Equal("equals", People.Grid("Name-equals=Bob").Grid.Columns.Add(p => p.Name).Filter!.First!.Method);
        Assert.Null(People.Grid().Grid.Columns.Add(p => p.Name).Filter!.First);
    }

    [Fact]
    public void AddGrid_registers_the_filters_a_grid_with_that_provider_uses()
    {
        var provider = new ServiceCollection()
            .AddGrid(f =>
            {
                // The extra method is registered for int, so Age-divisible-by=20 keeps ages 20 and
                // 40.
                f.Register(typeof(int), "divisible-by", typeof(DivisibleFilter));
                f.BooleanTrueOptionText = () => "On";
            })
            .BuildServiceProvider();
        var grid = People.Grid("Age-divisible-by=20").Grid;
        // The grid takes its filter registry from this provider, which is how both the custom
        // method and the replaced option text reach it.
        grid.ServiceProvider = provider;
        grid.Columns.Add(p => p.Age).Filterable(true);
        var active = grid.Columns.Add(p => p.Active);

        Assert.Equal(new[] { "Anna", "Bob" }, People.Names(grid));
        // Options[0] is the blank entry, so the true option with its replaced text sits at index
        // 1. The column is not filterable and still has options.
        Assert.Equal("On", active.Filter!.Options![1].Text);
    }

    [Fact]
    public void Registry_creates_filters_by_type_and_method()
    {
        var filters = new GridFilters();

        // A nullable int resolves like an int. An enum gets the enum filter, and an int array
        // wraps the number filter for its elements.
        Assert.IsType<NumberFilter>(filters.Create(typeof(int?), "less-than", "1"));
        Assert.IsType<EnumFilter>(filters.Create(typeof(Color), "equals", "Red"));
        Assert.IsType<EnumerableFilter<NumberFilter>>(filters.Create(typeof(int[]), "equals", "1"));
        // No filter is registered for object, nor for less-than on strings, so Create returns null
        // in both cases.
        Assert.Null(filters.Create(typeof(object), "equals", "1"));
        Assert.Null(filters.Create(typeof(string), "less-than", "1"));
        var filter = filters.Create(typeof(string), "contains", new StringValues(new[] { "a", "b" }))!;
        // Every value given is kept, two here.
        Assert.Equal(("contains", 2), (filter.Method, filter.Values.Count));

        // After Unregister, the string contains method is gone, and the new object registration is
        // used.
        filters.Unregister(typeof(string), "contains");
        filters.Register(typeof(object), "equals", typeof(StringFilter));

        Assert.Null(filters.Create(typeof(string), "contains", "a"));
        Assert.IsType<StringFilter>(filters.Create(typeof(object), "equals", "1"));
    }

    [Fact]
    public void Options_list_booleans_and_enum_members()
    {
        var grid = People.Grid().Grid;
        var filters = new GridFilters();

        // Each list opens with a blank option. Enum option texts come from the Display attribute
        // where one is set, and a string column has no options.
        Assert.Equal(new[] { ":", "true:Yes", "false:No" }, filters.OptionsFor(grid.Columns.Add(p => p.Member)).Select(o => o.Value + ":" + o.Text));
        Assert.Equal(new[] { ":", "Red:Red", "Blue:Sky blue", "Green:Green" }, filters.OptionsFor(grid.Columns.Add(p => p.Color)).Select(o => o.Value + ":" + o.Text));
        Assert.Empty(filters.OptionsFor(grid.Columns.Add(p => p.Name)));
    }

    [Fact]
    public void Filter_options_from_the_column_values_or_as_given()
    {
        var grid = People.Grid().Grid;
        var team = grid.Columns.Add(p => p.Team).UsingFilterOptions();
        var name = grid.Columns.Add(p => p.Name).UsingFilterOptions(new[] { new Models.SelectListItem { Value = "x" } });

        // Options built from the column values are distinct and sorted with null first: teams B,
        // A, A, B, A give null, A, B. Building them also makes equals the default method.
        Assert.Equal(new[] { null, "A", "B" }, team.Filter!.Options!.Select(o => o.Value));
        Assert.Equal("equals", team.Filter.DefaultMethod);
        Assert.Equal("x", Assert.Single(name.Filter!.Options!).Value);
    }

    /// <summary>
    /// A filter of the caller's own: the numbers the value divides.
    /// </summary>
    public class DivisibleFilter : AGridFilter
    {
        /// <summary>
        /// Reads the query value as an integer n and builds the test expression % n == 0 on the
        /// column's value.
        /// </summary>
        protected override System.Linq.Expressions.Expression Apply(System.Linq.Expressions.Expression expression, string value)
        {
            return System.Linq.Expressions.Expression.Equal(
                System.Linq.Expressions.Expression.Modulo(expression, System.Linq.Expressions.Expression.Constant(int.Parse(value))),
                System.Linq.Expressions.Expression.Constant(0));
        }
    }
}
