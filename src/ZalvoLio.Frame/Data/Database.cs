/*
 * Wraps a DbProviderFactory found by name. Callers build a command with GetSqlStringCommand or
 * GetStoredProcCommand, add parameters, and pass it to an Execute method, which opens a fresh
 * connection for that one call and disposes it afterwards. The stored-procedure overloads that
 * take a value list first ask the provider for the procedure's parameters, then fill the inputs by
 * position. The transaction overloads instead run on the transaction's own connection, which the
 * caller opens, commits and closes. No connection is kept between calls, so one Database can serve
 * many commands in turn.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace ZalvoLio.Frame.Data
{
    /// <summary>
    /// 数据访问对象:按名称取得的DbProviderFactory之上的命令、参数与执行方法
    /// </summary>
    public class Database
    {
        private readonly DbProviderFactory _factory;
        private readonly string _connectionString;

        public Database(string connectionString, string providerName)
        {
            _connectionString = connectionString;
            // GetFactory throws when nothing is registered under providerName, so a bad name fails
            // here rather than at the first query.
            _factory = DbProviderFactories.GetFactory(providerName);
        }

        public DbConnection CreateConnection()
        {
            // Each call returns a new, unopened connection, which the caller owns and disposes.
            DbConnection connection = _factory.CreateConnection();
            connection.ConnectionString = _connectionString;
            return connection;
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return CreateCommand(CommandType.Text, query);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        /// <summary>
        /// 存储过程命令,按过程声明的顺序把值赋给输入参数(参数由提供程序从数据库取得)
        /// </summary>
        private DbCommand GetStoredProcCommand(string storedProcedureName, params object[] parameterValues)
        {
            DbCommand command = GetStoredProcCommand(storedProcedureName);
            using (DbConnection connection = CreateConnection())
            {
                // Deriving parameters needs an open connection, so one is opened just for this and
                // detached again before disposal; the command goes back without a connection.
                connection.Open();
                command.Connection = connection;
                DeriveParameters(command);
                command.Connection = null;
            }
            int i = 0;
            foreach (DbParameter parameter in command.Parameters)
            {
                if (parameter.Direction == ParameterDirection.Input)
                {
                    // Values go by position to input parameters only, skipping return-value and
                    // output ones. Missing or null values become DBNull and extra ones are
                    // ignored. With inputs @a and @c around an output @b, the values (5) give @a =
                    // 5 and @c = DBNull.
                    parameter.Value = i < parameterValues.Length && parameterValues[i] != null ? parameterValues[i] : DBNull.Value;
                    i++;
                }
            }
            return command;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Direction = ParameterDirection.Input;
            // A null value becomes DBNull.Value, which providers send as SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = ParameterDirection.Output;
            parameter.Value = DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[name].Value;
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            // The connection is not opened here: DbDataAdapter.Fill opens a closed connection
            // itself and closes it again when done.
            using (DbConnection connection = CreateConnection())
            {
                command.Connection = connection;
                DbDataAdapter adapter = _factory.CreateDataAdapter();
                adapter.SelectCommand = command;
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            return ExecuteDataSet(CreateCommand(commandType, commandText));
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteDataSet(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        public object ExecuteScalar(DbCommand command)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                // After return, the command still points at the disposed connection; the next
                // Execute call replaces it.
                command.Connection = connection;
                return command.ExecuteScalar();
            }
        }

        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            return ExecuteScalar(CreateCommand(commandType, commandText));
        }

        public object ExecuteScalar(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteScalar(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(CreateCommand(commandType, commandText));
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteNonQuery(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        public int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(transaction, CreateCommand(commandType, commandText));
        }

        public int ExecuteNonQuery(DbTransaction transaction, string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteNonQuery(transaction, GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        /// <summary>
        /// 读取器关闭时同时关闭它的连接
        /// </summary>
        public IDataReader ExecuteReader(CommandType commandType, string commandText)
        {
            return ExecuteReader(CreateCommand(commandType, commandText));
        }

        public IDataReader ExecuteReader(string storedProcedureName, params object[] parameterValues)
        {
            return ExecuteReader(GetStoredProcCommand(storedProcedureName, parameterValues));
        }

        private IDataReader ExecuteReader(DbCommand command)
        {
            DbConnection connection = CreateConnection();
            connection.Open();
            command.Connection = connection;
            // CommandBehavior.CloseConnection ties the connection to the reader, so the caller
            // must close or dispose the reader to release it.
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        private static int ExecuteNonQuery(DbTransaction transaction, DbCommand command)
        {
            // The caller owns the transaction's connection, which must already be open; nothing
            // here commits, rolls back or closes.
            command.Connection = transaction.Connection;
            command.Transaction = transaction;
            return command.ExecuteNonQuery();
        }

        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            DbCommand command = _factory.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        /// <summary>
        /// 调用提供程序的CommandBuilder.DeriveParameters(命令)取得存储过程的参数
        /// </summary>
        private void DeriveParameters(DbCommand command)
        {
            Type builderType = _factory.CreateCommandBuilder().GetType();
            // Looks up a public static DeriveParameters that takes exactly this command type on
            // the provider's CommandBuilder type. A provider without one leaves derive null, and
            // the Invoke throws.
            MethodInfo derive = builderType.GetMethod("DeriveParameters", BindingFlags.Public | BindingFlags.Static, null, new Type[] { command.GetType() }, null);
            derive.Invoke(null, new object[] { command });
        }
    }
}
