using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    /// <summary>
    /// 授权用户信息
    /// </summary>
    public class WeChat4WorkAuthedUserInfo
    {
        /// <summary>
        /// 授权用户的ID
        /// </summary>
        public string? userid { get; set; }
    }

    /// <summary>
    /// 授权用户信息列表
    /// </summary>
    public class WeChat4WorkAuthedUserInfos
    {
        /// <summary>
        /// 用户列表
        /// </summary>
        public List<WeChat4WorkAuthedUserInfo>? user { get; set; }
    }

    /// <summary>
    /// 授权的部门列表
    /// </summary>
    public class WeChat4WorkAuthedOrganizations
    {
        /// <summary>
        /// 部门列表
        /// </summary>
        public List<long>? partyid { get; set; }
    }

    /// <summary>
    /// 授权的标签列表
    /// </summary>
    public class WeChat4WorkAuthedRoles
    {
        /// <summary>
        /// 标签列表
        /// </summary>
        public List<long>? tagid { get; set; }
    }

    /// <summary>
    /// 授权应用对应的权限范围
    /// </summary>
    public class WeChat4WorkAuthedScopes
    {
        /// <summary>
        /// 授权访问userinfo的范围
        /// </summary>
        public WeChat4WorkAuthedUserInfos? allow_userinfos { get; set; }
        /// <summary>
        /// 授权访问部门的范围
        /// </summary>
        public WeChat4WorkAuthedOrganizations? allow_partys { get; set; }
        /// <summary>
        /// 授权访问标签的范围
        /// </summary>
        public WeChat4WorkAuthedRoles? allow_tags { get; set; }
    }
}
