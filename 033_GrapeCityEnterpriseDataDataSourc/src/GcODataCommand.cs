using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.OData.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.OData
{
    /// <summary>
    /// Implements GcODataCommand class.
    /// </summary>
    public class GcODataCommand : GrapeCity.Data.DataSource.Common.Abstraction.Wrappers.DbCommandWrap<ODataConnectionImpl, ODataCommandImpl, GCDbParameter>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GcODataCommand"/> class.
        /// </summary>
        public GcODataCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GcODataCommand"/> class.
        /// </summary>
        /// <param name="connection"></param>
        internal GcODataCommand(GcODataConnection connection)
            : base(connection)
        {
        }

        /// <inheritdoc/>
        protected override bool NeedArrayParameterConversion => true;

        /// <inheritdoc/>
        protected override ProviderInfoBase ProviderInfo => new ODataProviderInfo();

        /// <inheritdoc/>
        protected override ODataCommandImpl CreateInnerCommand(ODataConnectionImpl connection)
        {
            // The cast holds because ODataConnectionImpl.CreateDbCommand always returns an
            // ODataCommandImpl; it throws ConnectionClosed unless the inner connection is open.
            return (ODataCommandImpl)connection.CreateCommand();
        }

        /// <inheritdoc/>
        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // Parameters are passed through unchanged, since ODataCommandImpl creates and reads
            // GCDbParameter instances directly.
            return genericParameter;
        }
    }
}
