using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Models;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Custom visual licences picked for import from an analysed licence file.
    /// </summary>
    public class CVLicenseImportViewModel
    {
        public List<CVLicenseImportInfo> CustomVisualList { get; set; }
    }
}
