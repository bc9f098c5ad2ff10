/*
 * Returns a result-set data provider for a provider kind and a storage document.
 */
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal interface IResultSetDataProviderFactory
    {
        IResultSetDataProvider GetDataProvider(DataProvider dataProvider, Document doc);
    }
}
