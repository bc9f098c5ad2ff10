namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// 9 无效的租户属性值错误类型
    /// </summary>
    public enum InvalidTenantPropValueErrorType
    {
        /// <summary>
        /// 9.0 租户属性不存在
        /// </summary>
        TenantPropDoesNotExist,
        /// <summary>
        /// 9.1 缺少租户必填属性值
        /// </summary>
        MissingRequiredTenantPropValue,
        /// <summary>
        /// 9.2 禁止编辑子租户属性值
        /// </summary>
        SubTenantEditingIsForbidden,
        /// <summary>
        /// 9.3 禁止查看子租户属性值
        /// </summary>
        SubTenantViewingIsForbidden
    }
}
