/*
 * Carries a plug-in's license state: status, trial flag, expiry and alert dates, and document and
 * concurrency limits. LicenseCombinationStatus holds the same status and date fields, without the
 * plug-in key or the counts.
 */
using System;

namespace Grapecity.Enterprise.Server.Services
{
    public class PluginLicenseInfo
    {
        public string PluginKey { get; set; }

        public PureLicenseStatus LicenseStatus { get; set; }

        public bool IsTrial { get; set; }

        public DateTime? ExpireDate { get; set; }

        public DateTime? AlertDate { get; set; }

        public int DocumentCount { get; set; } = -1; // -1 represents unset.

        public int ConcurrenceCount { get; set; } = -1; // -1 represents unset.
    }
    public class LicenseCombinationStatus
    {
        public PureLicenseStatus LicenseStatus { get; set; }

        public bool IsTrial { get; set; }

        public DateTime? ExpireDate { get; set; }

        public DateTime? AlertDate { get; set; }
    }
}
