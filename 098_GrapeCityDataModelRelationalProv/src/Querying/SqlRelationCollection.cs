/*
 * An ordered list of relation edges with no behavior beyond Collection<SqlRelation>.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using System.Collections.ObjectModel;

  class SqlRelationCollection : Collection<SqlRelation>
  {
  }
}
