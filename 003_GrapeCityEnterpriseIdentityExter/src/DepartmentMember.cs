namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    /// <summary>
    /// A user's membership in one department.
    /// </summary>
    public class DepartmentMember
    {
        public long DepartmentId { get; set; }

        public string UserId { get; set; }

        public bool IsLeader { get; set; }
    }
}
