// Builds a grid over a few records with the query given on the command line (pairs such as
// Name-contains=an sort="Age desc" page=2 rows=2), writes it as JSON and reads it back.
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Tallabex.Grid;
using Tallabex.Grid.Json;

var people = new List<Person>
{
    new("Anna", 34, 1200.5m, new DateTime(1990, 3, 1), true, Team.Red),
    new("Bob", 27, 850m, new DateTime(1997, 7, 12), false, Team.Blue),
    new("Dan", 45, 2100m, new DateTime(1979, 11, 30), true, Team.Blue),
    new("Ivan", 52, 1500.25m, new DateTime(1972, 1, 5), false, Team.Red),
    new("Jane", 19, 300m, new DateTime(2005, 9, 9), true, Team.Green),
};

// Each argument splits at its first '=', so sort=Age desc keeps its whole value and an argument
// without '=' gets an empty value. Repeated keys are grouped, matching case exactly, into one
// StringValues that holds all their values.
var query = args
    .Select(arg => arg.Split('=', 2))
    .GroupBy(pair => pair[0], pair => pair.Length > 1 ? pair[1] : "")
    .ToDictionary(group => group.Key, group => new StringValues(group.ToArray()));

var grid = GridFactory.CreateGrid(people, query);
// The column filters look up IGridFilters in this provider and build the default GridFilters when
// it holds none.
grid.Grid.ServiceProvider = new ServiceCollection().AddGrid().BuildServiceProvider();
grid.Grid.Columns.AddProperty(p => p.Name).Filterable(true).Sortable(true);
grid.Grid.Columns.AddProperty(p => p.Age).Filterable(true).Sortable(true);
grid.Grid.Columns.AddProperty(p => p.Salary).Filterable(true).Sortable(true)
    .UsingFooter(g => g.Source.Sum(p => p.Salary));
grid.Grid.Columns.AddProperty(p => p.Born).Filterable(true).Sortable(true);
grid.Grid.Columns.AddProperty(p => p.Active).Filterable(true).Sortable(true);
grid.Grid.Columns.AddProperty(p => p.Team).Filterable(true).Sortable(true);
// Adds a pager, since none is set. With no rows= key it shows 20 rows, so all five people fit on
// page 1.
grid.ApplyDefaults();
grid.Grid.FooterColumns.Add(new GridTotalColumns<Person>(grid.Grid, row =>
{
    // The label spans two cells, so the sum that follows falls in the third column, Salary.
    row.Add("Total").ColSpan(2);
    row.Add(g => g.Source.Sum(p => p.Salary).ToString());
}));

var json = JsonSerializer.Serialize(grid);
Console.WriteLine(json);

var read = JsonSerializer.Deserialize<IJsonGrid>(json)!;
Console.WriteLine();
Console.WriteLine("Read as IJsonGrid:");
foreach (var row in read.Grid.Rows)
{
    Console.WriteLine(string.Join(", ", read.Grid.Columns.Select(c => $"{c.Name}={c.ValueFor(row)}")));
}

// The typed read gets this converter factory through the options.
var options = new JsonSerializerOptions { Converters = { new HtmlGridTypedJsonConverterFactory() } };
var typed = JsonSerializer.Deserialize<IJsonGrid<Person>>(json, options)!;
Console.WriteLine();
Console.WriteLine("Read as IJsonGrid<Person>:");
foreach (var row in typed.Grid.Rows)
{
    // Person is a record, so this prints its generated text, such as Person { Name = Anna, Age =
    // 34, ... }.
    Console.WriteLine(row.Model);
}

public enum Team
{
    Red,
    Green,
    Blue
}

public record Person(string Name, int Age, decimal Salary, DateTime Born, bool Active, Team Team);
