/*
 * Checks sorting by the sort key and paging by rows and page, both alone and together with
 * filters. It also covers the pager's defaults and display window, a local pager, manual mode, an
 * empty grid and GridQuery.IsOrdered. Sortable makes Name and Age sortable and filterable and Team
 * only sortable, leaving Amount with neither, so keys that name Amount are ignored.
 */
namespace Tallabex.Grid.Tests;

public class SortPagerTests
{
    private static JsonGrid<Person> Sortable(string query)
    {
        var grid = People.Grid(query);
        grid.Grid.Columns.Add(p => p.Name).Sortable(true).Filterable(true);
        grid.Grid.Columns.Add(p => p.Age).Sortable(true).Filterable(true);
        grid.Grid.Columns.Add(p => p.Team).Sortable(true);
        grid.Grid.Columns.Add(p => p.Amount);
        return grid;
    }

    /// <summary>
    /// Sort keys are comma-separated, each optionally followed by asc or desc in any case. A null
    /// Name sorts first ascending and last descending. Team then Age gives team A (ages 40, 55, 65)
    /// before team B (ages 20, 30). Amount and Nobody are skipped, so only the Age part applies,
    /// and no key at all keeps source order.
    /// </summary>
    [Theory]
    [InlineData("sort=Age desc", ",Dan,Bob,Ivan,Anna")]
    [InlineData("sort=Name", ",Anna,Bob,Dan,Ivan")]
    [InlineData("sort=name ASC", ",Anna,Bob,Dan,Ivan")]
    [InlineData("sort=Team,Age", "Bob,Dan,,Anna,Ivan")]
    [InlineData("sort=Team desc,Name desc", "Ivan,Anna,Dan,Bob,")]
    [InlineData("sort=Amount desc,Age", "Anna,Ivan,Bob,Dan,")]
    [InlineData("sort=Nobody,Age desc", ",Dan,Bob,Ivan,Anna")]
    [InlineData("", "Anna,Bob,Dan,Ivan,")]
    public void The_query_sorts_the_rows_by_sortable_columns(string query, string names)
    {
        Assert.Equal(names, string.Join(",", People.Names(Sortable(query).Grid)));
    }

    [Fact]
    public void Columns_know_their_sort_position_and_order()
    {
        var grid = Sortable("people-sort=Team,Age desc").Grid;
        grid.Name = "people";
        var columns = grid.Columns;

        // In "Team,Age desc", Age is the second key, index 1, and Team the first, ascending.
        Assert.Equal(((int?)1, (GridSortOrder?)GridSortOrder.Desc), (columns[1].Sort!.Index, columns[1].Sort!.Order));
        Assert.Equal(((int?)0, (GridSortOrder?)GridSortOrder.Asc), (columns[2].Sort!.Index, columns[2].Sort!.Order));
        // Name is sortable but absent from the key, so its Index is null. Amount is not sortable
        // and has no sort entry.
        Assert.Null(columns[0].Sort!.Index);
        Assert.Null(grid.Sort[columns[3]]);
    }

    /// <summary>
    /// Five rows at two per page make three pages. Page 0 and a non-number fall back to page 1, and
    /// rows=0 shows every row.
    /// </summary>
    [Theory]
    [InlineData("rows=2&page=2", "Dan,Ivan", 2)]
    [InlineData("rows=2&page=9", "", 3)]
    [InlineData("rows=2&page=0", "Anna,Bob", 1)]
    [InlineData("rows=2&page=x", "Anna,Bob", 1)]
    [InlineData("rows=0", "Anna,Bob,Dan,Ivan,", 1)]
    public void ApplyDefaults_pages_the_rows_by_the_query(string query, string names, int page)
    {
        var grid = Sortable(query).ApplyDefaults().Grid;

        Assert.Equal(names, string.Join(",", People.Names(grid)));
        Assert.Equal((5, page), (grid.Pager.TotalRows, grid.Pager.CurrentPage));
    }

