/*
 * Public command wrapper for the Kingbase adapter: it pairs the generic DbCommandWrap with
 * KingbaseAdapterCommandImpl, gets the inner command from the inner connection, and passes
 * GCDbParameter objects through unchanged.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class GcKingbaseAdapterCommand : DbCommandWrap<KingbaseAdapterConnectionImpl, KingbaseAdapterCommandImpl,
        GCDbParameter>
    {
        public GcKingbaseAdapterCommand()
        {
        }

        public GcKingbaseAdapterCommand(GcKingbaseAdapterConnection connection)
            : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => false;

        /// <summary>
        /// A new provider-info object is built on every read of this property.
        /// </summary>
        protected override ProviderInfoBase ProviderInfo => new KingbaseAdapterProviderInfo();

        protected override KingbaseAdapterCommandImpl CreateInnerCommand(KingbaseAdapterConnectionImpl connection)
        {
            // The cast holds because KingbaseAdapterConnectionImpl.CreateDbCommand, which
            // DbConnection.CreateCommand calls, returns a KingbaseAdapterCommandImpl bound to that
            // connection.
            return (KingbaseAdapterCommandImpl) connection.CreateCommand();
        }

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // The inner command works with GCDbParameter itself, so the parameter is returned as
            // it is.
            return genericParameter;
        }
    }
}
