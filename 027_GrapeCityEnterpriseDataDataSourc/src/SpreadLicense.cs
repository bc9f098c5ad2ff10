/*
 * Sets the spreadsheet library license key once, on the first query, and reports whether that
 * succeeded; a failure is cached as false and never retried.
 */
using System;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.Excel
{
  internal static class SpreadLicense
  {
    private const string SPREAD_LICENSE = "<DORVINIX_LICENSE_KEY>";

    private static Lazy<bool> _licenseSet = new Lazy<bool>(() =>
    {
      try
      {
        GrapeCity.Documents.Excel.Workbook.SetLicenseKey(SPREAD_LICENSE);
      }
      catch
      {
        return false;
      }
      return true;
    });

    public static bool IsLicenseSet() => _licenseSet.Value;
  }
}
