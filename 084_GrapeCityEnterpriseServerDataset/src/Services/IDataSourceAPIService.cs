/*
 * Declares three async data source API calls: add, update and connection test. Each takes a view
 * model and returns its own result model.
 */
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    public interface IDataSourceAPIService
    {
        Task<AddDataSourceReturnViewModel> AddDataSourceAsync(AddDataSourceViewModel model);

        Task<UpdateDataSourceReturnViewModel> UpdateDataSourceAsync(UpdateDataSourceViewModel model);

        Task<TestConnectionReturnViewModel> TestConnectionAsync(TestConnectionViewModel model);
    }
}
