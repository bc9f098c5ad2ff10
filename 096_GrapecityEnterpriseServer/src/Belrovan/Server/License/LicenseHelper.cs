/*
 * Derives license information for a request from the user's claims: a JSON list of per-plugin
 * licenses under "pluginLicense" and a feature value under "extendedFeatures". GetLicenseStatus
 * combines the merged status from GetTotalLicenseStatus with the plugin flags from
 * GetLicensedPlugins. Two helpers turn strings into Base64 DES ciphertext and back with a fixed
 * key, and both return their input unchanged if any step throws.
 */
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Server.License;

public class NotificationModel
{
  public PureLicenseStatus LicenseStatus { get; set; }

  public bool IsTrial { get; set; }

  public DateTime? ExpireDate { get; set; }

  public DateTime? AlertDate { get; set; }

  public LicensedPluginEnum  LicensedPlugins { get; set; }

  /// <summary>
  /// Computed on every read, so it reflects the moment of serialization, not of construction.
  /// </summary>
  public DateTime ServerTime => DateTime.UtcNow;
  
  public NotificationModel()
  {
    
  }

  public NotificationModel(LicenseCombinationStatus totalStatus, LicensedPluginEnum licensedPlugins)
  {
    LicenseStatus = totalStatus.LicenseStatus;   
    IsTrial = totalStatus.IsTrial;
    ExpireDate = totalStatus.ExpireDate;
    AlertDate = totalStatus.AlertDate;
    LicensedPlugins = licensedPlugins;
  }
}

public static class LicenseHelper
{
  public static NotificationModel GetLicenseStatus(HttpContext httpContext)
  {
    var totalStatus = GetTotalLicenseStatus(httpContext);

    var licensedPlugins = GetLicensedPlugins(httpContext);
    
    return new NotificationModel(totalStatus, licensedPlugins);
  }

  /// <summary>
  /// Checks each entry of _pluginControlledByLicense against the claim list. A plugin counts as
  /// licensed when it has an entry whose status is Normal or Expire and whose document and
  /// concurrence counts are both nonzero. For example, reports with Expire and counts 5 and 2 adds
  /// Reports, while dashboards with DocumentCount 0 adds nothing. A missing or empty claim gives
  /// None.
  /// </summary>
  public static LicensedPluginEnum GetLicensedPlugins(HttpContext httpContext)
  {
    var pluginLicenseString = httpContext.User.Claims.FirstOrDefault(s => s.Type == "pluginLicense")?.Value;

    var result = LicensedPluginEnum.None;
    
    if (string.IsNullOrEmpty(pluginLicenseString)) return result;
    
    var pluginLicense = JsonSerializer.Deserialize<List<PluginLicenseInfo>>(pluginLicenseString);
    
    foreach (var plugin in _pluginControlledByLicense)
    {
      var license = pluginLicense.FirstOrDefault(p => p.PluginKey == plugin.Key);

      var isLicensed = license != null
                       && (license.LicenseStatus == PureLicenseStatus.Normal
                           || license.LicenseStatus == PureLicenseStatus.Expire)
                       && license.DocumentCount != 0
                       && license.ConcurrenceCount != 0;
      
      if (isLicensed)
      {
        result |= plugin.Value;
      }
    }

    return result;
  }
  
  /// <summary>
  /// Picks one overall status by priority: any Expire entry wins, then Normal, then Lost, then
  /// OutDate. With no claim, or none of these statuses, the result stays Empty with null dates.
  /// </summary>
  public static LicenseCombinationStatus GetTotalLicenseStatus(HttpContext httpContext)
  {
    var pluginLicenseString = httpContext.User.Claims.FirstOrDefault(s => s.Type == "pluginLicense")?.Value;
    
    LicenseCombinationStatus licenseResult = new LicenseCombinationStatus()
    {
      LicenseStatus = PureLicenseStatus.Empty,
      ExpireDate = null,
      AlertDate = null,
      IsTrial = false
    };
    if (string.IsNullOrEmpty(pluginLicenseString))
    {
      return licenseResult;
    }

    var pluginLicense = JsonSerializer.Deserialize<List<PluginLicenseInfo>>(pluginLicenseString);

    var licenseStatusResult = pluginLicense.GroupBy(pl => pl.LicenseStatus);

    var explireLicenseList = licenseStatusResult.FirstOrDefault(pl => pl.Key == PureLicenseStatus.Expire);
    if (explireLicenseList != null && explireLicenseList.Count() != 0)
    {
      licenseResult.LicenseStatus = PureLicenseStatus.Expire;
      // For Expire, the dates and trial flag come from the first expired entry, not from a
      // maximum.
      licenseResult.ExpireDate = explireLicenseList.FirstOrDefault().ExpireDate;
      licenseResult.AlertDate = explireLicenseList.FirstOrDefault().AlertDate;
      licenseResult.IsTrial = explireLicenseList.FirstOrDefault().IsTrial;
      return licenseResult;
    }
    var normalLicenseList = licenseStatusResult.FirstOrDefault(pl => pl.Key == PureLicenseStatus.Normal);
    if (normalLicenseList != null && normalLicenseList.Count() != 0)
    {
      // The result is trial only when every normal license is a trial, so one paid license makes
      // it non-trial. The dates are the latest across entries, and Max over nullable dates skips
      // nulls.
      var isTrial = normalLicenseList.All(l => l.IsTrial == true);
      licenseResult.LicenseStatus = PureLicenseStatus.Normal;
      licenseResult.IsTrial = isTrial;
      licenseResult.ExpireDate = normalLicenseList.Max(pl => pl.ExpireDate);
      licenseResult.AlertDate = normalLicenseList.Max(pl => pl.AlertDate);
      return licenseResult;
    }
    var lostLicenseList = licenseStatusResult.FirstOrDefault(pl => pl.Key == PureLicenseStatus.Lost);
    if (lostLicenseList != null && lostLicenseList.Count() != 0)
    {
      // Lost sets only the status and the trial flag, so the dates stay null.
      var isTrial = lostLicenseList.All(l => l.IsTrial == true);
      licenseResult.LicenseStatus = PureLicenseStatus.Lost;
      licenseResult.IsTrial = isTrial;
      return licenseResult;
    }
    var outDateLicenseList = licenseStatusResult.FirstOrDefault(pl => pl.Key == PureLicenseStatus.OutDate);
    if (outDateLicenseList != null && outDateLicenseList.Count() != 0)
    {
      var isTrial = outDateLicenseList.All(l => l.IsTrial == true);
      licenseResult.LicenseStatus = PureLicenseStatus.OutDate;
      licenseResult.IsTrial = isTrial;
      licenseResult.ExpireDate = outDateLicenseList.Max(l => l.ExpireDate);
      licenseResult.AlertDate = outDateLicenseList.Max(l => l.AlertDate);
      return licenseResult;
    }
    return licenseResult;
  }

