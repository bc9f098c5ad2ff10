/*
 * Command wrapper for the Excel provider. It builds its inner ExcelCommandImpl from the wrapped
 * connection's own CreateCommand, passes parameters through unchanged and asks for no
 * array-parameter conversion.
 */
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Excel.Internal;

#nullable enable
namespace GrapeCity.Enterprise.Data.DataSource.Excel;

/// <inheritdoc/>
public class GcExcelCommand : DbCommandWrap<ExcelConnectionImpl, ExcelCommandImpl, GCDbParameter>
{
  /// <inheritdoc />
  public GcExcelCommand() { }

  /// <summary>
  /// Used by GcExcelConnectionLegacy so that each command it creates is bound to that connection.
  /// </summary>
  internal GcExcelCommand(GcExcelConnectionLegacy connection) : base(connection) { }

  /// <inheritdoc />
  protected override bool NeedArrayParameterConversion => false;

  /// <summary>
  /// A new ExcelProviderInfo is built on every read.
  /// </summary>
  protected override ProviderInfoBase ProviderInfo => new ExcelProviderInfo();

  /// <inheritdoc />
  protected override ExcelCommandImpl CreateInnerCommand(ExcelConnectionImpl connection) { return (ExcelCommandImpl)connection.CreateCommand(); }

  /// <inheritdoc />
  protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter) { return genericParameter; }
}
