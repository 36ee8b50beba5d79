// Stand-in for FreeSql (not served by the package registry), with only the members that
// DORVOLIO.FreeRes calls. LINQ translation and SQL execution are handed on to linq2db over
// Microsoft.Data.Sqlite: the data type SqlServer is served by the SQLite database file that the
// connection string names, and the T-SQL-only forms of the project's own SQL are rewritten first.
using FreeSql.DataAnnotations;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.SQLite;
using LinqToDB.Linq;
using LinqToDB.Mapping;
using LinqToDB.Metadata;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ColumnAttribute = FreeSql.DataAnnotations.ColumnAttribute;
using TableAttribute = FreeSql.DataAnnotations.TableAttribute;

namespace FreeSql
{
    public enum DataType { SqlServer }

    public class FreeSqlBuilder
    {
        private string _connectionString;

        /// <summary>
        /// The dataType argument is ignored, so every data type opens SQLite, unlike FreeSql, which
        /// chooses the database provider from it.
        /// </summary>
        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString)
        {
            _connectionString = connectionString;
            return this;
        }

        public IFreeSql Build() => new FreeSqlSqlite(_connectionString);
    }

    public interface IFreeSql
    {
        SelectQuery<T> Select<T>() where T : class;
        InsertCommand<T> Insert<T>() where T : class;
        UpdateCommand<T> Update<T>() where T : class;
        DeleteCommand<T> Delete<T>() where T : class;
        AdoCommands Ado { get; }
        CodeFirstSync CodeFirst { get; }
    }

    public class FreeSqlSqlite : IFreeSql
    {
        private readonly DataOptions _options;

        public FreeSqlSqlite(string connectionString)
        {
            var schema = new MappingSchema();
            schema.AddMetadataReader(new FreeSqlMetadataReader());
            // FreeSql compares as plain SQL does: a.X != "" does not match a null X.
            _options = new DataOptions().UseSQLite(connectionString, SQLiteProvider.Microsoft, null)
                .UseMappingSchema(schema).UseCompareNulls(CompareNulls.LikeSql);
            Ado = new AdoCommands(_options);
            CodeFirst = new CodeFirstSync(_options);
        }

        public SelectQuery<T> Select<T>() where T : class => new SelectQuery<T>(new DataConnection(_options));
        public InsertCommand<T> Insert<T>() where T : class => new InsertCommand<T>(_options);
        public UpdateCommand<T> Update<T>() where T : class => new UpdateCommand<T>(_options);
        public DeleteCommand<T> Delete<T>() where T : class => new DeleteCommand<T>(_options);
        public AdoCommands Ado { get; }
        public CodeFirstSync CodeFirst { get; }
    }

    public class SelectQuery<T> where T : class
    {
        private readonly DataConnection _db;
        private IQueryable<T> _query;
        // FreeSql appends sort keys: OrderBy(a).OrderBy(b) is ORDER BY a, b.
        private readonly List<Func<IQueryable<T>, bool, IQueryable<T>>> _orders = new();
        private int? _limit;

        internal SelectQuery(DataConnection db)
        {
            _db = db;
            _query = db.GetTable<T>();
        }

        public SelectQuery<T> Where(Expression<Func<T, bool>> exp)
        {
            _query = _query.Where(exp);
            return this;
        }

        public SelectQuery<T> WhereIf(bool condition, Expression<Func<T, bool>> exp) => condition ? Where(exp) : this;

        public SelectQuery<T> WhereIf(bool condition, string sql)
        {
            if (!condition) return this;
            var expr = typeof(Sql).GetMethods().Single(m => m.Name == nameof(Sql.Expr) && m.GetParameters()[0].ParameterType == typeof(RawSqlString));
            var raw = Expression.Call(expr.MakeGenericMethod(typeof(bool)), Expression.Constant((RawSqlString)sql), Expression.Constant(Array.Empty<object>()));
            return Where(Expression.Lambda<Func<T, bool>>(raw, Expression.Parameter(typeof(T), "a")));
        }

        public SelectQuery<T> Include<TNavigate>(Expression<Func<T, TNavigate>> navigateSelector) where TNavigate : class
        {
            _query = _query.LoadWith(navigateSelector);
            return this;
        }

        public SelectQuery<T> OrderBy<TMember>(Expression<Func<T, TMember>> column) => Order(column, false);

        public SelectQuery<T> OrderByDescending<TMember>(Expression<Func<T, TMember>> column) => Order(column, true);

        public SelectQuery<T> OrderByIf<TMember>(bool condition, Expression<Func<T, TMember>> column) => condition ? Order(column, false) : this;

        private SelectQuery<T> Order<TMember>(Expression<Func<T, TMember>> column, bool descending)
        {
            _orders.Add((q, first) => first
                ? (descending ? q.OrderByDescending(column) : q.OrderBy(column))
                : (descending ? ((IOrderedQueryable<T>)q).ThenByDescending(column) : ((IOrderedQueryable<T>)q).ThenBy(column)));
            return this;
        }

        public SelectQuery<T> Take(int limit)
        {
            _limit = limit;
            return this;
        }

        public SelectQuery<T> Limit(int limit) => Take(limit);

        private IQueryable<T> Query()
        {
            var q = _query;
            for (var i = 0; i < _orders.Count; i++) q = _orders[i](q, i == 0);
            return _limit.HasValue ? q.Take(_limit.Value) : q;
        }

        private TResult Run<TResult>(Func<IQueryable<T>, TResult> run)
        {
            try { return run(Query()); }
            finally { _db.Dispose(); }
        }

        public List<T> ToList() => Run(q => q.ToList());

        /// <summary>A new Dto also gets every settable member that the entity has as a column under the same name.</summary>
        public List<TReturn> ToList<TReturn>(Expression<Func<T, TReturn>> select) => Run(q => q.Select(FillDto(select)).ToList());

        public T First() => Run(q => q.FirstOrDefault());

        public long Count() => Run(q => q.LongCount());

        public TMember Max<TMember>(Expression<Func<T, TMember>> column) => Run(q => q.OrderByDescending(column).Select(column).FirstOrDefault());

        public GroupingQuery<TKey, T> GroupBy<TKey>(Expression<Func<T, TKey>> exp) => new GroupingQuery<TKey, T>(_db, Query().GroupBy(exp));

        private Expression<Func<T, TReturn>> FillDto<TReturn>(Expression<Func<T, TReturn>> select)
        {
            var init = select.Body as MemberInitExpression;
            var ctor = init?.NewExpression ?? select.Body as NewExpression;
            if (ctor == null || ctor.Arguments.Count > 0) return select;
            var bindings = init?.Bindings.ToList() ?? new List<MemberBinding>();
            var columns = _db.MappingSchema.GetEntityDescriptor(typeof(T)).Columns;
            foreach (var p in typeof(TReturn).GetProperties().Where(p => p.SetMethod?.IsPublic == true && bindings.All(b => b.Member.Name != p.Name)))
            {
                var column = columns.FirstOrDefault(c => c.MemberName == p.Name);
                if (column == null) continue;
                Expression value = Expression.MakeMemberAccess(select.Parameters[0], column.MemberInfo);
                if (Nullable.GetUnderlyingType(value.Type) == p.PropertyType) value = Expression.Coalesce(value, Expression.Default(p.PropertyType));
                else if (Nullable.GetUnderlyingType(p.PropertyType) == value.Type) value = Expression.Convert(value, p.PropertyType);
                else if (value.Type != p.PropertyType) continue;
                bindings.Add(Expression.Bind(p, value));
            }
            return Expression.Lambda<Func<T, TReturn>>(Expression.MemberInit(ctor, bindings), select.Parameters);
        }
    }

    /// <summary>The parameter of the lambdas that follow GroupBy.</summary>
    public interface ISelectGroupingAggregate<TKey, TValue>
    {
        TKey Key { get; }
    }

    public class GroupingQuery<TKey, T>
    {
        private readonly DataConnection _db;
        private IQueryable<IGrouping<TKey, T>> _query;

        internal GroupingQuery(DataConnection db, IQueryable<IGrouping<TKey, T>> query)
        {
            _db = db;
            _query = query;
        }

        public GroupingQuery<TKey, T> OrderBy<TMember>(Expression<Func<ISelectGroupingAggregate<TKey, T>, TMember>> column)
        {
            _query = _query.OrderBy(OnGrouping(column));
            return this;
        }

        public GroupingQuery<TKey, T> Limit(int limit)
        {
            _query = _query.Take(limit);
            return this;
        }

        public List<TReturn> ToList<TReturn>(Expression<Func<ISelectGroupingAggregate<TKey, T>, TReturn>> select)
        {
            try { return _query.Select(OnGrouping(select)).ToList(); }
            finally { _db.Dispose(); }
        }

        private static Expression<Func<IGrouping<TKey, T>, TResult>> OnGrouping<TResult>(Expression<Func<ISelectGroupingAggregate<TKey, T>, TResult>> exp)
        {
            var g = Expression.Parameter(typeof(IGrouping<TKey, T>), "g");
            var key = Expression.Property(g, typeof(IGrouping<TKey, T>).GetProperty(nameof(IGrouping<TKey, T>.Key)));
            return Expression.Lambda<Func<IGrouping<TKey, T>, TResult>>(new KeyVisitor(exp.Parameters[0], key).Visit(exp.Body), g);
        }

        private class KeyVisitor : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly Expression _key;

            public KeyVisitor(ParameterExpression from, Expression key)
            {
                _from = from;
                _key = key;
            }

            protected override Expression VisitMember(MemberExpression node) =>
                node.Expression == _from && node.Member.Name == nameof(ISelectGroupingAggregate<TKey, T>.Key) ? _key : base.VisitMember(node);
        }
    }

    public class InsertCommand<T> where T : class
    {
        private readonly DataOptions _options;
        private readonly List<T> _items = new();

        internal InsertCommand(DataOptions options) => _options = options;

        public InsertCommand<T> AppendData(T source)
        {
            _items.Add(source);
            return this;
        }

        public InsertCommand<T> AppendData(IEnumerable<T> source)
        {
            _items.AddRange(source);
            return this;
        }

        /// <summary>Identity columns are skipped; the rows go in as one transaction.</summary>
        public int ExecuteAffrows()
        {
            using var db = new DataConnection(_options);
            using var transaction = db.BeginTransaction();
            var affrows = _items.Sum(item => db.Insert(item));
            transaction.Commit();
            return affrows;
        }

        public long ExecuteIdentity()
        {
            using var db = new DataConnection(_options);
            return db.InsertWithInt64Identity(_items[0]);
        }
    }

    public class UpdateCommand<T> where T : class
    {
        private readonly DataOptions _options;
        private T _source;
        private readonly List<string> _ignoreColumns = new();
        private List<string> _updateColumns;
        private readonly List<Expression<Func<T, bool>>> _where = new();
        private readonly List<Func<IUpdatable<T>, IUpdatable<T>>> _set = new();

        internal UpdateCommand(DataOptions options) => _options = options;

        /// <summary>Updates the row that has the source's primary key.</summary>
        public UpdateCommand<T> SetSource(T source)
        {
            _source = source;
            return this;
        }

        public UpdateCommand<T> IgnoreColumns(Expression<Func<T, object>> columns)
        {
            _ignoreColumns.AddRange(MemberNames(columns));
            return this;
        }

        public UpdateCommand<T> UpdateColumns(Expression<Func<T, object>> columns)
        {
            _updateColumns = MemberNames(columns);
            return this;
        }

        public UpdateCommand<T> Set<TMember>(Expression<Func<T, TMember>> column, TMember value)
        {
            _set.Add(u => u.Set(column, value));
            return this;
        }

        /// <summary>FreeSql's form Set(a => a.X == expression): the column becomes the expression of the row.</summary>
        public UpdateCommand<T> Set(Expression<Func<T, bool>> exp)
        {
            var equal = (BinaryExpression)exp.Body;
            var column = equal.Left;
            var value = equal.Right.Type == column.Type ? equal.Right : Expression.Convert(equal.Right, column.Type);
            var set = typeof(UpdateCommand<T>).GetMethod(nameof(SetExpression), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(column.Type);
            _set.Add(u => (IUpdatable<T>)set.Invoke(null, new object[] { u, Expression.Lambda(column, exp.Parameters), Expression.Lambda(value, exp.Parameters) }));
            return this;
        }

        private static IUpdatable<T> SetExpression<TMember>(IUpdatable<T> updatable, Expression<Func<T, TMember>> column, Expression<Func<T, TMember>> value) =>
            updatable.Set(column, value);

        public UpdateCommand<T> Where(Expression<Func<T, bool>> exp)
        {
            _where.Add(exp);
            return this;
        }

        public int ExecuteAffrows()
        {
            using var db = new DataConnection(_options);
            if (_source != null)
                return db.Update(_source, (_, c) => !_ignoreColumns.Contains(c.MemberName) && (_updateColumns == null || _updateColumns.Contains(c.MemberName)));
            IQueryable<T> query = db.GetTable<T>();
            foreach (var where in _where) query = query.Where(where);
            var updatable = query.AsUpdatable();
            foreach (var set in _set) updatable = set(updatable);
            return updatable.Update();
        }

        /// <summary>
        /// The update has already run by the time the task is returned, unlike FreeSql, whose async
        /// form does its database work asynchronously.
        /// </summary>
        public Task<int> ExecuteAffrowsAsync() => Task.FromResult(ExecuteAffrows());

        private static List<string> MemberNames(Expression<Func<T, object>> columns)
        {
            var body = columns.Body is UnaryExpression convert ? convert.Operand : columns.Body;
            return body is NewExpression anonymous
                ? anonymous.Arguments.Select(a => ((MemberExpression)a).Member.Name).ToList()
                : new List<string> { ((MemberExpression)body).Member.Name };
        }
    }

    public class DeleteCommand<T> where T : class
    {
        private readonly DataOptions _options;
        private readonly List<Expression<Func<T, bool>>> _where = new();

        internal DeleteCommand(DataOptions options) => _options = options;

        public DeleteCommand<T> Where(Expression<Func<T, bool>> exp)
        {
            _where.Add(exp);
            return this;
        }

        /// <summary>
        /// With no Where, this deletes every row of the table, unlike FreeSql, which runs no delete
        /// that has no condition.
        /// </summary>
        public int ExecuteAffrows()
        {
            using var db = new DataConnection(_options);
            IQueryable<T> query = db.GetTable<T>();
            foreach (var where in _where) query = query.Where(where);
            return query.Delete();
        }
    }

    public class AdoCommands
    {
        private readonly DataOptions _options;

        internal AdoCommands(DataOptions options) => _options = options;

        /// <summary>Runs the project's T-SQL on SQLite, with TOP(100) PERCENT (which SQLite lacks, and which limits nothing) taken out.</summary>
        public int ExecuteNonQuery(string cmdText)
        {
            using var db = new DataConnection(_options);
            return db.Execute(Regex.Replace(cmdText, @"TOP\s*\(\s*100\s*\)\s*PERCENT", "", RegexOptions.IgnoreCase));
        }
    }

    public class CodeFirstSync
    {
        private readonly DataOptions _options;

        internal CodeFirstSync(DataOptions options) => _options = options;

        /// <summary>Creates the missing tables of the entity classes that own one, with their indexes.</summary>
        public void SyncStructure(params Type[] entityTypes)
        {
            using var db = new DataConnection(_options);
            foreach (var type in entityTypes.Where(t => t.GetCustomAttribute<TableAttribute>()?.DisableSyncStructure != true))
            {
                typeof(CodeFirstSync).GetMethod(nameof(CreateTable), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type).Invoke(null, new object[] { db });
                var entity = db.MappingSchema.GetEntityDescriptor(type);
                foreach (var index in type.GetCustomAttributes<IndexAttribute>())
                {
                    var columns = index.Fields.Split(',').Select(f => $"\"{entity.Columns.First(c => c.MemberName == f.Trim()).ColumnName}\"");
                    db.Execute($"CREATE {(index.IsUnique ? "UNIQUE " : "")}INDEX IF NOT EXISTS \"{index.Name}\" ON \"{entity.Name.Name}\" ({string.Join(", ", columns)})");
                }
            }
        }

        private static void CreateTable<T>(DataConnection db) => db.CreateTable<T>(tableOptions: TableOptions.CreateIfNotExists);
    }

    /// <summary>Reads the FreeSql attributes of the models as linq2db mapping.</summary>
    internal class FreeSqlMetadataReader : IMetadataReader
    {
        public MappingAttribute[] GetAttributes(Type type)
        {
            var table = type.GetCustomAttribute<TableAttribute>();
            return table == null ? Array.Empty<MappingAttribute>() : new MappingAttribute[] { new LinqToDB.Mapping.TableAttribute(table.Name ?? type.Name) };
        }

        public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo)
        {
            if (memberInfo is not PropertyInfo property) return Array.Empty<MappingAttribute>();
            var navigate = property.GetCustomAttribute<NavigateAttribute>();
            if (navigate != null) return Association(type, property, navigate);
            var column = property.GetCustomAttribute<ColumnAttribute>();
            var jsonMap = property.IsDefined(typeof(JsonMapAttribute));
            // A property with no setter, or of a type that is no column, is not a column.
            if (column?.IsIgnore == true || property.SetMethod?.IsPublic != true || !jsonMap && !IsScalar(property.PropertyType))
                return new MappingAttribute[] { new NotColumnAttribute() };
            var mapped = new LinqToDB.Mapping.ColumnAttribute(column?.Name ?? property.Name)
            {
                IsIdentity = column?.IsIdentity == true,
                IsPrimaryKey = PrimaryKey(type) == property,
                DbType = column?.DbType,
            };
            if (column?.StringLength > 0) mapped.Length = column.StringLength;
            if (!jsonMap) return new MappingAttribute[] { mapped };
            mapped.DataType = LinqToDB.DataType.NText;
            var converter = (IValueConverter)Activator.CreateInstance(typeof(JsonMapConverter<>).MakeGenericType(property.PropertyType));
            return new MappingAttribute[] { mapped, new ValueConverterAttribute { ValueConverter = converter } };
        }

        public MemberInfo[] GetDynamicColumns(Type type) => Array.Empty<MemberInfo>();

        public string GetObjectID() => "." + nameof(FreeSqlMetadataReader) + ".";

        /// <summary>The primary key is the IsPrimary column, else the identity column.</summary>
        private static PropertyInfo PrimaryKey(Type type)
        {
            var properties = type.GetProperties();
            return properties.FirstOrDefault(p => p.GetCustomAttribute<ColumnAttribute>()?.IsPrimary == true)
                ?? properties.FirstOrDefault(p => p.GetCustomAttribute<ColumnAttribute>()?.IsIdentity == true);
        }

        private static MappingAttribute[] Association(Type type, PropertyInfo property, NavigateAttribute navigate)
        {
            var toMany = typeof(IEnumerable).IsAssignableFrom(property.PropertyType);
            var key = PrimaryKey(toMany ? type : property.PropertyType);
            if (key == null) return new MappingAttribute[] { new NotColumnAttribute() };
            return new MappingAttribute[]
            {
                new AssociationAttribute { ThisKey = toMany ? key.Name : navigate.Bind, OtherKey = toMany ? navigate.Bind : key.Name, CanBeNull = true }
            };
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(Guid) || type == typeof(byte[]);
        }
    }

    internal class JsonMapConverter<T> : ValueConverter<T, string>
    {
        public JsonMapConverter() : base(v => JsonConvert.SerializeObject(v), s => JsonConvert.DeserializeObject<T>(s), false) { }
    }
}
