/*
 * Builds preview SQL text and its parameter list for one entity described by a view model. Each
 * query path runs the same steps: it renames the filter context properties, builds a one-entity
 * "tmp" model over the data source, and resolves that model's security filters against values from
 * the nested context provider. It then hands those filters to QueryModelActuator and builds the
 * query from a row-limited attribute table. In cache mode, the entity and its attributes are bound
 * by Id to a table name produced by the MonetDB utility instead of their original bindings. The
 * renaming must come first, because both the attribute filter registration and the context
 * provider look filters up by ContextPropertyName.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;

using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json.Linq;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using Microsoft.Extensions.Logging;

internal class GeneratePreviewSQLServiceImpl : IGeneratePreviewSQLService
{
  private readonly IDataSourceBridgeFactory _datasourceBridgeFactory;
    private readonly IExecuteSession _executeSession;
    private readonly ILoggerFactory _loggerFactory;
  public GeneratePreviewSQLServiceImpl(IDataSourceBridgeFactory datasourceBridgeFactory, IExecuteSession executeSession,
        ILoggerFactory loggerFactory)
  {
    _datasourceBridgeFactory = datasourceBridgeFactory;
    _executeSession = executeSession;
    _loggerFactory = loggerFactory;
  }

  /// <summary>
  /// Non-cache path: returns the generated SQL plus one (name, value, isDate) tuple per query
  /// parameter.
  /// </summary>
  public (string, IList<(string, object, bool)>) Query(PreviewEntityDataViewModel viewModel)
  {
    // Must run before model building so that AddSecurityFilter and PreviewContextValueProvider
    // both see the same renamed context_i names.
    viewModel = PatchSecrityFilterContextName(viewModel);
        (IModelContext modelContext, IDataAnalysisModel dataModel) = CreateModelContext(viewModel);
        (IReadOnlyDictionary<string, IFilter> securityFilters, IParameterCollection filterParameters) = CreateFilters(modelContext, dataModel, viewModel);
        var queryModelGenerator = new QueryModelActuator(modelContext, _loggerFactory);
        // Security filters must be set on the actuator before BuildQueryModel, or the query would
        // be built without them.
        queryModelGenerator.SetSecurityFilter(securityFilters, filterParameters);
        var queryResult = queryModelGenerator.BuildQueryModel(CreateQueryTable(viewModel));

        return (queryResult.Query, CreateParameters(modelContext.Provider, queryResult.Parameters));
  }
    /// <summary>
    /// Same steps as Query, but cache mode is passed to both model building and the query table, so
    /// the entity and columns refer to the cached table by attribute Id.
    /// </summary>
    public (string, IList<(string, object, bool)>) QueryCacheMode(PreviewEntityDataViewModel viewModel)
    {
      viewModel = PatchSecrityFilterContextName(viewModel);
      (IModelContext modelContext, IDataAnalysisModel dataModel) = CreateModelContext(viewModel, true);
      (IReadOnlyDictionary<string, IFilter> securityFilters, IParameterCollection filterParameters) = CreateFilters(modelContext, dataModel, viewModel);
      var queryModelGenerator = new QueryModelActuator(modelContext, _loggerFactory);
      queryModelGenerator.SetSecurityFilter(securityFilters, filterParameters);
      var queryResult = queryModelGenerator.BuildQueryModel(CreateQueryTable(viewModel, true));

      return (queryResult.Query, CreateParameters(modelContext.Provider, queryResult.Parameters));
    }


    /// <summary>
    /// The name comes from param.Name unchanged when the provider is ClickHouseV2, compared
    /// case-insensitively via ToLower, and is otherwise formatted by the provider's syntax
    /// provider. The value converter overload depends on whether TypeName is typeof(object): if so,
    /// only DataType is used; otherwise TypeName is used as well.
    /// </summary>
    private IList<(string, object,bool)> CreateParameters(string provider, IEnumerable<IQueryParameter> parameters)
    {
      var syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(provider);
      var result = new List<(string, object, bool)>();
      foreach (var param in parameters)
      {
        var paramName = "ClickHouseV2".ToLower().Equals(provider.ToLower()) ? param.Name : param.GetParameterName(syntaxProvider);
        result.Add((paramName, param.TypeName == typeof(object) ? ParameterValueConverter.ConvertParameterValue(param.DataType, param.Value, provider) : ParameterValueConverter.ConvertParameterValue(param.TypeName, param.DataType, param.Value, provider), param.IsDate));
      }
      return result;
    }

  private (IModelContext, IDataAnalysisModel) CreateModelContext(PreviewEntityDataViewModel viewModel, bool cacheMode = false)
    {
        // The path finder is built from the model just produced, so the context can only resolve
        // paths inside the single "tmp" entity.
        var dataModel = FillModel(viewModel, cacheMode);
        var modelContext = new AnalysisModelContext(dataModel,
          ModelHelper.CreatePathFinder(dataModel.Model), _loggerFactory);

        return (modelContext, dataModel);
    }

    /// <summary>
    /// Embedded sources copy provider and connection string straight from the view model, while
    /// DataSourceDocument sources load the attachment content by DocumentId. Any other type throws.
    /// DatabaseVersion is left unset in both cases.
    /// </summary>
    private EmbeddedDataSource CreateDataSource(DataSourceInfoViewModel dataSourceInfo)
    {
        if (dataSourceInfo.Type == DataSourceType.Embedded)
        {
            return new EmbeddedDataSource { Provider = dataSourceInfo.Provider, ConnectionString = dataSourceInfo.ConnectionString }; 
        }
        else if(dataSourceInfo.Type == DataSourceType.DataSourceDocument)
        {
            var ds = _executeSession.GetAttachmentContent<Document, DataSourceDocument>(dataSourceInfo.DocumentId);
            return new EmbeddedDataSource { ConnectionString = ds.ConnectionString, Provider = ds.Provider };
        }
        else
        {
            throw new InvalidOperationException("Unsupport DataSourceType enum.");
        }
    }

    /// <summary>
    /// Returns a delegate that FillModel applies to the entity builder. In cache mode each
    /// attribute is named by its Id and bound to that Id as Embedded. Otherwise it uses its Name
    /// and original binding.
    /// </summary>
    private Action<IEntityBuilder> AddAttributesAndFilters(PreviewEntityDataViewModel viewModel, bool cacheMode)
    {
        return (b) =>
        {
             foreach (var attr in viewModel.PreviewEntity.AttributeBindings)
             {
               b.AddAttribute(cacheMode ? attr.Id : attr.Name, attBuilder =>
              {
                if (cacheMode)
                {
                  attBuilder.SetBinding(attr.Id, AttributeBindingType.Embedded);                                    
                }
                else
                {
                  attBuilder.SetBinding(attr.Binding, attr.BindingType.ToModel());
                }
                attBuilder.SetDataType(attr.DataType.ToModel()).SetCLRDataType(attr.CLRDataTypeName).SetIsDate(attr.IsDate);

                // Filters are matched to the attribute by Name against SourceAttribute, even in
                // cache mode where the attribute itself is named by Id. Null Filters yields null
                // here, so no filter is added.
                var filters = viewModel.Filters?.Where(f => attr.Name == f.SourceAttribute).ToList();
                if(filters != null && filters.Any())
                {
                  foreach(var securityFilter in filters)
                  {
                    attBuilder.AddSecurityFilter(securityFilter.Operator.ToModel(), securityFilter.ContextType.ToModel(), securityFilter.ContextPropertyName);
                  }
                }
              });
            }
        };
    }

    /// <summary>
    /// The entity is always named "tmp"; CreateQueryTable must use the same name for the query to
    /// find it.
    /// </summary>
    private IDataAnalysisModel FillModel(PreviewEntityDataViewModel viewModel, bool cacheMode)
    {
        var modelBuilder = ModelBuilderFactory.GetModelBuilder();
        
        return modelBuilder.UseEmbeddedDatasource(CreateDataSource(viewModel.DataSourceInfo))
             .AddEntity("tmp", b =>
             {
                 // In cache mode the table name is built by the MonetDB utility from "N" plus
                 // DocumentId and the entity binding's Id, with null as the third argument.
                 var entityBuilder = cacheMode ? b.SetBinding(_datasourceBridgeFactory.GetUtility("MonetDB").GetFullyQualifiedName("N" + viewModel.DocumentId, viewModel.PreviewEntity.EntityBinding.Id, null), EntityBindingType.Table) : b.SetBinding(viewModel.PreviewEntity.EntityBinding.Binding, viewModel.PreviewEntity.EntityBinding.BindingType.ToModel());
                 AddAttributesAndFilters(viewModel, cacheMode)(entityBuilder);
            })
            .Build();
    }


    /// <summary>
    /// Reads back the security filters that the attribute builders declared on the model and
    /// resolves them with values from the preview provider. builder.Parameters is read after Build,
    /// so it holds the parameters created during that call.
    /// </summary>
    private (IReadOnlyDictionary<string, IFilter> securityFilters, IParameterCollection filterParameters) CreateFilters(IModelContext modelContext, IDataAnalysisModel dataModel, PreviewEntityDataViewModel viewModel)
  {
    var builder = new SecurityFilterBuilder(modelContext);
    var filters = builder.Build(dataModel.Model.SecurityFilters, new PreviewContextValueProvider(viewModel.Filters, viewModel.FilterValues));
    return (filters, builder.Parameters);
  }

    private QueryTable CreateQueryTable(PreviewEntityDataViewModel viewModel, bool cacheMode = false)
    {
        // In cache mode each column pairs the attribute Id with its Name; otherwise only the Name
        // is given and the second argument is null.
        var attributes = viewModel.PreviewEntity.AttributeBindings.Select(p => cacheMode? new AttributeColumn(p.Id, p.Name) : new AttributeColumn(p.Name, null));
        var attributeQueryTable = new AttributeQueryTable("tmp", attributes) { Limit = viewModel.RowLimit };
        return attributeQueryTable;
    }

  /// <summary>
  /// Returns the same instance when there are no filters. Otherwise it returns a shallow copy whose
  /// filters get ContextPropertyName set to context_ plus their position, so the third filter
  /// becomes context_2. Positions also index FilterValues, so value i belongs to filter i. Unique
  /// names also keep the Dictionary.Add calls in PreviewContextValueProvider from throwing on
  /// duplicates. The original view model is not modified.
  /// </summary>
  private PreviewEntityDataViewModel PatchSecrityFilterContextName(PreviewEntityDataViewModel viewModel)
  {
    if (viewModel.Filters == null || viewModel.Filters.Length == 0)
    {
      return viewModel;
    }
    
    var newModel = new PreviewEntityDataViewModel
    {
      DataSourceInfo = viewModel.DataSourceInfo,
      DocumentId = viewModel.DocumentId,
      FilterValues = viewModel.FilterValues,
      PreviewEntity = viewModel.PreviewEntity,
      RowLimit = viewModel.RowLimit,
      Filters = viewModel.Filters.Select((f, i) => new PreviewSecurityFilterViewModel{
        ContextPropertyName = $"context_{i}",
        ContextType = f.ContextType,
        Id = f.Id,
        Operator = f.Operator,
        SourceAttribute = f.SourceAttribute,
        SourceAttributeId = f.SourceAttributeId,
        SourceEntityId = f.SourceEntityId
      }).ToArray(),
    };

    return newModel;
  }

  // 临时预览没有继承得到相关的枚举，枚举对应的key为上下文属性类型，值为上下文属性值
  // 如果 OrganizationContext 和 UserContext 同名，整体解决方案不得不重新设计上下文的绑定方式
  // 故这里直接扩展 IContextValueProvider ，实现按上下文对象提供对应的属性值
  class PreviewContextValueProvider : IContextValueProvider
  {
    /// <summary>
    /// Both maps go from context property name, ignoring case, to the filter's position in the
    /// filter array.
    /// </summary>
    private readonly Dictionary<string, int> userIndex;
    private readonly Dictionary<string, int> orgIndex;
    /// <summary>
    /// One slot per filter, holding that filter's values as strings, or null when no value was
    /// supplied.
    /// </summary>
    private readonly string[][] _filterValues;
    public PreviewContextValueProvider(PreviewSecurityFilterViewModel[] filters, object[] filterValues)
    {
      // Null inputs are treated as empty, which leaves both maps empty and makes every lookup
      // return null.
      filters ??= Array.Empty<PreviewSecurityFilterViewModel>();
      filterValues ??= Array.Empty<object>();
      userIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
      orgIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
      for (int i = 0;i<filters.Length;i++) 
      {
        var f = filters[i];
        // Any context type other than UserContextProperty goes to the organization map.
        if (f.ContextType == ViewModelSecurityFilterContextType.UserContextProperty)
        {
          userIndex.Add(f.ContextPropertyName, i);
        }
        else
        {
          orgIndex.Add(f.ContextPropertyName, i);
        }
      }

      this._filterValues = new string[filters.Length][];
      for (int i = 0; i < filterValues.Length;i ++)
      {
        var value = filterValues[i];
        string[] re = null;
        if (value != null)
        {
          // A JArray is first turned into an array of its tokens, which then takes the object[]
          // branch below.
          if (value is JArray arr)
          {
            value = arr.ToArray();
          }
          // Each array element is converted with Convert.ToString, so [1, 2] becomes ["1", "2"]. A
          // scalar 5 becomes the single-element array ["5"].
          if (value is object[] arr2)
          {
            re = arr2.Select(p => Convert.ToString(p)).ToArray();
          }
          else
          {
            re = new string[1] { Convert.ToString(value) };
          }
        }
        
        this._filterValues[i] = re;
      }
    }
    /// <summary>
    /// Returns the values stored at the matching filter's position, or null when the name is
    /// unknown. The length check also returns null when the position lies beyond the stored values.
    /// </summary>
    public string[] GetOrganizationContextValues(string organizationContextPropertyName)
    {
      if (orgIndex.TryGetValue(organizationContextPropertyName, out var indexTmp))
      {
        if (indexTmp < _filterValues.Length)
        {
          return _filterValues[indexTmp];
        }
      }
      return null;
    }

    /// <summary>
    /// Same lookup as the organization variant, but against the user context map.
    /// </summary>
    public string[] GetUserContextValues(string userContextPropertyName)
    {
      if (userIndex.TryGetValue(userContextPropertyName, out var indexTmp))
      {
        if (indexTmp < _filterValues.Length)
        {
          return _filterValues[indexTmp];
        }
      }
      return null;
    }
  }
}
