// Stand-in for the product's database: SQL Server reached through Dapper.Contrib (see the comment on
// track.application.Interfaces.ICrudService). Tables live in memory and in one JSON file
// (table name -> array of rows); raw SQL is limited to the UPDATE statements the code builds.
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using track.application.Enums;
using track.application.Models;

namespace track.stubs
{
    /// <summary>
    /// Keeps each table as a list of JSON rows in memory. Rows are loaded from one file when the
    /// object is built and written back only by Save. CRUD calls are answered by testing rows
    /// against filters through Match, To and Compare, all under one lock. Unlike a SQL database,
    /// raw SQL is limited: Execute applies only single-table UPDATE statements with quoted literals
    /// and one equality WHERE, and Query never returns rows.
    /// </summary>
    public class JsonDatabase : track.infrastructure.ISqlStore
    {
        // UPDATE <table> SET <col> = '<v>'[, …] WHERE <col> [COLLATE <x>] = '<v>'
        private static readonly Regex UpdateStatement = new Regex(
            @"^UPDATE\s+\[?(?<table>\w+)\]?\s+SET\s+(?:\[?(?<col>\w+)\]?\s*=\s*'(?<val>(?:[^']|'')*)'\s*,?\s*)+" +
            @"WHERE\s+\[?(?<where>\w+)\]?(?:\s+COLLATE\s+\w+)?\s*=\s*'(?<is>(?:[^']|'')*)'$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly string _path;
        private readonly Dictionary<string, List<JObject>> _tables = new(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new object();

        public JsonDatabase(string path)
        {
            _path = path;
            if (!File.Exists(path))
                return;

            // Dates stay strings in the file's tokens, so a string column never turns into a date
            using var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None };
            foreach (var table in JObject.Load(reader).Properties())
                _tables[table.Name] = table.Value.Children<JObject>().ToList();
        }

        public void Save()
        {
            lock (_lock)
            {
                var root = new JObject();
                foreach (var table in _tables.Where(t => t.Value.Count > 0))
                    root[table.Key] = new JArray(table.Value);
                // Unlike a database, Add, Update, Delete and Execute change only memory, and
                // nothing reaches disk until this runs; tables left with no rows are not written
                // to the file.
                File.WriteAllText(_path, root.ToString(Formatting.Indented));
            }
        }

        #region ICrudService

        public IEnumerable<T> GetAll<T>() where T : class => Select<T>(null, null);

        public IEnumerable<T> GetAll<T>(params CrudOrderBy[] orderBy) where T : class => Select<T>(null, orderBy);

        public T Get<T>(object id) where T : class
        {
            var key = KeyOf(typeof(T));
            return key == null ? null : Select<T>(new[] { CrudFilter.Equal(key.Name, id) }, null).FirstOrDefault();
        }

        public bool Add<T>(T entity) where T : class
        {
            // The database default of a uniqueidentifier key
            var key = KeyOf(typeof(T));
            if (key?.PropertyType == typeof(Guid) && (Guid)key.GetValue(entity) == Guid.Empty)
                key.SetValue(entity, Guid.NewGuid());
            // ... and of a createdAt column
            var createdAt = typeof(T).GetProperty("CreatedAt");
            if (createdAt?.PropertyType == typeof(DateTime?) && createdAt.GetValue(entity) == null)
                createdAt.SetValue(entity, DateTime.Now);

            lock (_lock)
            {
                var rows = Rows(typeof(T));
                // In this stub a duplicate key throws InvalidOperationException, where SQL
                // Server's client throws a SqlException.
                if (key != null && rows.Any(r => Match(r, typeof(T), CrudFilter.Equal(key.Name, key.GetValue(entity)))))
                    throw new InvalidOperationException($"Violation of PRIMARY KEY constraint: {TableOf(typeof(T))} {key.GetValue(entity)}");
                rows.Add(JObject.FromObject(entity));
                return true;
            }
        }

        public bool Update<T>(T entity) where T : class
        {
            var key = KeyOf(typeof(T));
            if (key == null)
                return false;

            lock (_lock)
            {
                var row = Rows(typeof(T)).FirstOrDefault(r => Match(r, typeof(T), CrudFilter.Equal(key.Name, key.GetValue(entity))));
                if (row == null)
                    return false;

                // Like an UPDATE: the entity's columns are written, the row's other columns stay
                foreach (var property in JObject.FromObject(entity).Properties())
                    SetColumn(row, property.Name, property.Value);
                return true;
            }
        }

        public bool Delete<T>(Guid id) where T : class
        {
            var key = KeyOf(typeof(T));
            return key != null && Remove<T>(new[] { CrudFilter.Equal(key.Name, id) });
        }

        public bool DeleteByColumn<T>(object value, string columnName) where T : class =>
            Remove<T>(new[] { CrudFilter.Equal(columnName, value) });

        public bool DeleteByColumns<T>(Dictionary<string, object> conditions) where T : class =>
            Remove<T>(conditions.Select(c => CrudFilter.Equal(c.Key, c.Value)));

        public List<T> GetByColumn<T>(object value, string columnName) where T : class =>
            GetByColumn<T>(value, columnName, null);

        public List<T> GetByColumn<T>(object value, string columnName, params CrudOrderBy[] orderBy) where T : class =>
            Select<T>(new[] { CrudFilter.Equal(columnName, value) }, orderBy);

        public List<T> GetByColumns<T>(Dictionary<string, object> conditions) where T : class =>
            GetByColumns<T>(conditions, null);

        public List<T> GetByColumns<T>(Dictionary<string, object> conditions, params CrudOrderBy[] orderBy) where T : class =>
            Select<T>(conditions.Select(c => CrudFilter.Equal(c.Key, c.Value)), orderBy);

        public List<T> GetByFilter<T>(CrudFilter filter) where T : class => Select<T>(new[] { filter }, null);

        public List<T> GetByFilter<T>(CrudFilter filter, params CrudOrderBy[] orderBy) where T : class =>
            Select<T>(new[] { filter }, orderBy);

        public List<T> GetByFilters<T>(IEnumerable<CrudFilter> filters) where T : class => Select<T>(filters, null);

        public List<T> GetByFilters<T>(IEnumerable<CrudFilter> filters, params CrudOrderBy[] orderBy) where T : class =>
            Select<T>(filters, orderBy);

        public List<T> GetByFilters<T>(params CrudFilter[] filters) where T : class => Select<T>(filters, null);

        #endregion

        #region Raw SQL

        public int Execute(string sql)
        {
            var changed = 0;
            lock (_lock)
            {
                // Statements end at a ';' outside quotes
                foreach (Match statement in Regex.Matches(sql ?? "", @"(?:[^;']|'(?:[^']|'')*')+"))
                {
                    // A SET DATEFORMAT line starts the batch without a ';': the statement after it still runs
                    var text = Regex.Replace(statement.Value.Trim(), @"^SET\s+DATEFORMAT\s+\w+\s*", "", RegexOptions.IgnoreCase);
                    if (text.Length == 0)
                        continue;

                    var update = UpdateStatement.Match(text);
                    // Any statement not in this UPDATE form, such as an INSERT or a DELETE, is
                    // only reported on stderr and skipped, where a database would run it.
                    if (!update.Success)
                    {
                        Console.Error.WriteLine($"JsonDatabase: statement not applied: {Start(text)}");
                        continue;
                    }

                    var wanted = Unquote(update.Groups["is"].Value);
                    // An unknown table is skipped silently, where SQL Server fails with an invalid
                    // object name.
                    if (!_tables.TryGetValue(update.Groups["table"].Value, out var rows))
                        continue;
                    // The WHERE value is compared as text without regard to case, whatever
                    // collation the COLLATE clause names.
                    foreach (var row in rows.Where(r => string.Equals(Text(r.GetValue(update.Groups["where"].Value, StringComparison.OrdinalIgnoreCase)), wanted, StringComparison.OrdinalIgnoreCase)))
                    {
                        // A column the row lacks is added to it, as it is in the table
                        for (var i = 0; i < update.Groups["col"].Captures.Count; i++)
                        {
                            var column = update.Groups["col"].Captures[i].Value;
                            var value = Unquote(update.Groups["val"].Captures[i].Value);
                            SetColumn(row, column, Literal(row.GetValue(column, StringComparison.OrdinalIgnoreCase), value));
                        }
                        changed++;
                    }
                }
            }
            return changed;
        }

        public IEnumerable<T> Query<T>(string sql, object parameters = null) where T : class
        {
            // No SQL is run by this stub: every call logs the start of the statement and yields no
            // rows.
            Console.Error.WriteLine($"JsonDatabase: no T-SQL engine, no rows for: {Start(sql)}");
            return Enumerable.Empty<T>();
        }

        #endregion

        #region Rows

        private static string TableOf(Type type) => type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;

        private static PropertyInfo KeyOf(Type type) => type.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute)));

        private static PropertyInfo PropertyOf(Type type, string column) =>
            type.GetProperty(column, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

        private List<JObject> Rows(Type type)
        {
            var table = TableOf(type);
            if (!_tables.TryGetValue(table, out var rows))
                _tables[table] = rows = new List<JObject>();
            return rows;
        }

        private List<T> Select<T>(IEnumerable<CrudFilter> filters, CrudOrderBy[] orderBy) where T : class
        {
            lock (_lock)
            {
                var rows = Rows(typeof(T)).Where(r => filters?.All(f => Match(r, typeof(T), f)) ?? true);
                IOrderedEnumerable<JObject> sorted = null;
                var comparer = Comparer<object>.Create(Compare);
                foreach (var order in orderBy ?? Array.Empty<CrudOrderBy>())
                {
                    Func<JObject, object> key = r => Value(r, typeof(T), order.ColumnName);
                    sorted = sorted == null
                        ? (order.Descending ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer))
                        : (order.Descending ? sorted.ThenByDescending(key, comparer) : sorted.ThenBy(key, comparer));
                }
                // Fresh copies: a change counts only after Update
                return (sorted ?? rows).Select(r => r.ToObject<T>()).ToList();
            }
        }

        private bool Remove<T>(IEnumerable<CrudFilter> filters) where T : class
        {
            lock (_lock)
                return Rows(typeof(T)).RemoveAll(r => filters.All(f => Match(r, typeof(T), f))) > 0;
        }

        private static void SetColumn(JObject row, string column, JToken value)
        {
            var property = row.Property(column, StringComparison.OrdinalIgnoreCase);
            if (property != null)
                property.Value = value;
            else
                row.Add(column, value);
        }

        #endregion

        #region Values

        // The row's value of a column, as the entity's property type; a missing column is NULL
        private static object Value(JObject row, Type type, string column)
        {
            var token = row.GetValue(column, StringComparison.OrdinalIgnoreCase);
            if (token == null || token.Type == JTokenType.Null)
                return null;
            var property = PropertyOf(type, column);
            return property != null ? token.ToObject(property.PropertyType) : (token as JValue)?.Value ?? token.ToString();
        }

        private static bool Match(JObject row, Type type, CrudFilter filter)
        {
            var value = Value(row, type, filter.ColumnName);
            var columnType = PropertyOf(type, filter.ColumnName)?.PropertyType ?? value?.GetType() ?? typeof(object);
            bool Is(object other, Func<int, bool> test) =>
                value != null && other != null && test(Compare(value, To(other, columnType)));

            switch (filter.Operator)
            {
                case FilterOperator.Equal:
                    return filter.Value == null ? value == null : Is(filter.Value, c => c == 0);
                case FilterOperator.Like:
                    // In this stub LIKE knows only % and _; bracket ranges are escaped, so they
                    // match as literal characters.
                    return value != null && filter.Value != null && Regex.IsMatch(Text(value),
                        "^" + Regex.Escape(filter.Value.ToString()).Replace("%", ".*").Replace("_", ".") + "$",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                case FilterOperator.In:
                    return (filter.Values ?? Enumerable.Empty<object>()).Any(v => Is(v, c => c == 0));
                case FilterOperator.Between:
                    var range = filter.Values?.ToList();
                    return range?.Count == 2 && Is(range[0], c => c >= 0) && Is(range[1], c => c <= 0);
                case FilterOperator.GreaterThan:
                    return Is(filter.Value, c => c > 0);
                case FilterOperator.GreaterThanOrEqual:
                    return Is(filter.Value, c => c >= 0);
                case FilterOperator.LessThan:
                    return Is(filter.Value, c => c < 0);
                case FilterOperator.LessThanOrEqual:
                    return Is(filter.Value, c => c <= 0);
                case FilterOperator.IsNull:
                    return value == null;
                case FilterOperator.IsNotNull:
                    return value != null;
                default:
                    throw new NotSupportedException($"FilterOperator {filter.Operator}");
            }
        }

        // A filter value converted to the column's type, as SQL Server converts it
        private static object To(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value) || (IsNumber(value) && IsNumber(type)))
                return value;

            var text = Text(value);
            if (type == typeof(string)) return text;
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsEnum) return value is string ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
            if (type == typeof(bool)) return value is string ? text == "1" || (text != "0" && bool.Parse(text)) : Convert.ToDecimal(value) != 0;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // NULL first, strings case-insensitive (a CI collation), numbers across their types
        private static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (a is string x && b is string y)
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            if (IsNumber(a) && IsNumber(b))
                return a is double || a is float || b is double || b is float
                    ? Convert.ToDouble(a).CompareTo(Convert.ToDouble(b))
                    : Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
            return Comparer.Default.Compare(a, b);
        }

        private static bool IsNumber(object value) => value != null && !(value is Enum) && IsNumber(value.GetType());

        private static bool IsNumber(Type type) =>
            !type.IsEnum && Type.GetTypeCode(type) >= TypeCode.SByte && Type.GetTypeCode(type) <= TypeCode.Decimal;

        private static string Text(object value) => value switch
        {
            null => null,
            JValue token => Text(token.Value),
            IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        private static string Unquote(string literal) => literal.Replace("''", "'");

        // A literal of UPDATE … SET, stored as the type the row's column already has
        private static JToken Literal(JToken current, string text)
        {
            switch (current?.Type)
            {
                case JTokenType.Boolean:
                    return new JValue(text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase));
                case JTokenType.Integer:
                    return new JValue(long.Parse(text, CultureInfo.InvariantCulture));
                case JTokenType.Float:
                    return new JValue(double.Parse(text, CultureInfo.InvariantCulture));
                default:
                    return new JValue(text);
            }
        }

        private static string Start(string sql)
        {
            var text = Regex.Replace(sql ?? "", @"\s+", " ").Trim();
            return text.Length <= 100 ? text : text.Substring(0, 100) + "…";
        }

        #endregion
    }
}
