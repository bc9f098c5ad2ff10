using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// Trial state for the licence. ExpireDate is meaningful only while IsInTrial is true, and
    /// LicensedPluginInfo may be null unless the caller sets it.
    /// </summary>
    public class TrialModel
    {
        /// <summary>
        /// Flag of whether trial.
        /// </summary>
        public bool IsInTrial { get; set; }

        /// <summary>
        /// Trial expire date.
        /// </summary>
        public DateTime ExpireDate { get; set; }

        /// <summary>
        /// Key: plugin name. Value: max count of this plugin.
        /// </summary>
        public Dictionary<string, int> LicensedPluginInfo { get; set; }

        /// <summary>
        /// Specialized features.
        /// </summary>
        public int ExtendedFeatures { get; set; }
    }
}
