/*
 * Carries two boolean permission flags, allowExport and allowPrint, both false unless set.
 */
namespace Grapecity.Enterprise.Reporting.Plugin;

public class ReportPermissionsOptions {

  public bool allowExport { get; set; }

  public bool allowPrint { get; set; }
}
