/*
 * A node for one table in a query tree: it keeps the table's selected fields, child relations
 * leading to further nodes, named parameter expressions, an alias and an optional security filter
 * expression. SqlRelation edges point to child SqlNode objects, so nodes and relations together
 * form the table tree.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using System;
  using System.Collections.Generic;
  using GrapeCity.DataModel.RelationalProvider.Definition;

    /// <summary>
    /// Pairs a parameter name with an expression.
    /// </summary>
    internal class SqlNodeParameter
  {
    public string Name { get; set; }
    public SqlExpression Expression { get; set; }
  }

  class SqlNode
  {
    private readonly Table _table;
    private readonly SqlExpressionCollection _fields;
    private readonly SqlRelationCollection _children;
    private readonly bool _containsNonConstantFields;
    private readonly IList<SqlNodeParameter> _parameters;

    /// <summary>
    /// Settable only inside the assembly; stays null until set.
    /// </summary>
    public SqlExpression SecurityFilter { get; internal set; }

    /// <summary>
    /// The table is required; the field, child and parameter collections start empty and, being
    /// readonly, are only ever filled, never replaced.
    /// </summary>
    public SqlNode(Table table, bool containsNonConstantFields)
    {
      if (table == null)
        throw new ArgumentNullException(nameof(table));
      _table = table;
      _containsNonConstantFields = containsNonConstantFields;
      _fields = new SqlExpressionCollection();
      _children = new SqlRelationCollection();
      _parameters = new List<SqlNodeParameter>();
    }

    public Table Table => _table;
    public bool ContainsNonConstantFields => _containsNonConstantFields;
    public SqlExpressionCollection Fields => _fields;
    public SqlRelationCollection Children => _children;
    public IList<SqlNodeParameter> Parameters => _parameters;
    public string Alias { get; set; }
  }
}
