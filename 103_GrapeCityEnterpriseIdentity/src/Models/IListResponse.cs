/*
 * Response shape that carries a settable collection of models.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Models
{
    public interface IListResponse<TModel>
    {
        IEnumerable<TModel> Models { get; set; }
    }
}
