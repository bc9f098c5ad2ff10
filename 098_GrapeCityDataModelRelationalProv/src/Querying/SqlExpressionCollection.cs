/*
 * Holds a query's field expressions and finds them by what they stand for: columns by their
 * definition column, custom columns by their expression, both compared with ==, and entity-backed
 * custom columns by binding.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying {
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using SemanticProvider.Querying;

  class SqlExpressionCollection : Collection<SqlExpression>
  {
    public bool Contains(Definition.Column column)
    {
      foreach (var item in this.Items)
      {
        if (item is SqlColumn && column == ((SqlColumn)item).Column)
          return true;
      }
      return false;
    }

    public SqlColumn Find(Definition.Column column)
    {
      // Returns the first match, or null when no SqlColumn wraps this column.
      return this.Items.OfType<SqlColumn>().FirstOrDefault((sqlColumn) => column == sqlColumn.Column);
    }

    public SqlCustomColumn Find(Expression expression)
    {
      return this.Items.OfType<SqlCustomColumn>().FirstOrDefault((sqlCustomColumn) => expression == sqlCustomColumn.Expression);
    }

    public SqlCustomColumn Find(Entity entityRef)
    {
      foreach (var item in this.Items)
      {
        // Only custom columns whose expression is an Entity are checked, using Equals on bindings,
        // so a different Entity object with an equal binding still matches.
        if (item is SqlCustomColumn && ((SqlCustomColumn)item).Expression is Entity && entityRef.Binding.Equals(((Entity)((SqlCustomColumn)item).Expression).Binding))
          return ((SqlCustomColumn)item);
      }
      return null;
    }
  }
}
