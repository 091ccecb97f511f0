/*
 * Provides the shared test data: a Color enum with one Display name, a Person model with a
 * property of each kind the grid filters and formats, and five people. Grid turns a query string
 * into the dictionary that GridFactory.CreateGrid takes, and Names reads a grid's rows back as
 * names.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Primitives;

namespace Tallabex.Grid.Tests;

public enum Color
{
    Red,
    [Display(Name = "Sky blue")]
    Blue,
    Green
}

public class Person
{
    public string? Name { get; set; }
    public int Age { get; set; }
    public decimal Amount { get; set; }
    public double Ratio { get; set; }
    public DateTime Birth { get; set; }
    public bool Active { get; set; }
    public bool? Member { get; set; }
    public Color Color { get; set; }
    public Guid Id { get; set; }
    public string? Team { get; set; }
    public List<string> Tags { get; set; } = new();
}

/// <summary>
/// Five people, and a grid over them made as a caller makes it.
/// </summary>
public static class People
{
    /// <summary>
    /// Fixed so a test can filter on a known Id; every other person gets a new Guid on each call.
    /// </summary>
    public static readonly Guid DanId = Guid.Parse("6f1c2a54-9c8e-4e0b-8d5a-2f3b1c0d9e7a");

    /// <summary>
    /// Builds new objects on each call, so a test may rename people without touching other tests.
    /// The fifth person's Name is null, which the tests show as an empty entry.
    /// </summary>
    public static List<Person> All() => new()
    {
        new() { Name = "Anna", Age = 20, Amount = 12.5m, Ratio = 1234.5, Birth = new DateTime(2004, 5, 1), Active = true, Member = true, Color = Color.Red, Id = Guid.NewGuid(), Team = "B", Tags = { "x", "y" } },
        new() { Name = "Bob", Age = 40, Amount = 7m, Ratio = 0.25, Birth = new DateTime(1984, 2, 3), Active = false, Member = null, Color = Color.Blue, Id = Guid.NewGuid(), Team = "A", Tags = { "y" } },
        new() { Name = "Dan", Age = 55, Amount = 100m, Ratio = 2, Birth = new DateTime(1969, 8, 9), Active = true, Member = false, Color = Color.Green, Id = DanId, Team = "A", Tags = { "x" } },
        new() { Name = "Ivan", Age = 30, Amount = 3.25m, Ratio = 3, Birth = new DateTime(1994, 1, 1), Active = false, Member = true, Color = Color.Red, Id = Guid.NewGuid(), Team = "B" },
        new() { Name = null, Age = 65, Amount = 0m, Ratio = 4, Birth = new DateTime(1959, 12, 31), Active = true, Member = null, Color = Color.Blue, Id = Guid.NewGuid(), Team = "A" },
    };

    public static JsonGrid<Person> Grid(string query = "", IEnumerable<Person>? source = null)
    {
        // Splits on '&', then only on the first '=', so a value may itself contain '='. Repeated
        // keys gather into one StringValues, as in Name-equals=Bob&Name-equals=Dan. Values are not
        // URL-decoded, so "sort=Age desc" keeps its space.
        var pairs = query
            .Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(pair => pair.Split('=', 2))
            .GroupBy(pair => pair[0], pair => pair[1])
            .ToDictionary(group => group.Key, group => new StringValues(group.ToArray()));
        return GridFactory.CreateGrid(source ?? All(), pairs);
    }

    /// <summary>
    /// Casts each row's model to Person, so it works only on grids of Person.
    /// </summary>
    public static string?[] Names(IGrid grid) => grid.Rows.Select(row => ((Person)row.Model).Name).ToArray();
}
