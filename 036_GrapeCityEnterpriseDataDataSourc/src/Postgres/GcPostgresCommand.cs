/*
 * Adapts Npgsql commands to the shared command wrapper by supplying its provider-specific hooks.
 * These hooks create the inner command from the inner connection, build Npgsql parameters from
 * generic ones, and pass each inner data reader through a type-mapping converter. Array parameter
 * conversion is switched on. The provider info is a new PostgresProviderInfo on each access.
 */
using System;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;
using Npgsql;

namespace GrapeCity.Enterprise.Data.DataSource.Postgres
{
    public class GcPostgresCommand : DbCommandWrap<NpgsqlConnection, NpgsqlCommand, NpgsqlParameter>
    {
        /// <summary>
        /// The converter is built once for the type and shared by every instance. It resolves each
        /// column's SQL type name through PostgresDataTypeMappings.FindMapping.
        /// </summary>
        private static Func<System.Data.Common.DbDataReader, System.Data.Common.DbDataReader> _dbDataReaderConverter
            = DbDataReaderConverter.CreateDbDataReaderConverter<NpgsqlDataReader>(sqlDataTypeName =>
                 PostgresDataTypeMappings.FindMapping(sqlDataTypeName));
    
        public GcPostgresCommand() : base()
        { }

        internal GcPostgresCommand(GcPostgresConnection connection)
            : base(connection)
        { }

        /// <inheritdoc/>
        protected override bool NeedArrayParameterConversion
            => true;
        protected override ProviderInfoBase ProviderInfo
            => new PostgresProviderInfo();

        protected override NpgsqlCommand CreateInnerCommand(NpgsqlConnection connection)
            => connection.CreateCommand();

        protected override NpgsqlParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // The parameter is created from the inner command, so it is already an
            // NpgsqlParameter.
            var result = UnderlyingCommand.CreateParameter();
            // All leading '@' characters are removed before quoting, so "@id" and "@@id" both
            // reach FuncQuoteParameter as "id". Only Item2 of the returned tuple becomes the name.
            result.ParameterName = new PostgresProviderInfo().FuncQuoteParameter.Invoke(genericParameter.ParameterName.TrimStart('@')).Item2;
            result.Value = genericParameter.Value;
            return result;
        }

        protected override System.Data.Common.DbDataReader ConvertDbDataReader(System.Data.Common.DbDataReader innercommandDataReader)
            => _dbDataReaderConverter(innercommandDataReader);
    }
}
