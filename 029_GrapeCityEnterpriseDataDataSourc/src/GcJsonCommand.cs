/*
 * Adapts the JSON provider's command to the shared DbCommandWrap base by creating the inner
 * JsonCommandImpl from the wrapped connection and passing parameters through unconverted.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Json.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Json
{
    public class GcJsonCommand : DbCommandWrap<JsonConnectionImpl, JsonCommandImpl, GCDbParameter>
    {
        public GcJsonCommand() : base()
        {
        }

        /// <summary>
        /// GcJsonConnectionLegacy.CreateDbCommandWrap uses this constructor, so commands it creates
        /// are tied to that connection.
        /// </summary>
        internal GcJsonCommand(GcJsonConnectionLegacy connection) : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => false;

        /// <summary>
        /// A new JsonProviderInfo is built on each read of this property.
        /// </summary>
        protected override ProviderInfoBase ProviderInfo => new JsonProviderInfo();

        protected override JsonCommandImpl CreateInnerCommand(JsonConnectionImpl connection)
        {
            // The cast requires connection.CreateCommand to return a JsonCommandImpl, otherwise it
            // throws InvalidCastException.
            return (JsonCommandImpl)connection.CreateCommand();
        }

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // Parameters are already GCDbParameter, so the same instance is handed on with no
            // conversion.
            return genericParameter;
        }
    }
}
