/*
 * Answers which aggregate function applies to a field by looking up its name in a dictionary
 * supplied by the caller.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;

namespace SemanticModelDataProvider.Aggregates
{
    internal sealed class MappedAggregateDataProvider : IAggregateDataProvider
    {
        /// <summary>
        /// The dictionary is stored as passed, not copied, so later changes the caller makes to it
        /// are seen here.
        /// </summary>
        private readonly Dictionary<string, AggregateFunction> _attributeNameAggregateMap;

        /// <summary>
        /// 创建映射聚合数据提供器
        /// </summary>
        /// <param name="attributeNameAggregateMap">属性聚合映射</param>
        /// <exception cref="ArgumentNullException">属性聚合映射为空</exception>
        internal MappedAggregateDataProvider(Dictionary<string, AggregateFunction> attributeNameAggregateMap)
        {
            if (attributeNameAggregateMap == null)
            {
                throw new ArgumentNullException(nameof(attributeNameAggregateMap));
            }

            _attributeNameAggregateMap = attributeNameAggregateMap;
        }
        
        public AggregateFunction GetAggregateFunction(string fieldName)
        {
            // An unmapped name yields None, which callers treat as no aggregation. A null name
            // makes the dictionary lookup throw ArgumentNullException.
            if (!_attributeNameAggregateMap.ContainsKey(fieldName))
            {
                return AggregateFunction.None;
            }

            return _attributeNameAggregateMap[fieldName];
        }
    }
}
