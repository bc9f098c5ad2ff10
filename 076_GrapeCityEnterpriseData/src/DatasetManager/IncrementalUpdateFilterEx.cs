/*
 * Adds a public Value field to an incremental update filter.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal class IncrementalUpdateFilterEx : IncrementalUpdateFilter
    {
        public object Value;
    }
}
