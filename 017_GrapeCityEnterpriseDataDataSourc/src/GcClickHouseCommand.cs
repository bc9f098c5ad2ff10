/*
 * Wraps a ClickHouse ADO.NET command so that generic parameters become ClickHouse-typed
 * parameters, and so that result readers are converted through a ClickHouse type mapping. The base
 * wrapper obtains the inner command from CreateInnerCommand, builds each parameter with
 * CreateInnerParameter, and asks GetPrimitiveParameterNameText for placeholder text. Both of those
 * pick the ClickHouse type from the runtime value through GetClickhouseDbTypeByValue, so a
 * parameter and its placeholder declare the same type. Readers from the inner command pass through
 * one static converter that is shared by every instance.
 */
using System;
using ClickHouse.Client.ADO;
using ClickHouse.Client.ADO.Parameters;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.ClickHouse
{
    public class GcClickHouseCommand : DbCommandWrap<ClickHouseConnection, ClickHouseCommand, ClickHouseDbParameter>
    {
        /// <summary>
        /// Built once for the class; column type names are resolved through
        /// ClickHouseDataTypeMappings.FindMapping.
        /// </summary>
        static Func<DbDataReader,DbDataReader> _dbDataReaderConverter = DbDataReaderConverter.CreateDbDataReaderConverter<global::ClickHouse.Client.ADO.Readers.ClickHouseDataReader>(name=>ClickHouseDataTypeMappings.FindMapping(name));
        public GcClickHouseCommand(){}
        internal GcClickHouseCommand(GcClickHouseConnection connection):base(connection) {}

        protected override bool NeedArrayParameterConversion => true;
        protected override ProviderInfoBase ProviderInfo => new ClickHouseProviderInfo();

        protected override ClickHouseCommand CreateInnerCommand(ClickHouseConnection connection) => connection.CreateCommand();
        protected override ClickHouseDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var innerParameter=UnderlyingCommand.CreateParameter();
            // A leading '@' is trimmed before quoting, and only the second item of the returned
            // tuple is used as the name.
            innerParameter.ParameterName=new ClickHouseProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            innerParameter.ClickHouseType = GetClickhouseDbTypeByValue(genericParameter.Value);
            innerParameter.Value = genericParameter.Value;
            return innerParameter;
        }
        protected override DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader) => _dbDataReaderConverter(innercommandDataReader);
        protected override string GetPrimitiveParameterNameText(string nameInSql, object value)
        {
            var type=GetClickhouseDbTypeByValue(value);
            // Doubled braces emit literal braces, so nameInSql "p1" with a double value yields
            // "{p1:Float64}".
            return $"{{{nameInSql}:{type}}}";
        }
        /// <summary>
        /// Matches on the lowercased short type name. Null and every unlisted type, such as
        /// integers, decimals and strings, map to "String".
        /// </summary>
        static string GetClickhouseDbTypeByValue(object value)
        {
            if(value==null)
                return "String";
            switch(value.GetType().Name.ToLower())
            {
                case "datetime":
                    return GetDateTimeOrDateType((DateTime)value);
                case "datetimeoffset":
                    // The offset is converted to UTC before the time-of-day test, so a local
                    // midnight with a nonzero offset becomes DateTime.
                    return GetDateTimeOrDateType(((DateTimeOffset)value).UtcDateTime);
                case "single":
                case "double":
                    return "Float64";
                case "boolean":
                    return "Bool";
                default:
                    return "String";
            }
        }
        static string GetDateTimeOrDateType(DateTime datetime)
        {
            // A value at exactly 00:00:00.000 maps to Date, while one at 00:00:01 maps to
            // DateTime. Ticks below a millisecond are not checked.
            if(datetime.Hour==0 && datetime.Minute==0 && datetime.Second==0 && datetime.Millisecond==0)
                return "Date";
            return "DateTime";
        }
    }
}
