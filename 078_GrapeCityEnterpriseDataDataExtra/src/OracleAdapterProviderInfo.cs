/*
 * Names the adapter provider OracleAdapter, both internally and for display, for the connection
 * attribute and for the command's ProviderInfo.
 */
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle
{
    internal class OracleAdapterProviderInfo : AdapterProviderInfoBase
    {
        public override string ProviderName => "OracleAdapter";

        public override string DisplayName => "OracleAdapter";
    }
}
