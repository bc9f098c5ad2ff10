/*
 * Connection for Excel sources that are not loaded over the network, wrapping an
 * ExcelConnectionImpl created with or without a connection string. The commands it creates are
 * GcExcelCommand instances tied to this connection, and the three unified-schema overloads funnel
 * into one that delegates to CustomDataSourceSchemaUnifier.
 */
using System.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.AdoBase;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Excel.Internal;
using Serilog;

#nullable enable
namespace GrapeCity.Enterprise.Data.DataSource.Excel;

[ProviderInfoAttribute(typeof(ExcelProviderInfo))]
internal class GcExcelConnectionLegacy : DbConnectionWrap<ExcelConnectionImpl, ExcelCommandImpl, GCDbParameter>, IGetUnifiedSchema
{
  public GcExcelConnectionLegacy() { }

  public GcExcelConnectionLegacy(string connectionString) : base(connectionString) { }

  protected override DbCommandWrap<ExcelConnectionImpl, ExcelCommandImpl, GCDbParameter> CreateDbCommandWrap()
  {
    return new GcExcelCommand(this);
  }

  protected override ExcelConnectionImpl CreateInnerConnection() { return new ExcelConnectionImpl(); }

  protected override ExcelConnectionImpl CreateInnerConnection(string connectionString) { return new ExcelConnectionImpl(connectionString); }

#pragma warning disable CS8770 // 接口的此实现在实现可为 null 的类型上具有不可为 null 的返回类型。

  /// <summary>
  /// When no collection is named, the table list is returned, as if "tables" had been asked for.
  /// </summary>
  DataTable IGetUnifiedSchema.GetSchema() => ((IGetUnifiedSchema)this).GetSchema("tables");

  DataTable IGetUnifiedSchema.GetSchema(string collectionName) => ((IGetUnifiedSchema)this).GetSchema(collectionName, null);

  /// <summary>
  /// Every overload ends here, and the null restriction array passed by the one-argument form goes
  /// straight to the unifier.
  /// </summary>
  DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[]? restrictionValues) => new CustomDataSourceSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);

#pragma warning restore CS8770 // 接口的此实现在实现可为 null 的类型上具有不可为 null 的返回类型。
}
