/*
 * Adapts the Snowflake ADO.NET command to the shared command wrapper. Inner commands come from the
 * wrapped Snowflake connection, and generic parameters are copied into Snowflake parameters with
 * reworked names. Readers passed to ConvertDbDataReader go through one static converter that types
 * each column by its Snowflake type name.
 */
using Snowflake.Data.Client;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Snowflake.Internal;
using System;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Snowflake
{
    public class GcSnowflakeCommand :
        DbCommandWrap<SnowflakeDbConnection, SnowflakeDbCommand, SnowflakeDbParameter>
    {
        public GcSnowflakeCommand() : base() { }
        internal GcSnowflakeCommand(GcSnowflakeConnection connection) : base(connection) { }

        protected override bool NeedArrayParameterConversion => true;

        /// <summary>
        /// A new provider info object is built each time this property is read.
        /// </summary>
        protected override ProviderInfoBase ProviderInfo => new SnowflakeProviderInfo();

        protected override SnowflakeDbCommand CreateInnerCommand(SnowflakeDbConnection connection)
        {
            return (SnowflakeDbCommand)connection.CreateCommand();
        }
        protected override SnowflakeDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var param = base.UnderlyingCommand.CreateParameter();
            // Leading '@' characters are stripped first, so "@@id" becomes "id". The provider's
            // quoting function then runs, and only the second item of the tuple it returns is used
            // as the name.
            param.ParameterName = new SnowflakeProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            param.Value = genericParameter.Value;
            param.DbType = genericParameter.DbType;
            return (SnowflakeDbParameter)param;
        }

        /// <summary>
        /// Built once per type and shared by all commands. Each column type name is resolved
        /// through FindMapping, so unknown names still get the object fallback map.
        /// </summary>
        private static Func<DbDataReader, DbDataReader> _dbDataReaderConverter =
            DbDataReaderConverter.CreateDbDataReaderConverter<SnowflakeDbDataReader>(
                sqlDataTypeName => SnowflakeDataTypeMappings.FindMapping(sqlDataTypeName));

        protected override DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader)
        {
            return _dbDataReaderConverter(innercommandDataReader);
        }
    }
}
