using System;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// A user locked out by failed sign-ins.
    /// </summary>
    public class LockedUserModel
    {
        public LockedUserModel()
        {
        }

        public LockedUserModel(LoginLogModel log)
        {
            Id = log.Id;
            Username = log.Username;
            ProviderId = log.ProviderId;
            ErrorCount = log.ErrorCount;
            LastTryTimeUTC = log.LastTryTimeUTC;
        }

        public string Id { get; set; }

        public string Username { get; set; }

        public string ProviderId { get; set; }

        public int ErrorCount { get; set; }

        public DateTime LastTryTimeUTC { get; set; }
    }
}
