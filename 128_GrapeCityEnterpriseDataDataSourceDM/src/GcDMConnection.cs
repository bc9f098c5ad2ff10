using Dm;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.DM
{
    /// <summary>
    /// The DM (Dameng) connection, through the vendor's ADO.NET driver.
    /// </summary>
    [ProviderInfoAttribute(typeof(DMProviderInfo))]
    public class GcDMConnection : DbConnectionWrap<DmConnection, DmCommand, DmParameter>
    {
        public GcDMConnection() : base()
        {
        }

        public GcDMConnection(string connectionString) : base(connectionString)
        {
        }

        protected override DbCommandWrap<DmConnection, DmCommand, DmParameter> CreateDbCommandWrap() => new GcDMCommand(this);

        protected override DmConnection CreateInnerConnection() => new DmConnection();

        protected override DmConnection CreateInnerConnection(string connectionString) => new DmConnection(connectionString);
    }
}
