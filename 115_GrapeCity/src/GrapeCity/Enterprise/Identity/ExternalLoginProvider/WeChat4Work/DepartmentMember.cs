namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    /// <summary>
    /// 部门成员
    /// </summary>
    public class DepartmentMember
    {
        /// <summary>
        /// 部门Id。
        /// </summary>
        public long DepartmentId { get; set; }

        /// <summary>
        /// 用户Id/名。
        /// </summary>
        public string? UserId { get; set; }

        /// <summary>
        /// 是否为该部门领导。true：是；false：不是。
        /// </summary>
        public bool IsLeader { get; set; }
    }
}
