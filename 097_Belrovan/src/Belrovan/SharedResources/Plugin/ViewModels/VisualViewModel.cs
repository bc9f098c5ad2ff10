namespace Belrovan.SharedResources.Plugin.ViewModels
{
    /// <summary>
    /// New configuration of a custom visual.
    /// </summary>
    public class VisualViewModel
    {
        public string Configuration { get; set; }
    }
}
