// SQL Server stand-in: the provider factory that the host registers under the configured
// provider name. Connections and parameters are Npgsql's; commands rewrite T-SQL first.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace SqlServerStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        /// <summary>
        /// Setting DataAdapter calls this and throws; SqlCommandBuilder instead hooks the adapter's
        /// RowUpdating event.
        /// </summary>
        public override DbConnection CreateConnection() { return new NpgsqlConnection(); }
        public override DbCommand CreateCommand() { return new StandInCommand(); }
        public override DbParameter CreateParameter() { return new NpgsqlParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
        public override DbCommandBuilder CreateCommandBuilder() { return new StandInCommandBuilder(); }
    }

    public sealed class StandInDataAdapter : DbDataAdapter
    {
    }

    /// <summary>
    /// Derives a stored procedure's parameters (order, direction) from pg_proc.
    /// </summary>
    public sealed class StandInCommandBuilder : DbCommandBuilder
    {
        /// <summary>
        /// Every non-integer argument becomes AnsiString with no size, unlike
        /// SqlCommandBuilder.DeriveParameters, which takes each type and size from the procedure.
        /// </summary>
        public static void DeriveParameters(StandInCommand command)
        {
            command.Parameters.Clear();
            foreach (ProcArgument argument in Procedure.Load((NpgsqlConnection)command.Connection, (NpgsqlTransaction)command.Transaction, command.CommandText).Arguments)
            {
                var parameter = new NpgsqlParameter();
                parameter.ParameterName = argument.Name;
                parameter.Direction = argument.Direction;
                parameter.DbType = argument.Type == "integer" ? DbType.Int32 : DbType.AnsiString;
                command.Parameters.Add(parameter);
            }
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, System.Data.StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) { return "@p" + parameterOrdinal; }
        protected override string GetParameterName(string parameterName) { return "@" + parameterName; }
        protected override string GetParameterPlaceholder(int parameterOrdinal) { return "@p" + parameterOrdinal; }
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter) { throw new NotSupportedException(); }
    }
}
