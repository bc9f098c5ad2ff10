using GrapeCity.Enterprise.Data.DataSource.MySql.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.MariaDB
{
    public class MariaDBProviderInfo : MySqlProviderInfo
    {
        public override string ProviderName => "MariaDB";

        public override string DisplayName => "MariaDB";
    }
}
