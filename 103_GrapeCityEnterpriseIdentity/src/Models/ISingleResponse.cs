/*
 * Response shape that carries one settable model of the given type.
 */
namespace GrapeCity.Enterprise.Identity.Models
{
    public interface ISingleResponse<TModel>
    {
        TModel Model { get; set; }
    }
}
