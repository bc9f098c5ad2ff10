/*
 * A query field standing for a semantic-model parameter; each property reads the wrapped Parameter
 * at call time, so later changes to that parameter are seen here.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using GrapeCity.DataModel.SemanticModeling.Data;
  using GrapeCity.DataModel.SemanticModeling.Definition;
  using GrapeCity.DataModel.SemanticModeling.Extensibility;

  sealed class SqlParameter : SqlExpression
  {
    private readonly Parameter _parameter;

    /// <summary>
    /// Always passes false for isField, so the accessibility depth is not forced to int.MaxValue.
    /// </summary>
    public SqlParameter(string fieldName, Parameter parameter) : base(fieldName, false)
    {
      if (parameter == null)
        throw new System.ArgumentNullException(nameof(parameter));
      _parameter = parameter;
    }

    public string ParameterName => _parameter.Name;
    public object ParameterValue => _parameter.Value;
    public DataType DataType => _parameter.DataType; 
    public bool Nullable => _parameter.Nullable;
    public bool AllowBlank => _parameter.AllowBlank;

    /// <summary>
    /// Both Multiple and MultipleChoice cardinalities count as multi-value.
    /// </summary>
    public bool IsMultiValue => _parameter.Cardinality == Cardinality.Multiple || _parameter.Cardinality == Cardinality.MultipleChoice;

    public bool IsSelectAll => SelectAll.IsSelectAll(_parameter.Value);
  }
}