  public static ExtendedFeature GetExtendedFeatures(HttpContext httpContext)
    => GetExtendedFeatures(httpContext.User.Claims);

  /// <summary>
  /// Starts every caller with CustomLanguagepackage, then ORs in whatever Enum.TryParse reads from
  /// the extendedFeatures claim. A null claims list, a missing claim or an unparsable value leaves
  /// only that base flag.
  /// </summary>
  public static ExtendedFeature GetExtendedFeatures(IEnumerable<Claim> claims)
  {
    var result = ExtendedFeature.None;

    //暂时允许所有用户上传语言包。
    result = ExtendedFeature.CustomLanguagepackage;

    var extendedFeaturesString = claims?.FirstOrDefault(s => s.Type == "extendedFeatures")?.Value;
    
    if(Enum.TryParse(extendedFeaturesString, out ExtendedFeature extendFeatures))
    {
      result |= extendFeatures;
    }
    
    return result;
  }

  private static readonly string _key = "CHANGEME";
  
  private static readonly byte[] IvBytes = { 0x01, 0x23, 0x25, 0x67, 0x80, 0xAB, 0xAD, 0xEF };
  
  /// <summary>
  /// Maps each claim PluginKey to the flag that GetLicensedPlugins sets for it, and only these keys
  /// are ever checked.
  /// </summary>
  public static readonly Dictionary<string, LicensedPluginEnum> _pluginControlledByLicense = new Dictionary<string, LicensedPluginEnum>
  {
    { "dashboards", LicensedPluginEnum.Dashboards },
    { "reports", LicensedPluginEnum.Reports },
    { "dataMonitoring", LicensedPluginEnum.DataMonitoring },
  };

  /// <summary>
  /// Encrypts the UTF-8 bytes with DES in ECB mode, zero-padded to whole blocks, and returns
  /// Base64. DecryptString reverses this and strips trailing zero characters, so input that itself
  /// ends in '\0' does not round-trip exactly.
  /// </summary>
  public static string EncryptString(string input)
  {
    try
    {
      var key = Encoding.UTF8.GetBytes(_key);
      var des = DES.Create();
      des.Mode = CipherMode.ECB;
      des.Padding = PaddingMode.Zeros;
      using var ms = new MemoryStream();
      var buffer = Encoding.UTF8.GetBytes(input);
      using (var cs = new CryptoStream(ms, des.CreateEncryptor(key, IvBytes), CryptoStreamMode.Write))
      {
        cs.Write(buffer, 0, buffer.Length);
        cs.FlushFinalBlock();
      }

      return Convert.ToBase64String(ms.ToArray());
    }
    catch
    {
      // Any failure returns the plaintext as is, so the result alone does not show whether
      // encryption happened.
      return input;
    }
  }

  public static string DecryptString(string input)
  {
    try
    {
      var key = Encoding.UTF8.GetBytes(_key);
      var des = DES.Create();
      des.Mode = CipherMode.ECB;
      des.Padding = PaddingMode.Zeros;

      using var ms = new MemoryStream();
      // Input that is not valid Base64 throws here, and the method then returns that input
      // unchanged.
      var buffer = Convert.FromBase64String(input);
      using (var cs = new CryptoStream(ms, des.CreateDecryptor(key, IvBytes), CryptoStreamMode.Write))
      {
        cs.Write(buffer, 0, buffer.Length);
        cs.FlushFinalBlock();
      }

      var result = Encoding.UTF8.GetString(ms.ToArray());

      return result.TrimEnd('\0');
    }
    catch
    {
      return input;
    }
  }
}
