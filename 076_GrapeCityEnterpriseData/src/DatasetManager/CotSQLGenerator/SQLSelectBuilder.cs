/*
 * Builds one SQL string per model element, keyed by its Id: raw tables go through SimpleSQLBuilder
 * and pivots through ComplexSQLBuilder, each with a new builder instance and the same global
 * filters and context where. Null Tables or Pivots lists are skipped, and an Id that repeats
 * across both lists makes Dictionary.Add throw.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    class SQLSelectBuilder
    {
        public Dictionary<string, string> Generate(AggregationModel model, ICotMeta metaData, string contextWhere = null, IReadOnlyDictionary<string, Object> extensionInfo = null)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            if(model.Tables != null)
            {
                foreach (var raw in model.Tables)
                {
                    ret.Add(raw.Id, new SimpleSQLBuilder().GenerateSimpleSQL(raw, metaData, model.Filters, contextWhere, extensionInfo));
                }
            }

            if(model.Pivots!=null)
            {
                foreach (var pivot in model.Pivots)
                {
                    ret.Add(pivot.Id, new ComplexSQLBuilder().GenerateComplexSQL(pivot, metaData, model.Filters, contextWhere, extensionInfo));
                }
            }

            return ret;
        }
    }
}
