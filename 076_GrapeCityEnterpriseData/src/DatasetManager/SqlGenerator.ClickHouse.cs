/*
 * Builds SQL for ClickHouse data sources by reusing the RDBMS generator and overriding only the
 * model generator, which it creates from the shared logger factory.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager;

/// <summary>
/// Modify by #debug-sc-4179
/// </summary>
internal class ClickHouseGenerator : RDBMSSqlGenerator
{
    public ClickHouseGenerator(ILoggerFactory loggerFactory) : base(loggerFactory)
    {
    }

    protected override ModelGeneratorDefault GetModelGenerator()
    {
        return new ClickHouseModelGenerator(LoggerFactory);
    }
}
