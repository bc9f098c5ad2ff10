namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// Imported and not-imported counts are reported separately, and DetailKey looks up the
    /// per-user details.
    /// </summary>
    public class ImportUserResult
    {
        /// <summary>
        /// 导入用户数量
        /// </summary>
        public int ImportedUserCount { get; set; }
        /// <summary>
        /// 未导入用户数量
        /// </summary>
        public int NotImportedUserCount { get; set; }

        /// <summary>
        /// 未导入详细信息储存键
        /// </summary>
        public string DetailKey { get; set; }

        /// <summary>
        /// 导入错误信息
        /// </summary>
        public string ErrorMsg { get; set; }
    }
}
