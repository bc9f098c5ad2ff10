/*
 * Base generator for relational providers that swaps in an RDBMS text generator while keeping
 * everything else from SqlGeneratorDefault.
 */
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager;

/// <summary>
/// Modify by #debug-sc-4179
/// </summary>
internal class RDBMSSqlGenerator : SqlGeneratorDefault
{
    public RDBMSSqlGenerator(ILoggerFactory loggerFactory) : base(loggerFactory)
    {
    }

    protected override TextGeneratorDefault GetTextGenerator()
    {
        return new RDBMSTextGenerator(LoggerFactory);
    }
}
