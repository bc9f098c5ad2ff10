/*
 * Uses the relational SQL generator as is, except that result-set models are built by a
 * SQLite-specific model generator.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal class SQLiteGenerator : RDBMSSqlGenerator
    {
        public SQLiteGenerator(ILoggerFactory loggerFactory) : base(loggerFactory)
        {
        }
        protected override ModelGeneratorDefault GetModelGenerator()
        {
            return new SQLiteModelGenerator(this.LoggerFactory);
        }
    }
}
