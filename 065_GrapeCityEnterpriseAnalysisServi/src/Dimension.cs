/*
 * A grouping column of a query, with an optional ordering and extra information.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class Dimension
    {
        public Column Column { get; set; }
        public IOrderBy OrderBy { get; set; }
        public ExtraInformation ExtraInformation { set; get; }
    }
}
