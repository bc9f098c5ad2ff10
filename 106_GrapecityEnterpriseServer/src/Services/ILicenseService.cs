using System;
using System.Diagnostics.CodeAnalysis;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// The values are powers of two so that plugins can combine; for example, Dashboard | Report =
    /// 3. None = 0 means no plugin, and HasFlag(None) is always true, so do not test for it that
    /// way.
    /// </summary>
    [Flags]
    public enum LicensedPluginEnum
    {
        None = 0,
        // Dashboards and Reports are the names the licence claims map to; each comes before its
        // member so that ToString keeps writing Dashboard and Report.
        Dashboards = Dashboard,
        Dashboard = 1,
        Reports = Report,
        Report = 2,
        DataMonitoring = 4,
        /// <summary>
        /// The board-service plugin, which opens .dst documents.
        /// </summary>
        LicensedBoardService = 8,
    }

    public enum PureLicenseStatus
    {
        None,
        Expired,
        VersionNotMatch,
        GracePeriod,
        Licensed,
        // Names the server reads. Only Normal (= Licensed) and Empty (= None) stand for values the
        // identity service issues; the others are values of their own, so none of them turns an
        // issued status into a licensed one.
        Normal = Licensed,
        Empty = None,
        Expire = 5,
        Lost = 6,
        OutDate = 7,
        Trail = 8,
        TrialLicense = 9,
        Unknown = 10,
        FeatureLicensed = 11
    }

    /// <summary>
    /// Every per-plugin member is keyed by a plugin key string. GetLicensedPlugins returns the
    /// combined LicensedPluginEnum flags for all plugins at once.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// 判断当前插件的许可是否已经超过执照的文档数
        /// </summary>
        /// <param name="pluginKey"></param>
        /// <returns></returns>
        bool DocumentsExceedLicensedCount(string pluginKey);

        /// <summary>
        /// 获取许可插件许可下的可用文档数量
        /// </summary>
        /// <param name="pluginKey"></param>
        /// <returns></returns>
        int GetLicensedDocumentsCount(string pluginKey);

        /// <summary>
        /// 获取当前许可文件下剩余的可用文档数
        /// </summary>
        /// <param name="pluginKey"></param>
        /// <returns></returns>
        int GetLicensedDocumentsLeft(string pluginKey);

        /// <summary>
        /// 获取插件的授权信息
        /// </summary>
        /// <param name="pluginKey"></param>
        /// <returns></returns>
        PluginLicenseInfo GetLicenseStatus(string pluginKey);

        /// <summary>
        /// 检测插件是否已经授权可用
        /// </summary>
        /// <param name="pluginKey"></param>
        /// <returns></returns>
        bool HasLicense(string pluginKey);

        /// <summary>
        /// 索引报表系统所有已经授权的插件
        /// </summary>
        /// <returns></returns>
        LicensedPluginEnum GetLicensedPlugins();

        /// <summary>
        /// 索引报表系统总体授权状态
        /// </summary>
        /// <returns></returns>
        LicenseCombinationStatus GetTotalLicenseStatus();
    }
}
