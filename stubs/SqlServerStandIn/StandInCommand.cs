// SQL Server stand-in: a command that behaves as SqlClient's does for the project's calls.
// Text is rewritten from T-SQL (TSql.Rewrite); parameter values are converted as SqlClient
// converts them; a stored procedure runs as the PostgreSQL function of that name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    public sealed class StandInCommand : DbCommand
    {
        private readonly NpgsqlParameterCollection _parameters = new NpgsqlCommand().Parameters;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Cancel and Prepare do nothing in this stub. In SqlClient, Cancel tries to stop the
        /// running command and Prepare prepares it on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new NpgsqlParameter(); }

        public override int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                RunProcedure();
                // Always -1 for a stored procedure, whereas SqlClient returns the rows affected
                // unless the procedure suppresses the count.
                return -1;
            }
            using (NpgsqlCommand command = TextCommand())
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first result set; a bigint (count, sum) comes back as Int32.
        /// </summary>
        public override object ExecuteScalar()
        {
            object value = null;
            using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                do
                {
                    if (reader.FieldCount > 0)
                    {
                        value = reader.Read() ? reader.GetValue(0) : null;
                        break;
                    }
                } while (reader.NextResult());
            }
            if (value is long number)
            {
                return (int)number;
            }
            return value;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                DataTable table = RunProcedure();
                if ((behavior & CommandBehavior.CloseConnection) != 0)
                {
                    // With CloseConnection, a stored procedure's connection is closed before the
                    // reader is returned, its rows already read into a DataTable. SqlClient keeps
                    // the connection open until the reader is closed.
                    Connection.Close();
                }
                return table.CreateDataReader();
            }
            return TextCommand().ExecuteReader(behavior);
        }

        private NpgsqlCommand TextCommand()
        {
            var command = new NpgsqlCommand(TSql.Rewrite(CommandText), (NpgsqlConnection)Connection, (NpgsqlTransaction)Transaction);
            command.CommandTimeout = CommandTimeout;
            foreach (NpgsqlParameter parameter in _parameters)
            {
                command.Parameters.Add(Converted(parameter));
            }
            return command;
        }

        /// <summary>
        /// SqlClient's conversion to the parameter's type; text goes untyped, so that PostgreSQL
        /// reads it by its context.
        /// </summary>
        private static NpgsqlParameter Converted(NpgsqlParameter parameter)
        {
            var result = new NpgsqlParameter(Name(parameter), NpgsqlDbType.Unknown);
            object value = parameter.Value;
            result.Value = DBNull.Value;
            if (value == null || value is DBNull)
            {
                return result;
            }
            switch (parameter.DbType)
            {
                case DbType.Boolean:
                    result.NpgsqlDbType = NpgsqlDbType.Integer;
                    result.Value = Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 0;
                    break;
                case DbType.Int32:
                    result.NpgsqlDbType = NpgsqlDbType.Integer;
                    result.Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    break;
                case DbType.DateTime:
                    result.NpgsqlDbType = NpgsqlDbType.Timestamp;
                    result.Value = value is string text ? DateTime.Parse(text, CultureInfo.CurrentCulture) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    break;
                default:
                    result.Value = Text(value);
                    break;
            }
            return result;
        }

        private static string Name(DbParameter parameter)
        {
            return parameter.ParameterName.TrimStart('@').ToLowerInvariant();
        }

        private static string Text(object value)
        {
            if (value is bool flag) return flag ? "1" : "0";
            if (value is DateTime time) return time.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            if (value is IFormattable formattable) return formattable.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        /// <summary>
        /// Calls the function of the procedure's name, each input cast to its declared type;
        /// output parameters are filled from its row by name, and a refcursor it returns is read
        /// as the result set.
        /// </summary>
        private DataTable RunProcedure()
        {
            var connection = (NpgsqlConnection)Connection;
            var transaction = (NpgsqlTransaction)Transaction;
            Procedure procedure = Procedure.Load(connection, transaction, CommandText);
            NpgsqlTransaction own = transaction == null ? connection.BeginTransaction() : null;
            try
            {
                var command = new NpgsqlCommand("", connection, transaction ?? own);
                command.CommandTimeout = CommandTimeout;
                var arguments = new List<string>();
                foreach (ProcArgument argument in procedure.Arguments)
                {
                    if (argument.Direction != ParameterDirection.Input) continue;
                    object value = DBNull.Value;
                    foreach (NpgsqlParameter given in _parameters)
                    {
                        if (Name(given) == argument.Name.ToLowerInvariant() && given.Value != null && !(given.Value is DBNull))
                        {
                            value = argument.Type == "tsql" ? TSql.Rewrite(Text(given.Value)) : Text(given.Value);
                        }
                    }
                    string name = "p" + arguments.Count;
                    command.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Unknown) { Value = value });
                    arguments.Add("@" + name + "::" + argument.Type);
                }
                command.CommandText = "select " + (procedure.ReturnType == "void" ? "" : "*") + " from \"" + procedure.Name + "\"(" + string.Join(",", arguments) + ")";
                DataTable table;
                string cursor = null;
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    table = Load(reader);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (reader.GetDataTypeName(i) == "refcursor") cursor = table.Rows[0][i] as string;
                    }
                }
                foreach (NpgsqlParameter parameter in _parameters)
                {
                    // Output parameters are set as soon as the call returns, even when a reader is
                    // returned; SqlClient fills them only once the reader is closed.
                    if (parameter.Direction != ParameterDirection.Input && table.Columns.Contains(Name(parameter)))
                    {
                        object value = table.Rows[0][Name(parameter)];
                        if (value is DBNull) parameter.Value = value;
                        else if (parameter.DbType == DbType.Int32) parameter.Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        else parameter.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                }
                if (cursor != null)
                {
                    command.Parameters.Clear();
                    command.CommandText = "fetch all from \"" + cursor.Replace("\"", "\"\"") + "\"";
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        table = Load(reader);
                    }
                }
                own?.Commit();
                return table;
            }
            finally
            {
                own?.Dispose();
            }
        }

        private static DataTable Load(NpgsqlDataReader reader)
        {
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                for (int n = 1; table.Columns.Contains(name); n++) name = reader.GetName(i) + n;
                table.Columns.Add(name, reader.GetFieldType(i));
            }
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            return table;
        }
    }

    public sealed class ProcArgument
    {
        public string Name;
        public string Type;
        public ParameterDirection Direction;
    }

    /// <summary>
    /// A function's name, return type and arguments in declared order, from pg_proc.
    /// </summary>
    public sealed class Procedure
    {
        public string Name;
        public string ReturnType;
        public List<ProcArgument> Arguments = new List<ProcArgument>();

        public static Procedure Load(NpgsqlConnection connection, NpgsqlTransaction transaction, string name)
        {
            const string sql = "select p.proname::text, format_type(p.prorettype, null), coalesce(p.proargnames, array[]::text[]),"
                + " coalesce(p.proargmodes::text[], array[]::text[]),"
                + " array(select format_type(u.t, null) from unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) with ordinality u(t, n) order by u.n)"
                + " from pg_proc p join pg_namespace s on s.oid = p.pronamespace where s.nspname = 'public' and p.proname = lower(@name)";
            using (var command = new NpgsqlCommand(sql, connection, transaction))
            {
                command.Parameters.AddWithValue("name", name);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    reader.Read();
                    var procedure = new Procedure { Name = reader.GetString(0), ReturnType = reader.GetString(1) };
                    string[] names = (string[])reader.GetValue(2);
                    string[] modes = (string[])reader.GetValue(3);
                    string[] types = (string[])reader.GetValue(4);
                    for (int i = 0; i < types.Length; i++)
                    {
                        string mode = modes.Length > 0 ? modes[i] : "i";
                        procedure.Arguments.Add(new ProcArgument
                        {
                            Name = names[i],
                            Type = types[i],
                            Direction = mode == "o" ? ParameterDirection.Output : ParameterDirection.Input
                        });
                    }
                    return procedure;
                }
            }
        }
    }
}
