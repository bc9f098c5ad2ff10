using System.Linq;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// The first registered provider of the requested kind that matches the document, or null.
    /// </summary>
    internal class DefaultResultSetDataProviderFactory : IResultSetDataProviderFactory
    {
        private readonly IResultSetDataProvider[] _providers;

        public DefaultResultSetDataProviderFactory(IResultSetDataProvider[] providers)
        {
            _providers = providers;
        }

        public IResultSetDataProvider GetDataProvider(DataProvider dataProvider, Document doc)
            => _providers.FirstOrDefault(p => p.DataProvider == dataProvider && p.Match(doc));
    }
}
