// Stand-in for the CRM platform's query builder: writes PostgreSQL SQL with quoted identifiers and
// sends every value as a parameter.
namespace BPMSoft.Core.DB
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Npgsql;

    public class DBExecutor : IDisposable
    {
        public DBExecutor(string connectionString)
        {
            Connection = new NpgsqlConnection(connectionString);
            Connection.Open();
        }

        internal NpgsqlConnection Connection { get; }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class QueryParameter
    {
        public QueryParameter(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public static class Column
    {
        public static QueryParameter Parameter(object value)
        {
            return new QueryParameter(value);
        }
    }

    public class QueryCondition
    {
        private readonly Query _query;
        private readonly string _columnName;

        public QueryCondition(Query query, string columnName)
        {
            _query = query;
            _columnName = columnName;
        }

        public Query IsEqual(QueryParameter parameter)
        {
            _query.Conditions.Add($"\"{_columnName}\" = {_query.AddParameter(parameter)}");
            return _query;
        }
    }

    public abstract class Query
    {
        private readonly List<object> _parameters = new List<object>();

        protected Query(UserConnection userConnection)
        {
            UserConnection = userConnection;
        }

        protected UserConnection UserConnection { get; }

        internal List<string> Conditions { get; } = new List<string>();

        public QueryCondition Where(string columnName)
        {
            return new QueryCondition(this, columnName);
        }

        public QueryCondition And(string columnName)
        {
            return Where(columnName);
        }

        internal string AddParameter(QueryParameter parameter)
        {
            _parameters.Add(parameter.Value ?? DBNull.Value);
            return "$" + _parameters.Count;
        }

        protected abstract string GetSql();

        protected NpgsqlCommand CreateCommand(DBExecutor executor)
        {
            var command = new NpgsqlCommand(GetSql(), executor.Connection);
            foreach (var value in _parameters)
            {
                command.Parameters.Add(new NpgsqlParameter { Value = value });
            }

            return command;
        }

        protected string GetWhere()
        {
            return Conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", Conditions);
        }
    }

    public class Select : Query
    {
        private readonly List<string> _columns = new List<string>();
        private string _table;
        private int? _top;

        public Select(UserConnection userConnection) : base(userConnection)
        {
        }

        public Select Column(string columnName)
        {
            _columns.Add($"\"{columnName}\"");
            return this;
        }

        public Select From(string tableName)
        {
            _table = tableName;
            return this;
        }

        public Select Top(int count)
        {
            _top = count;
            return this;
        }

        /// <summary>
        /// PostgreSQL has no lock hints; reads never block on writers there.
        /// </summary>
        public void SpecifyNoLockHints()
        {
        }

        public IDataReader ExecuteReader(DBExecutor executor)
        {
            return CreateCommand(executor).ExecuteReader();
        }

        public T ExecuteScalar<T>()
        {
            using (var executor = UserConnection.EnsureDBConnection())
            using (var command = CreateCommand(executor))
            {
                var value = command.ExecuteScalar();
                return value == null || value is DBNull ? default(T) : (T)value;
            }
        }

        /// <summary>
        /// Always writes PostgreSQL text, with double-quoted names, $n parameters and LIMIT for
        /// Top; the platform's builder writes the dialect of the configured database server
        /// instead.
        /// </summary>
        protected override string GetSql()
        {
            var limit = _top == null ? "" : " LIMIT " + _top;
            return $"SELECT {string.Join(", ", _columns)} FROM \"{_table}\"{GetWhere()}{limit}";
        }
    }

    public class Insert : Query
    {
        private readonly List<string> _columns = new List<string>();
        private readonly List<string> _values = new List<string>();
        private string _table;

        public Insert(UserConnection userConnection) : base(userConnection)
        {
        }

        public Insert Into(string tableName)
        {
            _table = tableName;
            return this;
        }

        public Insert Set(string columnName, QueryParameter parameter)
        {
            _columns.Add($"\"{columnName}\"");
            _values.Add(AddParameter(parameter));
            return this;
        }

        public int Execute()
        {
            using (var executor = UserConnection.EnsureDBConnection())
            using (var command = CreateCommand(executor))
            {
                return command.ExecuteNonQuery();
            }
        }

        protected override string GetSql()
        {
            return $"INSERT INTO \"{_table}\" ({string.Join(", ", _columns)}) VALUES ({string.Join(", ", _values)})";
        }
    }
}
