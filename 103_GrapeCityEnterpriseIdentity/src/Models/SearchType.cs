/*
 * Search mode, where None is 0 and Count is 1.
 */
namespace GrapeCity.Enterprise.Identity.Models
{
    public enum SearchType
    {
        None=0,
        Count =1
    }
}
