using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    /// <summary>
    /// Departments and users an app is visible to, as the visible-scopes call returns them.
    /// </summary>
    public class DingTalkAppVisibleScopes
    {
        public bool IsHidden { get; set; }

        public List<long> DeptVisibleScopes { get; set; }

        public List<string> UserVisibleScopes { get; set; }
    }
}
