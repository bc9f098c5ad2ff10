/*
 * Adapts Oracle's managed command to the generic command wrapper. Each generic parameter becomes
 * an OracleParameter bound by name, and the pair is kept in a map so output values can be copied
 * back after the command runs. ExecuteDbDataReader first converts array parameters. It then runs
 * the inner command as a reader, or as a non-query when any parameter is a cursor. Every reader
 * handed back passes through one shared converter that maps Oracle column types through
 * OracleDataTypeMappings.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Oracle.Internal;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Oracle
{
    public class GcOracleCommand : DbCommandWrap<OracleConnection, OracleCommand, OracleParameter>
    {
        /// <summary>
        /// Filled by CreateInnerParameter and read after execution. Dictionary.Add throws if the
        /// same generic parameter is converted twice.
        /// </summary>
        private Dictionary<GCDbParameter, OracleParameter> _paraMap = new Dictionary<GCDbParameter, OracleParameter>();

        public GcOracleCommand()
        {
            ConfigParameterBindMethod();
        }

        internal GcOracleCommand(GcOracleConnection connection) : base(connection)
        {
            ConfigParameterBindMethod();
        }

        private void ConfigParameterBindMethod()
        {
            // Both constructors set this so Oracle matches parameters by name rather than by their
            // position in the collection.
            this.UnderlyingCommand.BindByName = true;
        }

        protected override bool NeedArrayParameterConversion => true;

        protected override ProviderInfoBase ProviderInfo => new OracleProviderInfo();

        protected override OracleCommand CreateInnerCommand(OracleConnection connection)
        {
            return connection.CreateCommand();
        }

        protected override OracleParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var oracleParameter = this.UnderlyingCommand.CreateParameter();
            // Leading '@' characters are stripped before quoting, so "@id" is quoted from "id".
            // Only Item2 of the returned tuple is used.
            var name = new OracleProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@'));
            oracleParameter.ParameterName = name.Item2;
            oracleParameter.Value = genericParameter.Value;
            if (genericParameter.IsCursor)
            {
                oracleParameter.OracleDbType = OracleDbType.RefCursor;
            }
            // Only Output is copied. InputOutput and ReturnValue keep the OracleParameter's
            // default direction.
            if (genericParameter.Direction is ParameterDirection.Output)
            {
                oracleParameter.Direction = ParameterDirection.Output;
            }
            _paraMap.Add(genericParameter, oracleParameter);
            return oracleParameter;
        }

        /// <summary>
        /// Static, so one converter is built per type and shared by all commands.
        /// </summary>
        private static Func<DbDataReader, DbDataReader> _dbDataReaderConverter
            = GrapeCity.Data.DataSource.Common.Abstraction.DbDataReaderConverter.CreateDbDataReaderConverter<OracleDataReader>(name => OracleDataTypeMappings.FindMapping(name));


        protected override DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader)
        {
            return _dbDataReaderConverter(innercommandDataReader);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Logger?.Debug("Invoking ExecuteDbDataReader method...");

            this.ConvertArrayParameter();
            DbDataReader reader = null;
            // When a cursor parameter exists, the command itself yields no reader. Result sets
            // come back through the output cursors instead.
            if (!this.Parameters.Cast<GCDbParameter>().Any(param => param.IsCursor))
            {
                reader = this.UnderlyingCommand.ExecuteReader(behavior);
            }
            else
            {
                this.UnderlyingCommand.ExecuteNonQuery();
            }
            // Only parameters whose direction is exactly Output are read back. The map lookup
            // expects each of them to have passed through CreateInnerParameter.
            foreach (GCDbParameter item in this.Parameters.Cast<GCDbParameter>().Where(p => p.Direction == ParameterDirection.Output))
            {
                var oraclePara = _paraMap[item];
                if (item.IsCursor)
                {
                    // The ref cursor is not read here. The lambda creates and converts its reader
                    // only when the caller asks for the value.
                    item.FuncReadParameterValue = () => ConvertDbDataReader(((global::Oracle.ManagedDataAccess.Types.OracleRefCursor)oraclePara.Value).GetDataReader());
                }
                else
                {
                    item.Value = oraclePara.Value;
                }
            }
            if (reader is not null)
            {
                return ConvertDbDataReader(reader);
            }
            // Reached on the cursor path, so the caller gets null.
            return default;
        }
    }
}
