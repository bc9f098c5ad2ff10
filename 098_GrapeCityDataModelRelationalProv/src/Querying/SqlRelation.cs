/*
 * An edge from a node to a child SqlNode, carrying the definition relation it follows and whether
 * its cardinality is multiple; relation and target are required and fixed after construction.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  class SqlRelation
  {
    private readonly GrapeCity.DataModel.RelationalProvider.Definition.Relation _relation;
    private readonly SqlNode _target;
    private readonly bool _isMultipleCardinality;

    internal SqlRelation(Definition.Relation relation, SqlNode target, bool isMultiple)
    {
      if (relation == null)
        throw new System.ArgumentNullException(nameof(relation));
      if (target == null)
        throw new System.ArgumentNullException(nameof(target));
      _relation = relation;
      _target = target;
      _isMultipleCardinality = isMultiple;
    }

    public Definition.Relation Relation => _relation;

    public SqlNode Target => _target;

    public bool IsMultipleCardinality => _isMultipleCardinality;
  }
}
