/*
 * Supplies the provider name and display name, both KingbaseAdapter, for the Kingbase adapter.
 */
using Belrovan.Data.Extraction.Adapter.Base;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase
{
    internal class KingbaseAdapterProviderInfo : AdapterProviderInfoBase
    {
        public override string ProviderName => "KingbaseAdapter";
        public override string DisplayName => "KingbaseAdapter";
    }
}
