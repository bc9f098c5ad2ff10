namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  /// <summary>
  /// Represents semantic table or query field.
  /// </summary>
  abstract class SqlExpression
  {
    private readonly string _fieldName;
    private bool _isField;
    private bool _isHidden;
    private GrapeCity.DataModel.SemanticModeling.Extensibility.SqlDataType _sqlDataType;
    private string _tableAlias;
    private string _alias;
    private int _accessibilityDepth;

    protected SqlExpression(string fieldName, bool isField)
    {
      _fieldName = fieldName;
      _isField = isField;
      _isHidden = false;
      _sqlDataType = GrapeCity.DataModel.SemanticModeling.Extensibility.SqlDataType.Unknown;
      _tableAlias = string.Empty;
      _alias = _fieldName;
      _accessibilityDepth = 0;
    }

    /// <summary>
    /// Name of the field in original Server table or query.
    /// </summary>
    public string FieldName => _fieldName;

    /// <summary>
    /// Flag which shows if table tree field is the result of GROUP BY clause.
    /// </summary>
    public bool IsField { get => _isField; set => _isField = value; }

    /// <summary>
    /// Flag which shows if particular field should be included in rerults of query.
    /// </summary>
    public bool IsHidden { get => _isHidden; set => _isHidden = value; }

    /// <summary>
    /// Type of the field in terms of SqlDataType class.
    /// </summary>
    public GrapeCity.DataModel.SemanticModeling.Extensibility.SqlDataType SqlDataType { get => _sqlDataType; set => _sqlDataType = value; }

    /// <summary>
    /// Default table alias.
    /// </summary>
    public string TableAlias { get => _tableAlias; set => _tableAlias = value; }

    /// <summary>
    /// Alias of the column in results of query returned by SqlQuery (if not specified explicitly, field name is used).
    /// </summary>
    public string Alias { get => _alias; set => _alias = value; }

    /// <summary>
    /// Provides information where in the subquery stack is particual table tree field defined.
    /// </summary>
    internal int AccessibilityDepth { get => IsField ? int.MaxValue : _accessibilityDepth; set => _accessibilityDepth = value; }
  }
}
