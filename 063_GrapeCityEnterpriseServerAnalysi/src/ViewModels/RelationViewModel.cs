/*
 * Flattens a relation into a view model. Its source and target attributes become lists of
 * attribute ids, and its type is converted through ToViewModel.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    public class RelationViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ViewModelRelationType Type { get; set; }
        public List<string> SourceAttributes { get; set; }
        public List<string> TargetAttributes { get; set; }
        public bool BidirectionCrossFiltering { get; set; }
        public bool IsInactive { get; set; }

        public static RelationViewModel FromRelation(IRelation relation)
        {
            // Unlike ModelViewModel.FromModel, this has no null fallback: Sources and Targets are
            // enumerated directly. The ids keep their enumeration order, so sources with ids A and
            // B become the list ["A", "B"].
            return new RelationViewModel()
            {
                Id = relation.Id,
                Name = relation.Name,
                Type = relation.Type.ToViewModel(),
                SourceAttributes = relation.Sources.Select(a => a.Id).ToList(),
                TargetAttributes = relation.Targets.Select(a => a.Id).ToList(),
                BidirectionCrossFiltering = relation.BidirectionCrossFiltering,
                IsInactive = relation.IsInactive,
            };
        }
    }
}
