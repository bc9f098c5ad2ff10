/*
 * Turns security filters into filter expression trees grouped by entity. The public Build reads
 * each filter's values from the organization or user context. It then builds an EqualTo,
 * NotEqualTo, In or NotIn function over the attribute, or an EqualTo test against a null literal
 * when no values come back. Each value becomes a named parameter in one shared collection, so
 * Parameters holds the values the returned filters refer to once Build has run. Filters on the
 * same entity end up in one RelationFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
  public class SecurityFilterBuilder
  {
    /// <summary>
    /// Shared by every Build call and never cleared here, so parameters accumulate over the
    /// builder's lifetime.
    /// </summary>
    IParameterCollection _parameterList;
    public SecurityFilterBuilder(IModelContext model)
    {
      _parameterList = IParameterCollection.Create(model, "SP");
    }

    public IReadOnlyDictionary<string, IFilter> Build(IReadOnlyList<ISecurityFilter> securityFilters, IContextValueProvider valueProvider)
    {
      var grouped = new Dictionary<string, RelationFilter>();
      foreach (var secFilter in securityFilters)
      {
        var filter = this.Build(secFilter, valueProvider);

        // The first filter for an entity becomes that entity's group, and later ones are merged
        // into it. For example, two filters on Orders yield a single entry.
        if(grouped.TryGetValue(filter.BaseEntity, out var group))
        {
          group.Merge(filter.Filter);
        }
        else
        {
          grouped.Add(filter.BaseEntity, filter);
        }
      }

      // Copies the groups into a new dictionary keyed by entity name, with each RelationFilter
      // typed as IFilter.
      return grouped.ToDictionary(kv => kv.Key, kv => (IFilter)kv.Value);
    }

    public IParameterCollection Parameters
    {
      get
      {
        return _parameterList;
      }
    }

    RelationFilter Build(ISecurityFilter secFilter, IContextValueProvider valueProvider)
    {
      // These names form the "Entity.Attribute" path used in attribute expressions, and the entity
      // name is also the grouping key.
      string entityName = secFilter.SourceAttribute.OwnerEntity.Name;
      string attributeName =  secFilter.SourceAttribute.Name;
      string[] values = null;
      if(secFilter.ContextType == SecurityFilterContextType.Organization)
      {
        values = valueProvider.GetOrganizationContextValues(secFilter.ContextPropertyName);
      }
      else
      {
        values = valueProvider.GetUserContextValues(secFilter.ContextPropertyName);
      }
      ExpressionItem filter = null;
      // A null or empty value list yields an EqualTo test against a null literal instead of an In
      // with no values.
      if(values == null || values.Length == 0)
      {
        var expItem = new ExpressionItem(entityName + "." + attributeName, ExpressionType.Attribute);
        filter = CreateIsNullFilter(expItem);
      }
      else
      {
        filter = CreateFilter(entityName, attributeName, secFilter.Operator, values);
      }

      return new RelationFilter(entityName, filter);
    }

    ExpressionItem CreateParameterExpression(string entityName, string attributeName, object value)
    {
      // Returns a Variable item naming the parameter created in the shared collection.
      var parameter = _parameterList.CreateParameter(entityName, attributeName, value);
      return new ExpressionItem(parameter.Name, ExpressionType.Variable);
    }

    ExpressionItem CreateIsNullFilter(ExpressionItem attribute)
    {
      return new ExpressionItem(FunctionNames.EqualTo, ExpressionType.Function,
        new ExpressionItem[] { attribute, new ExpressionItem(null, ExpressionType.Literal) });
    }

    ExpressionItem CreateFilter(string entityName, string attributeName, SecurityFilterOperator Operator, string[] values)
    {
      var attribute = new ExpressionItem(entityName + "." + attributeName, ExpressionType.Attribute);

      // For example, Equal with ["A"] gives EqualTo(Entity.Attr, param), while Equal with
      // ["A","B"] falls through to In with two parameters.
      if (Operator == SecurityFilterOperator.Equal && values.Length == 1)
      {
        return new ExpressionItem(FunctionNames.EqualTo, ExpressionType.Function,
          new ExpressionItem[] { attribute, CreateParameterExpression(entityName, attributeName, values[0]) });
      }
      else if(Operator == SecurityFilterOperator.NotEqual && values.Length == 1)
      {
        return new ExpressionItem("NotEqualTo", ExpressionType.Function,
          new ExpressionItem[] { attribute, CreateParameterExpression(entityName, attributeName, values[0]) });
      }
      else
      {
        // Select is deferred, so CreateParameterExpression runs only when this sequence is
        // enumerated, and again on each enumeration.
        var paramList = values.Select(value => CreateParameterExpression(entityName, attributeName, value));
        if (Operator == SecurityFilterOperator.In || Operator == SecurityFilterOperator.Equal)
        {
          return new ExpressionItem(FunctionNames.In, ExpressionType.Function,
            Enumerable.Concat(new ExpressionItem[] { attribute }, paramList));
        }
        else
        {
          // Any other operator lands here, including NotEqual with several values. Values are
          // never empty here, because the caller handles empty lists.
          return new ExpressionItem("NotIn", ExpressionType.Function,
            Enumerable.Concat(new ExpressionItem[] { attribute }, paramList));
        }
      }
    }
  }
}
