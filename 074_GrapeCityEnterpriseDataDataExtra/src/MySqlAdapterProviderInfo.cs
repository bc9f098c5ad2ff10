/*
 * Provider description for the MySQL adapter, whose provider name and display name are both the
 * fixed text MySqlAdapter.
 */
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.MySql.Internal;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql
{
    internal class MySqlAdapterProviderInfo : AdapterProviderInfoBase
    {
        public override string ProviderName => "MySqlAdapter";

        public override string DisplayName => "MySqlAdapter";
    }
}
