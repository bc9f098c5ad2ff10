/*
 * Holds the security filters, keyed by entity name, and one global filter. It decides which of
 * them apply to the entities a query tree uses and records which parameters the returned filters
 * reference. The setters must run before the getters; otherwise the getters see an empty
 * dictionary and an unset global filter. A typical flow passes the result of GetUseSecurityEnities
 * to GetSecurityFilter and the same entity list to GetGlobalFilter. Applicability is decided by
 * the model context's HasConsistentPath, and UsedParameters accumulates across every filter
 * fetched from the same instance.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    class FilterManager
    {
        private IModelContext _modelContext;
        private IReadOnlyDictionary<string, IFilter> _securityFilters;
        private GlobalFilter _globalFilter;

        private IParameterCollection _securityParameters;
        private IParameterCollection _globalParameters;
        /// <summary>
        /// Because this is a set, a parameter referenced several times, or by both filter kinds, is
        /// recorded once.
        /// </summary>
        private HashSet<IQueryParameter> _usedParameters;

        internal FilterManager(IModelContext model)
        {
            _modelContext = model;
            _globalFilter = new GlobalFilter();
            _usedParameters = new HashSet<IQueryParameter>();
            _securityFilters = new Dictionary<string, IFilter>();
        }

        internal IEnumerable<IQueryParameter> UsedParameters => _usedParameters;
        /// <summary>
        /// 根据root中的entity，匹配出需要的进行安全过滤的实体
        /// </summary>
        internal IReadOnlyList<string> GetUseSecurityEnities(IReadOnlyList<string> QueryTreeEntities)
        {
            //用交集realted方式求匹配部分
            var noScurityrities = _securityFilters.Keys.Intersect(QueryTreeEntities).ToList();
            // Security entities that the query names directly go straight into the result. The
            // remaining ones are added below only if some query entity reaches them through a
            // consistent path. For example, with filters on A and B and query entities [A, C], A
            // is kept at once, and B is kept only if A or C has a consistent path to B.
            var securityEntities = _securityFilters.Keys.Except(noScurityrities).ToList();
            //针对没有直接使用的，判断是否使用到了其他的有安全过滤器的实体
            //如果使用了，表示采用了join，则需要加过滤条件
            foreach (var secrityEntity in securityEntities)
            {
                if (QueryTreeEntities.Any(queryEntity => _modelContext.HasConsistentPath(queryEntity, secrityEntity)))
                {
                    noScurityrities.Add(secrityEntity);
                }
            }
            return noScurityrities;
        }

        /// <summary>
        /// 根据security过滤器中涉及的实体，和查询请求中的RootEntity，获取相应的filter
        /// </summary>
        /// <param name="securityEntities"></param>
        /// <returns></returns>
        internal ExpressionItem GetSecurityFilter(IEnumerable<string> securityEntities)
        {
            // Filters for all the given entities are merged into one context, and entities with no
            // registered filter are skipped.
            var filterContext = new FilterContext();
            foreach (var entity in securityEntities)
            {
                //如果查询的对象，包含这个Security的实体，则把过滤器使用上
                if (_securityFilters.TryGetValue(entity, out IFilter filter))
                {
                    filterContext.Merge(filter.Filter);
                }
            }

            // Parameters are looked up only in the collection supplied with the security filters;
            // if none was supplied, nothing is recorded.
            CheckUsedParameters(filterContext.Filter, _securityParameters?.Parameters);

            return filterContext.Filter;
        }

        internal void SetGolbalFilter(ExpressionItem filter, IParameterCollection parameters)
        {
            _globalFilter.SetFilter(filter);
            _globalParameters = parameters;
        }

        internal void SetSecurityFilter(IReadOnlyDictionary<string, IFilter> securityFilters, IParameterCollection parameters)
        {
            // A null dictionary leaves both the previous filters and their parameters in place.
            if (securityFilters != null)
            {
                _securityFilters = securityFilters;
                _securityParameters = parameters;
            }
        }
        /// <summary>
        /// 如果安全实体相关的，只要查询字段中匹配一个，就使用过滤器
        /// 如果安全实体和全局去掉安全实体相关的，或者全局过滤器，必须全部匹配全局过滤器目标实体，才使用过滤器
        /// 全局过滤器仅增加条件，不影响目标实体，因此不增加实体
        /// 当关联路径不满足全局过滤器的要求时，则不返回。
        /// </summary>
        /// <returns></returns>
        internal ExpressionItem GetGlobalFilter(IReadOnlyList<string> QueryTreeEntities)
        {
            // Every entity referenced by the global filter must be reachable from at least one
            // query entity; otherwise null is returned and no parameters are recorded. A filter
            // that references no entities passes, since All over an empty set is true.
            var isMatch = _globalFilter.FilterEntities.All(
                globalFilterEntity => QueryTreeEntities.Any(queryEntity => _modelContext.HasConsistentPath(queryEntity, globalFilterEntity)));

            if (!isMatch)
            {
                return null;
            }

            CheckUsedParameters(_globalFilter.Filter, _globalParameters?.Parameters);
            return _globalFilter.Filter;
        }

        private void CheckUsedParameters(ExpressionItem filter, IReadOnlyList<IQueryParameter> parameters)
        {
            if(filter is null || parameters is null)
            {
                return;
            }

            // Walks the expression tree depth-first. A parameter node's Value text is matched by
            // exact name against the collection and the match is recorded, then every argument is
            // visited the same way.
            if(filter.Type == ExpressionType.Parameter)
            {
                string parameterName = filter.Value.ToString();
                var usedParameters = parameters.First(p => p.Name == parameterName);
                _usedParameters.Add(usedParameters);
            }

            filter.Arguments.ForEach(args => CheckUsedParameters(args, parameters));
        }
    }
}
