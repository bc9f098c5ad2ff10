using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Profile fields a user may change about himself.
    /// </summary>
    public class UserProfileRequestModel
    {
        public string Email { get; set; }

        public string Mobile { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public Dictionary<string, IEnumerable<string>> CustomizePropertyInfo { get; set; }
    }
}
