/*
 * Names the temp folders as paths relative to a base directory, for example ../temp/backup. Static
 * fields initialize in textual order, so TempDirName is set before the others read it; assigning
 * it later does not change them.
 */
using System.IO;
using System.Net.Http.Headers;

namespace ServiceMonitor.Utils;

public class TempUtils
{
    public TempUtils()
    {
    }

    /// <summary>
    /// 临时文件目录名称
    /// </summary>
    public static string TempDirName = "temp";

    /// <summary>
    /// 日志临时目录
    /// </summary>
    public static string LogTempDirName = Path.Combine(@".." ,TempDirName, "logs");

    /// <summary>
    /// 备份临时目录
    /// </summary>
    public static string BackupTempDirName = Path.Combine(@"..",TempDirName, "backup");

    /// <summary>
    /// 升级包下载临时目录
    /// </summary>
    public static string UpgradeTempDirName = Path.Combine(@"..", TempDirName, "upgrade");
}
