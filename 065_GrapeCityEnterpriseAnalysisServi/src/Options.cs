/*
 * Raw-table settings: Capacity and Index, both zero unless the JSON sets them.
 */
namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class Options
    {
        public int Capacity { get; set; } = 0;
        public uint Index { get; set; } = 0;
    }
}