    [Fact]
    public void Filter_sort_and_page_work_together()
    {
        // Age over 25 leaves four rows; descending they are 65, 55, 40 and 30, so page 2 of size 2
        // holds Bob and Ivan.
        var grid = Sortable("Age-greater-than=25&sort=Age desc&rows=2&page=2").ApplyDefaults().Grid;

        Assert.Equal(new[] { "Bob", "Ivan" }, People.Names(grid));
        Assert.Equal((4, 2), (grid.Pager.TotalRows, grid.Pager.TotalPages));
    }

    [Fact]
    public void Pager_defaults_and_counts()
    {
        var grid = People.Grid().ApplyDefaults().Grid;
        var pager = grid.Pager;

        Assert.Equal((1, 20, 5), (pager.CurrentPage, pager.RowsPerPage, pager.PagesToDisplay));
        Assert.Empty(pager.PageSizes!);
        Assert.Equal(5, grid.Rows.Count());
        Assert.Equal((5, 1), (pager.TotalRows, pager.TotalPages));
        // ApplyDefaults registers its pager as a processor, and applying the defaults again reuses
        // that same pager.
        Assert.Same(pager, grid.Processors.OfType<IGridPager<Person>>().Single());
        Assert.Same(pager, new JsonGrid<Person>(grid).ApplyDefaults().Grid.Pager);
    }

    /// <summary>
    /// With 100 rows at 10 per page there are 10 pages, and the figures fit a five-page window
    /// centred on the current page. Page 6 starts the window at 4, while near the ends it is
    /// clamped: page 1 starts at 1, and pages 9 and 10 start at 6.
    /// </summary>
    [Theory]
    [InlineData(6, 4)]
    [InlineData(1, 1)]
    [InlineData(10, 6)]
    [InlineData(9, 6)]
    public void First_display_page_centres_on_the_current_page(int page, int first)
    {
        var pager = new GridPager<Person>(People.Grid().Grid) { TotalRows = 100, RowsPerPage = 10, CurrentPage = page };

        Assert.Equal(first, pager.FirstDisplayPage);
    }

    [Fact]
    public void Local_pager_counts_but_keeps_all_rows_in_order()
    {
        var grid = Sortable("sort=Age").Grid;
        // It is added to Processors too, as ApplyDefaults does for its own pager.
        grid.Pager = new LocalGridPager<Person>(grid);
        grid.Processors.Add(grid.Pager);

        Assert.Equal(new[] { "Anna", "Ivan", "Bob", "Dan", null }, People.Names(grid));
        // It counts all five rows but reports no pages, and it leaves every row in place, sorted
        // by age.
        Assert.Equal((5, 0), (grid.Pager.TotalRows, grid.Pager.TotalPages));
    }

    [Fact]
    public void Manual_mode_runs_no_filter_sort_or_pager()
    {
        var grid = Sortable("Name-contains=an&sort=Age desc&rows=1").ApplyDefaults().Grid;
        // Set after the query and the defaults, Manual keeps all five rows despite the filter, the
        // sort and the one-row page.
        grid.Mode = GridProcessingMode.Manual;

        Assert.Equal(5, grid.Rows.Count());
    }

    [Fact]
    public void CreateEmptyGrid_has_a_pager_and_no_rows()
    {
        var grid = GridFactory.CreateEmptyGrid<Person>().Grid;

        Assert.Empty(grid.Rows);
        Assert.Equal(0, grid.Pager.TotalRows);
    }

    [Fact]
    public void IsOrdered_looks_along_the_query()
    {
        var people = People.All().AsQueryable();

        // A query with only Where is not ordered, while an OrderBy counts even when a Where
        // follows it.
        Assert.False(GridQuery.IsOrdered(people.Where(p => p.Age > 1)));
        Assert.True(GridQuery.IsOrdered(people.OrderBy(p => p.Age).Where(p => p.Age > 1)));
        Assert.True(GridQuery.IsOrdered(people.OrderBy(p => p.Age).ThenByDescending(p => p.Name)));
    }
}
