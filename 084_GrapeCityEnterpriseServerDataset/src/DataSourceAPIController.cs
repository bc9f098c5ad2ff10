/*
 * Exposes create, connection-test and update endpoints for data sources. Each one hands the bound
 * model to an injected data source service and reshapes the service's result. When the service
 * reports any errors, the whole result object is returned unchanged; otherwise only its data is
 * wrapped in a new object with a Data property. The methods return object, so MVC serializes plain
 * values as JSON and executes IActionResult values such as BadRequest as results.
 */
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server.Dataset
{
    [Route("/api/datasources")]
    public class DataSourceAPIController : NoCacheControllerBase<DataSourceAPIController>
    {
        public DataSourceAPIController(
            IConfiguration configuration,
            IHttpLoopback2 httpLoopback2
        ) : base(configuration, httpLoopback2)
        {
        }

        /// <summary>
        /// Add data source
        /// </summary>
        [Authorize(Roles = "create-data-source")]
        [HttpPost]
        public async Task<object> AddDataSourceAsync(
            [FromBody]
            AddDataSourceViewModel model,
            [FromServices]
            IDataSourceAPIService dataSourceService)
        {
            // Only callers in the create-data-source role reach this point. The service's tuple
            // carries id, name and provider as Item1 to Item3, which are renamed for the response.
            AddDataSourceReturnViewModel result = await dataSourceService.AddDataSourceAsync(model);
            if (result.Errors.Any())
            {
                return result;
            }
            return new
            {
                Data = new
                {
                    Id = result.Data.Item1,
                    Name = result.Data.Item2,
                    Provider = result.Data.Item3
                }
            };
        }

        /// <summary>
        /// Test Connection
        /// </summary>
        [HttpPost("test-connection")]
        public async Task<object> TestConnection(
            [FromBody]
            TestConnectionViewModel model,
            [FromServices]
            IDataSourceAPIService dataSourceService)
        {
            TestConnectionReturnViewModel result = await dataSourceService.TestConnectionAsync(model);
            if (result.Errors.Any())
            {
                return result;
            }
            return new
            {
                Data = result.Data
            };
        }

        /// <summary>
        /// Update data source
        /// </summary>
        [HttpPut("{id}")]
        public async Task<object> UpdateDataSourceAsync(
            string id,
            [FromBody]
            UpdateDataSourceViewModel model,
            [FromServices]
            IDataSourceAPIService dataSourceService)
        {
            // Checked before the model is touched, so the service never receives an empty id.
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest("Data source id can not be empty.");
            }
            // The route id always overrides any Id sent in the body.
            model.Id = id;
            UpdateDataSourceReturnViewModel result = await dataSourceService.UpdateDataSourceAsync(model);
            if (result.Errors.Any())
            {
                return result;
            }
            // Item3 is a configuration object whose provider, advanced-config flag, connection
            // string and mapping configs are flattened next to id and name.
            return new
            {
                Data = new
                {
                    Id = result.Data.Item1,
                    Name = result.Data.Item2,
                    Provider = result.Data.Item3.Provider,
                    UseAdvancedConfig = result.Data.Item3.UseAdvancedConfig,
                    ConnectionString = result.Data.Item3.ConnectionString,
                    MappingConfigs = result.Data.Item3.MappingConfigs
                }
            };
        }
    }
}
