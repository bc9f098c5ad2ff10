/*
 * Abstract base for the adapter's model items. It supplies a Name that only this class and its
 * subclasses can set, and Relation sets it in its constructor.
 */
using System.Collections.Concurrent;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
  internal abstract class ModelItem : IModelItem
  {
    public string Name { get; protected set; }

    protected ModelItem() { }
  }
}
