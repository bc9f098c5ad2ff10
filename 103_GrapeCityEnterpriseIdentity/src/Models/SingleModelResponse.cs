using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// Reply body holding one model.
    /// </summary>
    public class SingleModelResponse<TModel> : ISingleResponse<TModel>
    {
        public TModel Model { get; set; }
    }

    /// <summary>
    /// Reply body holding a list of models.
    /// </summary>
    public class ModelListResponse<TModel> : IListResponse<TModel>
    {
        public IEnumerable<TModel> Models { get; set; }
    }
}
