/*
 * Column classification held in DataColumn.Category.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    public enum TypeCategory
    {
        Auto=0,
        Measure = 1,
        Dimension = 2,
    }
}
