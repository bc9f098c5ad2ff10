/*
 * Wraps a SAP HANA command behind the shared DbCommandWrap base and supplies the HANA-specific
 * pieces the base asks for: the inner HanaCommand, parameter translation and reader conversion.
 * Parameters are renamed to their bare form, and result readers pass through a converter built
 * from HanaDataTypeMappings.
 */
using System;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Hana.Internal;
using Sap.Data.Hana;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.Hana
{
    public class GcHanaCommand : DbCommandWrap<HanaConnection, HanaCommand, HanaParameter>
    {
        /// <summary>
        /// Built once per type and shared by all instances; the factory is given a lookup that
        /// turns a column type name into its mapping through FindMapping.
        /// </summary>
        private static Func<DbDataReader, DbDataReader> _dbDataReaderConverter = DbDataReaderConverter
                .CreateDbDataReaderConverter<HanaDataReader>(name => HanaDataTypeMappings.FindMapping(name));
        public GcHanaCommand()
        {
        }

        internal GcHanaCommand(GcHanaConnection connection)
            : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => true;

        /// <summary>
        /// A new HanaProviderInfo is created on every access.
        /// </summary>
        protected override ProviderInfoBase ProviderInfo => new HanaProviderInfo();

        protected override HanaCommand CreateInnerCommand(HanaConnection connection)
        {
            return connection.CreateCommand();
        }

        protected override HanaParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var innerParameter = UnderlyingCommand.CreateParameter();
            // Example: "@id" is trimmed to "id", FuncQuoteParameter returns (":id", "id"), and
            // Item2 supplies the bare "id" as the parameter name.
            innerParameter.ParameterName = this.ProviderInfo.FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            innerParameter.Value = genericParameter.Value;
            return innerParameter;
        }

        protected override DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader)
        {
            return _dbDataReaderConverter(innercommandDataReader);
        }
    }
}
