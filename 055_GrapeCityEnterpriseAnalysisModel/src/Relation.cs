/*
 * Describes a named relation from a source entity to a target entity. Each side has its own
 * attribute list and cardinality, and a flag marks whether cross-filtering runs both ways.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
  internal class Relation : ModelItem, IRelation
  {
    internal Relation(string name, IEntity srcEnt, IEnumerable<IAttribute> srcAttributes,
      IEntity destEnt, IEnumerable<IAttribute> destAttributes)
    {
      base.Name = name;
      this.SourceEntity = srcEnt;
      // ToList enumerates each attribute sequence once and stores its own list, which the
      // properties below then return.
      this._sourceAttributeList = srcAttributes.ToList();
      this.TargetEntity = destEnt;
      this._targetAttributeList = destAttributes.ToList();
    }

    public IEntity SourceEntity { get; internal set; }

    private List<IAttribute> _sourceAttributeList;
    public IEnumerable<IAttribute> SourceAttributes => _sourceAttributeList;

    /// <summary>
    /// The cardinalities and the cross-filtering flag are not set by the constructor and keep their
    /// defaults until assigned through the internal setters.
    /// </summary>
    public Cardinality SureceCardinality { get; internal set; }

    public IEntity TargetEntity { get; internal set; }

    private List<IAttribute> _targetAttributeList;
    public IEnumerable<IAttribute> TargetAttributes => _targetAttributeList;

    public Cardinality TargetCardinality { get; internal set; }

    public bool BidirectionCrossFiltering { get; internal set; }
  }
}
