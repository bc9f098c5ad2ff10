namespace Grapecity.Enterprise.Server.Areas.Admin.Controllers
{
    /// <summary>
    /// 报表主题服务相关错误码，从 100001 起始编号
    /// </summary>
    class ThemeErrorCodes
    {
        /// <summary> 调用接口传入的主题 ID 为空 </summary>
        public const int ThemeIdIsEmpty = 100001;
        /// <summary> 调用接口传入的主题 ID 在系统中不存在 </summary>
        public const int ThemeNotExist = 100002;
        /// <summary> 服务器内部错误 </summary>
        public const int ServerInternalError = 100003;
        /// <summary> 提审ContentIsEmpty </summary>
        public const int ContentIsEmpty = 100004;
        /// <summary> 上传或者新建模板，mainfest.json不存在 </summary>
        public const int ManifestNotExist = 100005;
        /// <summary> 显示名称为空 </summary>
        public const int DisplayNameIsEmpty = 100006;
        /// <summary> 编辑模板传入的 会话 ID 为空 </summary>
        public const int SessionIdIsEmpty = 100007;
        /// <summary> 编辑模板传入的 会话 ID 所对应的会话不存在 </summary>
        public const int SessionContextNotExist = 100008;
        /// <summary> 显示名称重复 </summary>
        public const int DisplayNameIsDuplicate = 100009;
        /// <summary> 当前用户已开启一个模板编辑会话 </summary>
        public const int SessionTaskIsRunning = 100010;
        /// <summary> 只有未使用的模板才能被删除 </summary>
        public const int ThemeIsUsed = 100011;
        /// <summary> 模板和报表版本不匹配 </summary>
        public const int EditionNotMatch = 100012;
        /// <summary> 已安装的模板部件 ID 为空</summary>
        public const int UpdateIdsIsEmpty = 100013;
        /// <summary> 报表主题设计器地址为空 </summary>
        public const int ThemeDesignerUrlIsEmpty = 100014;
        /// <summary>请求报表主题设计器失败</summary>
        public const int RequestThemeDesignerFail = 100015;
        /// <summary> 新建报表主题失败 </summary>
        public const int BuildNewThemeFail = 100016;
        /// <summary> 获取报表主题压缩文件失败 </summary>
        public const int GetThemeArchiveFail = 100017;
        /// <summary> 找不到报表主题 </summary>
        public const int CannotFindTheme = 100018;
        /// <summary> 报表主题更新失败 </summary>
        public const int UpdateThemeFail = 100019;
    }
}
