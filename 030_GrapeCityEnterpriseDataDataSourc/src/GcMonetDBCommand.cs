using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB
{
    /// <summary>
    /// Command implementation of MonetDB data source.
    /// </summary>
    public class GcMonetDBCommand : DbCommandWrap<MonetConnection, MonetCommand, GCDbParameter>
    {
        /// <summary>
        /// Initializes a new instance of GcMonetDBCommand. 
        /// </summary>
        public GcMonetDBCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of GcMonetDBCommand. 
        /// </summary>
        public GcMonetDBCommand(GcMonetDBConnection connection) : base(connection)
        {
        }

        /// <inheritdoc/>
        protected override bool NeedArrayParameterConversion => true;

        /// <inheritdoc/>
        protected override ProviderInfoBase ProviderInfo => new MonetDBProviderInfo();

        /// <inheritdoc/>
        protected override MonetCommand CreateInnerCommand(MonetConnection connection)
        {
            // The cast yields null if the connection returns a command of another type, so the
            // wrapper would then hold no inner command.
            return connection.CreateCommand() as MonetCommand;
        }

        /// <inheritdoc/>
        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // The same parameter instance is passed through unchanged, so edits made to it after
            // this call are seen by the command.
            return genericParameter; /* MonetDB data source uses generic parameter. */
        }
    }
}
