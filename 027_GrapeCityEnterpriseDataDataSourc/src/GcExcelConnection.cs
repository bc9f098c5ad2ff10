/*
 * Public Excel connection that checks the spreadsheet license when it is constructed, then picks a
 * concrete connection by how the connection string's source is loaded: a network loader yields
 * GcNetworkExcelConnection and any other loader yields GcExcelConnectionLegacy.
 */
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Excel.Internal;
using GrapeCity.Enterprise.Data.DataSource.Extension;

namespace GrapeCity.Enterprise.Data.DataSource.Excel;

/// <inheritdoc/>
[ProviderInfoAttribute(typeof(ExcelProviderInfo))]
public class GcExcelConnection : GcConnectionSwitch
{
  /// <summary>
  /// Throws LicenseCheckFailed when SpreadLicense reports that the key could not be set; both
  /// constructors call it, so no instance exists without a license.
  /// </summary>
  private void CheckLicense()
  {
    if (!SpreadLicense.IsLicenseSet())
    {
      throw new GcException(GcErrorCode.LicenseCheckFailed);
    }
  }

  /// <inheritdoc />
  public GcExcelConnection()
  {
    CheckLicense();
  }

  /// <inheritdoc />
  public GcExcelConnection(string connectionString) : base(connectionString)
  {
    CheckLicense();
  }

  /// <inheritdoc />
  protected override DbConnection ChooseConnection(string connectionString)
  {
    var loader = SourceLoaderProvider.GetLoader(connectionString);
    if (loader is NetSourceLoader)
    {
      return new GcNetworkExcelConnection(connectionString);
    }
    return new GcExcelConnectionLegacy(connectionString);
  }
}
