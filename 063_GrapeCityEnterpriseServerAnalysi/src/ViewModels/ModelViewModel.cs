/*
 * Converts a whole model into view models by mapping each entity, relation and security filter
 * through its own From method.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    public class ModelViewModel
    {
        public List<EntityViewModel> Entities { get; set; }
        public List<RelationViewModel> Relations { get; set; }
        public List<SecurityFilterViewModel> SecurityFilters { get; set; }
        public static ModelViewModel FromModel(IModel model)
        {
            // Each collection falls back to an empty list when the model's collection is null, so
            // the lists FromModel returns are never null. For example, a model whose Relations is
            // null yields Relations with Count 0.
            return new ModelViewModel()
            {
                Entities = model.Entities?.Select(e => EntityViewModel.FromEntity(e)).ToList() ?? new List<EntityViewModel>(),
                Relations = model.Relations?.Select(r => RelationViewModel.FromRelation(r)).ToList() ?? new List<RelationViewModel>(),
                SecurityFilters = model.SecurityFilters?.Select(f => SecurityFilterViewModel.FromSecurityFilter(f)).ToList() ?? new List<SecurityFilterViewModel>(),
            };
        }
    }
}
