/*
 * Builds in-memory preview model objects and checks entity and attribute bindings against a live
 * data source. The Preview classes are plain settable implementations of the modeling interfaces,
 * and PreviewContextValueProvider matches security-filter context property names to the values
 * supplied for them by position. ValidateAttributeServiceImpl turns a binding into a SELECT
 * statement, asks the provider's utility for preview variants, wraps each in SELECT DISTINCT and
 * runs them in turn. A binding counts as valid when any variant opens a reader without throwing,
 * and the exceptions from failed variants are collected along the way.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    #region 内部类
    internal class PreviewDataAnalysisModel : IDataAnalysisModel
    {
        public IModel Model { get; set; }
        public IDataSource DataSource { get; set; }
    }
    internal class PreviewModel : IModel
    {
        public IReadOnlyList<IEntity> Entities { get; set; }
        public IReadOnlyList<ISecurityFilter> SecurityFilters { get; set; }
        /// <summary>
        /// Relations has no setter and starts as a new empty list, so a preview model never carries
        /// relations between its entities.
        /// </summary>
        public IReadOnlyList<IRelation> Relations { get; } = new List<IRelation>();
    }
    internal class PreviewSecurityFilter : ISecurityFilter
    {
        public IAttribute SourceAttribute { get; set; }
        public SecurityFilterOperator Operator { get; set; }
        public string ContextPropertyName { get; set; }
        public SecurityFilterContextType ContextType { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
    internal class PreviewEntity : IEntity
    {
        public string Binding { get; set; }
        public EntityBindingType BindingType { get; set; }
        public IReadOnlyList<IAttribute> Attributes { get; set; }
        public IModel OwnerModel { get; set; }
        public IDataSource OwnerDataSource { get; set; }
        public bool IsHidden { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
    internal class PreviewAttribute : IAttribute
    {
        public string Binding { get; set; }
        public AttributeBindingType BindingType { get; set; }
        public AttributeLogicalDataType DataType { get; set; }
        public string CLRDataTypeName { get; set; }
        public IEntity OwnerEntity { get; set; }
        public bool IsNullable { get; set; }
        public bool IsUnique { get; set; }
        public bool IsHidden { get; set; }
        public bool IsDate { get; set; }
        public DataVizAIHint DataVizAIHint { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }

    internal class PreviewContextValueProvider : IContextValueProvider
    {
        /// <summary>
        /// Both indexes map a context property name, compared ignoring case, to the position of its
        /// filter in the constructor's filters array, and that position also indexes _filterValues.
        /// </summary>
        private readonly Dictionary<string, int> userIndex;
        private readonly Dictionary<string, int> orgIndex;
        /// <summary>
        /// One entry per filter, and an entry stays null when no value or a null value was supplied
        /// for that position.
        /// </summary>
        private readonly string[][] _filterValues;
        public PreviewContextValueProvider(PreviewSecurityFilterViewModel[] filters, object[] filterValues)
        {

            userIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            orgIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < filters.Length; i++)
            {
                var filter = filters[i];
                // Any filter whose context type is not UserContextProperty goes to the
                // organization index, and Dictionary.Add throws ArgumentException if two filters
                // of the same kind share a property name ignoring case.
                if (filter.ContextType == ViewModelSecurityFilterContextType.UserContextProperty)
                {
                    userIndex.Add(filter.ContextPropertyName, i);
                }
                else
                {
                    orgIndex.Add(filter.ContextPropertyName, i);
                }
            }

            // The array is sized by filters but filled by walking filterValues, so positions past
            // filterValues.Length stay null, and a filterValues array longer than filters throws
            // IndexOutOfRangeException.
            _filterValues = new string[filters.Length][];
            for (int i = 0; i < filterValues.Length; i++)
            {
                var filterValue = filterValues[i];
                string[] arr = null;
                if (filterValue != null)
                {
                    // JArray.ToArray yields a JToken array, which matches object[] through array
                    // covariance, so the next branch turns each element into a string.
                    if (filterValue is JArray jArray)
                    {
                        filterValue = jArray.ToArray();
                    }
                    // For example, a JSON array ["a", 3] becomes {"a", "3"}.
                    if (filterValue is object[] filterValueArray)
                    {
                        arr = filterValueArray.Select(p => Convert.ToString(p)).ToArray();
                    }
                    else
                    {
                        // Any non-array value becomes a one-element array, so 5 becomes {"5"}.
                        arr = new[] { Convert.ToString(filterValue) };
                    }
                }
                _filterValues[i] = arr;
            }
        }

        public string[] GetOrganizationContextValues(string organizationContextPropertyName)
        {
            // An unknown property name returns null; otherwise the values stored at that filter's
            // position are returned, and these may be null too.
            if (orgIndex.TryGetValue(organizationContextPropertyName, out int idx) && idx < _filterValues.Length)
            {
                return _filterValues[idx];
            }
            return null;
        }

        public string[] GetUserContextValues(string userContextPropertyName)
        {
            // Uses the same lookup as the organization case, but against the user-context index.
            if (userIndex.TryGetValue(userContextPropertyName, out int idx) && idx < _filterValues.Length)
            {
                return _filterValues[idx];
            }
            return null;
        }
    }
    #endregion
    internal class ValidateAttributeServiceImpl : IValidateAttributeService
    {
        /// <summary>
        /// The bridge opens the database connections, and the factory supplies the
        /// provider-specific utility that produces the preview statements.
        /// </summary>
        private IDataSourceBridge _datasourceBridge;
        /// <summary>
        /// Passed to GeneratePreviewSQLs along with each statement being checked.
        /// </summary>
        private readonly int _topNumber = 1;
        private IDataSourceBridgeFactory _datasourceBridgeFactory;
        private ILogger _logger;
        public ValidateAttributeServiceImpl(IDataSourceBridge datasourceBridge, IDataSourceBridgeFactory datasourceBridgeFactory, ILogger<IValidateAttributeService> logger)
        {
            _datasourceBridge = datasourceBridge;
            _datasourceBridgeFactory = datasourceBridgeFactory;
            _logger = logger;
        }
       
        public bool ValidateBindingEntity(EntityBindingViewModel entityBinding, IEmbeddedDataSource datasource)
        {
            // A table binding is checked by selecting every column from it directly, so binding
            // Orders gives SELECT * FROM Orders, and any exceptions are discarded.
            var sql = CreateSQL_SelectAllFromTableBinding(entityBinding.Binding);
            var flag = Validate(datasource, sql, out _);
            return flag;
        }

        public bool ValidatePrimitiveBindingEntity(EntityBindingViewModel entityBinding, IEmbeddedDataSource datasource)
        {
            // A primitive binding holds SQL text, so it is wrapped as a derived table aliased TMP
            // before the same check.
            var sql = CreateSQL_SelectAllFromInnerSQL(entityBinding.Binding);
            var flag = Validate(datasource, sql, out _);
            return flag;
        }

        public bool ValidateBindingAttribute(EntityBindingViewModel entityBinding, AttributeBindingViewModel attributeBinding, IEmbeddedDataSource datasource, out Exception exception)
        {
            var sql = CreateSQL_SelectColumnFromTableBinding(entityBinding.Binding, attributeBinding.Binding);
            var flag = Validate(datasource, sql, out var exceptions);
            // On success the list can still hold failures from earlier variants, so exception may
            // be non-null while the result is true, and it is null when the first variant passes
            // or no variants were generated.
            exception = exceptions.Any() ? exceptions.Last() : null;
            return flag;
        }

        private bool Validate(IEmbeddedDataSource datasource, string sql, out List<Exception> exceptions)
        {
            // The utility is chosen by the data source's provider name, so the preview statements
            // are generated per provider.
            var utility = this._datasourceBridgeFactory.GetUtility(datasource.Provider);
            // Each variant X becomes SELECT DISTINCT * FROM (X) TMP, and ToList fixes the order in
            // which they are tried.
            var dbsqls = utility.GeneratePreviewSQLs(sql, _topNumber).Select(CreateSQL_SelectDistinctAllFromLimitedSQL).ToList();
            var flag = ValidateSQL(datasource.Provider, datasource.ConnectionString, dbsqls, out var exceptionses);
            exceptions = exceptionses;
            return flag;
        }
        public bool ValidatePrimitiveBindingAttribute(EntityBindingViewModel entityBinding, AttributeBindingViewModel attributeBinding, IEmbeddedDataSource datasource, out Exception exception)
        {
            // A custom SQL entity is used as a subquery aliased tmp; otherwise the binding is the
            // FROM target directly, so attribute A+B on table T gives SELECT A+B as tmpcol FROM T.
            string sql =
                entityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable
                ? "SELECT " + attributeBinding.Binding + " as tmpcol FROM (" + entityBinding.Binding + ") tmp"
                : "SELECT " + attributeBinding.Binding + " as tmpcol FROM " + entityBinding.Binding;
            var flag = Validate(datasource, sql, out var exceptions);
            exception = exceptions.Any() ? exceptions.Last() : null;
            return flag;
        }

        /// <summary>
        /// 根据数据源校验
        /// </summary>
        private bool ValidateSQL(string providerName, string connectionString, string sql, out Exception exception)
        {
            exception = null;
            var flag = true;
            try
            {
                // A new connection is opened for each statement and disposed when the using block
                // ends, whether or not the statement succeeds.
                using (DbConnection conn = _datasourceBridge.CreateConnection(providerName, connectionString))
                {
                    conn.Open();
                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    // Only executing matters here: the reader is disposed at once without reading
                    // rows, and any error from opening, creating or executing falls into the
                    // catch.
                    using (cmd.ExecuteReader()) { }
                    exception = null;
                    return flag;
                }
            }
            catch (Exception ex)
            {
                flag = false;
                // Only the failing statement is logged, at Debug level; the exception itself goes
                // back to the caller through the out parameter.
                _logger.LogDebug("Error SQL is:{0}", sql);
                exception = ex;
            }
            return flag;
        }

        /// <summary>
        /// 根据多个sql校验，只要有一个通过就算OK
        /// </summary>
        private bool ValidateSQL(string providerName, string connectionString, List<string> sqls, out List<Exception> exceptions)
        {
            exceptions = new List<Exception>();
            // Statements are tried in order and the loop stops at the first one that executes,
            // while an empty list yields false with no exceptions.
            foreach (var sql in sqls)
            {
                var flag = ValidateSQL(providerName, connectionString, sql, out var exp);
                if (flag)
                {
                    return true;
                }
                exceptions.Add(exp);
            }
            return false;
        }

        private string CreateSQL_SelectAllFromInnerSQL(string entityBindingSql)
        {
            return "SELECT * FROM (" + entityBindingSql + ") TMP";
        }

        private string CreateSQL_SelectAllFromTableBinding(string entityBinding)
        {
            return "SELECT * FROM " + entityBinding;
        }

        private string CreateSQL_SelectDistinctAllFromLimitedSQL(string sqlWithLimit)
        {
            return "SELECT DISTINCT * FROM (" + sqlWithLimit + ") TMP";
        }
        private string CreateSQL_SelectColumnFromTableBinding(string entityBinding, string quotedColumnName)
        {
            // The column name is inserted exactly as given, so any quoting must already be present
            // in it.
            return "SELECT " + quotedColumnName + " FROM " + entityBinding;
        }
    }
}
