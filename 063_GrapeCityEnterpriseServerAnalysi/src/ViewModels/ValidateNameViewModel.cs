/*
 * Plain settable data holder carrying a name together with an id.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    public class ValidateNameViewModel
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
