using System.Linq.Expressions;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;

namespace Tallabex.Grid
{
    /// <summary>
    /// A grid column over one value of the row model. It also runs as a processor that applies
    /// its filter to the rows.
    /// </summary>
    public class GridColumn<T, TValue> : IGridColumn<T, TValue> where T : class
    {
        private Expression<Func<T, TValue>>? expression;

        private Func<T, TValue>? CompiledExpression { get; set; }

        [JsonIgnore]
        public IGrid<T> Grid { get; }

        public Expression<Func<T, TValue>>? Expression
        {
            get => expression;
            set
            {
                expression = value;
                // Compiled once here, so reading a cell does not compile the expression again.
                CompiledExpression = value?.Compile();
            }
        }

        public Func<T, int, object>? RenderValue { get; set; }

        public string? Name { get; set; }

        public object? Title { get; set; }

        public string? Format { get; set; }

        public bool IsHidden { get; set; }

        public bool IsEncoded { get; set; }

        public ClassMapper CssClasses { get; }

        public StyleMapper HtmlStyles { get; }

        public GridAttributes Attributes { get; set; }

        public int StartColumnIndex { get; set; }

        public int EndColumnIndex { get; set; }

        public GridProcessorType ProcessorType { get; set; }

        public IGridColumnSort<T, TValue>? Sort { get; set; }

        public IGridColumnFilter<T, TValue>? Filter { get; set; }

        public Func<IGrid<T>, object>? FooterValue { get; set; }

        public Func<IGrid<T>, object>? HeaderValue { get; set; }

        public Func<T, int, string>? HtmlStylesValue { get; set; }

        public Func<T, int, string>? CssClassesValue { get; set; }

        public bool HasHeader => HeaderValue != null;

        public bool HasFooter => FooterValue != null;

        IGridColumnSort<T>? IGridColumn<T>.Sort => Sort;

        IGridColumnFilter<T>? IGridColumn<T>.Filter => Filter;

        IGridColumnSort? IGridColumn.Sort => Sort;

        IGridColumnFilter? IGridColumn.Filter => Filter;

        public GridColumn(IGrid<T> grid, Expression<Func<T, TValue>> expression)
        {
            Grid = grid;
            Expression = expression;
            // The member the expression reads, so p => p.Age is named "Age". Empty when it reads
            // none, because the JSON writer uses the name as a property name.
            Name = (expression.Body as MemberExpression)?.Member.Name ?? "";
            IsEncoded = true;
            CssClasses = new ClassMapper();
            HtmlStyles = new StyleMapper();
            Attributes = new GridAttributes();
            ProcessorType = GridProcessorType.Pre;
            Sort = new GridColumnSort<T, TValue>(this);
            Filter = new GridColumnFilter<T, TValue>(this);
        }

        public IQueryable<T> Process(IQueryable<T> items)
        {
            return Filter!.Apply(items);
        }

        public object? ColumnValueFor(IGridRow<object> row)
        {
            try
            {
                // A rendered value stands over the expression.
                return RenderValue != null
                    ? RenderValue((T)row.Model, row.Index)
                    : CompiledExpression!((T)row.Model);
            }
            catch (NullReferenceException)
            {
                // As in GridTotalColumn, a null inside the expression gives null.
                return default;
            }
        }

        public object? ValueFor(IGridRow<object> row)
        {
            var value = ColumnValueFor(row);

            if (Format != null)
            {
                value = string.Format(Format, value);
            }

            // Only text is encoded, so numbers, dates and booleans keep their type.
            return IsEncoded && value is string text ? HtmlEncoder.Default.Encode(text) : value;
        }

        public object? ColumnHeaderValue()
        {
            return HeaderValue?.Invoke(Grid);
        }

        public object? ColumnFooterValue()
        {
            return FooterValue?.Invoke(Grid);
        }

        public string? ColumnCssValueFor(IGridRow<object> row)
        {
            return CssClassesValue?.Invoke((T)row.Model, row.Index);
        }

        public string? ColumnStyleValueFor(IGridRow<object> row)
        {
            return HtmlStylesValue?.Invoke((T)row.Model, row.Index);
        }
    }
}
