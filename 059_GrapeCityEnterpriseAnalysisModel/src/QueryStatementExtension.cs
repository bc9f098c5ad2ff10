/*
 * Adds each given key to a statement as a Reference item, unless a Reference item whose Value
 * equals that key is already present, so keys are merged without duplicating selected columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    public static class QueryStatementExtension
    {
        public static void MergePrimaryKey(this QueryStatement query,IEnumerable<string> keys)
        {
            // The query is lazy, so keys added in the loop are seen by later checks; a key
            // repeated in keys is added once.
            var valueItems = query.QueryItems.Where(qItem => qItem.Type == ExpressionType.Reference);
            foreach (var key in keys)
            {
                if (valueItems.Any(expr => key.Equals(expr.Value)))
                {
                    continue;
                }

                query.QueryItems.Add(new ExpressionItem(key, ExpressionType.Reference));
            }
        }
    }
}
