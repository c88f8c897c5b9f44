/*
 * Describes query conditions and sort order as plain data. A CrudFilter pairs a column name with a
 * FilterOperator and an operand, and a CrudOrderBy pairs a column with a direction. Which operand
 * field is filled depends on the operator: Equal, Like and the four comparison factories set
 * Value, In and Between set Values, and IsNull and IsNotNull set neither. Nothing here evaluates a
 * filter, so code that reads one has to pick Value or Values from Operator.
 */
using track.application.Enums;

namespace track.application.Models
{
    public class CrudFilter
    {
        public string ColumnName { get; set; } = string.Empty;
        public FilterOperator Operator { get; set; }
        public object? Value { get; set; }
        public IEnumerable<object>? Values { get; set; }

        /// <summary>
        /// Equal is the only single-value factory whose value parameter is nullable, so a null is
        /// stored in Value as it is.
        /// </summary>
        public static CrudFilter Equal(string column, object? value) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.Equal,
            Value = value
        };

        public static CrudFilter Like(string column, string pattern) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.Like,
            Value = pattern
        };

        public static CrudFilter In(string column, IEnumerable<object> values) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.In,
            Values = values
        };

        /// <summary>
        /// This overload accepts a typed sequence such as a List&lt;int&gt;. Cast&lt;object&gt; is
        /// lazy and boxes value types, so the source is only enumerated when Values is read. A null
        /// source gives a null Values rather than an exception.
        /// </summary>
        public static CrudFilter In<T>(string column, IEnumerable<T> values) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.In,
            Values = values?.Cast<object>()
        };

        /// <summary>
        /// The bounds are stored in order as a two-element array, so Between("Date", a, b) gives
        /// Values = [a, b] with the lower bound at index 0.
        /// </summary>
        public static CrudFilter Between(string column, object from, object to) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.Between,
            Values = new[] { from, to }
        };

        public static CrudFilter GreaterThan(string column, object value) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.GreaterThan,
            Value = value
        };

        public static CrudFilter GreaterThanOrEqual(string column, object value) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.GreaterThanOrEqual,
            Value = value
        };

        public static CrudFilter LessThan(string column, object value) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.LessThan,
            Value = value
        };

        public static CrudFilter LessThanOrEqual(string column, object value) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.LessThanOrEqual,
            Value = value
        };

        /// <summary>
        /// No operand is needed, so Value and Values are both left null. IsNotNull below does the
        /// same.
        /// </summary>
        public static CrudFilter IsNull(string column) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.IsNull
        };

        public static CrudFilter IsNotNull(string column) => new CrudFilter
        {
            ColumnName = column,
            Operator = FilterOperator.IsNotNull
        };
    }

    public class CrudOrderBy
    {
        /// <summary>
        /// Nome da coluna
        /// </summary>
        public string? ColumnName { get; set; }

        public bool Descending { get; set; }

        /// <summary>
        /// A CrudOrderBy built without a factory is also ascending, because Descending defaults to
        /// false.
        /// </summary>
        public static CrudOrderBy Ascending(string column) =>
            new CrudOrderBy { ColumnName = column, Descending = false };

        public static CrudOrderBy Desc(string column) =>
            new CrudOrderBy { ColumnName = column, Descending = true };
    }
}
