/*
 * Defines the exception that analysis controller code raises, each carrying a numeric code from
 * the nested ControllerErrorCodes table. Static factories choose the code and optionally wrap a
 * caught exception. Every constructor chains into the dictionary-based one. That constructor looks
 * up the code's message template in _errors and fills {name} placeholders from the parameter
 * values. It then copies the code, the parameters and the inner exception's Data entries into this
 * exception's Data. A handler can therefore read the code under "_errCode" and any named
 * parameters from Data without parsing the message text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Exceptions
{
  public sealed class AnalysisControllerException : Exception
  {
    /// <summary>
    /// This is a property, not a field: every read builds a new instance, so each throw gets its
    /// own stack trace and Data.
    /// </summary>
    public static AnalysisControllerException BadRequestBody => new(ControllerErrorCodes.BadRequestBody);

    /// <summary>
    /// Each factory of this shape stores the caught exception as InnerException. The message comes
    /// from the code's template, not from the inner message. The inner exception's Data keys are
    /// merged into this exception's Data.
    /// </summary>
    public static AnalysisControllerException ConnectToDatabaseFailed(Exception ex) => new(ControllerErrorCodes.ConnectToDatabaseFailed, ex);

    public static AnalysisControllerException GetTablesFailed(Exception ex) => new(ControllerErrorCodes.GetTablesFailed, ex);

    public static AnalysisControllerException GetColumnsFailed(Exception ex) => new(ControllerErrorCodes.GetColumnsFailed, ex);

    public static AnalysisControllerException CreateModelFailed(Exception ex) => new(ControllerErrorCodes.CreateModelFailed, ex);

    public static AnalysisControllerException ValidateEntityFailed(Exception ex) => new(ControllerErrorCodes.ValidateEntityFailed, ex);

    public static AnalysisControllerException ValidateAttributeFailed(Exception ex) => new(ControllerErrorCodes.ValidateAttributeFailed, ex);

    public static AnalysisControllerException ValidateLocalEntityFailed(Exception ex) => new(ControllerErrorCodes.ValidateLocalEntityFailed, ex);

    public static AnalysisControllerException ValidateModelFailed(Exception ex) => new(ControllerErrorCodes.ValidateModelFailed, ex);

    public static AnalysisControllerException SaveModelFailed(Exception ex) => new(ControllerErrorCodes.SaveModelFailed, ex);

    public static AnalysisControllerException UpdateModelFailed(Exception ex) => new(ControllerErrorCodes.UpdateModelFailed, ex);

    public static AnalysisControllerException LoadModelFailed(Exception ex) => new(ControllerErrorCodes.LoadModelFailed, ex);

    public static AnalysisControllerException PreviewEntityFailed(Exception ex) => new(ControllerErrorCodes.PreviewEntityFailed, ex);

    public static AnalysisControllerException GetDatabasesFailed(Exception ex) => new(ControllerErrorCodes.GetDatabasesFailed, ex);

    public static AnalysisControllerException ValidateRelationFailed(Exception ex) => new(ControllerErrorCodes.ValidateRelationFailed, ex);

    public static AnalysisControllerException ValidateSecurityFilterFailed(Exception ex) => new(ControllerErrorCodes.ValidateSecurityFilterFailed, ex);

    public static AnalysisControllerException GetLocalEntityGeneratorFailed(Exception ex) => new(ControllerErrorCodes.GetLocalEntityGeneratorFailed, ex);

    public static AnalysisControllerException ValidateEntityParameterFailed(Exception ex) => new(ControllerErrorCodes.ValidateEntityParameterFailed, ex);

    public static AnalysisControllerException ValidateEntityWithCustomSQLFailed(Exception ex) => new(ControllerErrorCodes.ValidateEntityWithCustomSQLFailed, ex);

    public static AnalysisControllerException CheckEditLockInCacheModeFailed(Exception ex) => new(ControllerErrorCodes.CheckEditLockInCacheModeFailed, ex);

    public static AnalysisControllerException GetDataFailed(Exception ex) => new(ControllerErrorCodes.GetDataFailed, ex);

    /// <summary>
    /// 获取编辑状态失败
    /// </summary>
    public static AnalysisControllerException GetEditLockInCacheModeFailed(Exception ex) => new(ControllerErrorCodes.GetEditLockInCacheModeFailed, ex);

    /// <summary>
    /// 重载数据失败
    /// </summary>
    public static AnalysisControllerException ReloadDataFailed(Exception ex) => new(ControllerErrorCodes.ReloadDataFailed, ex);

    public static AnalysisControllerException GetEntitiesInfoFailed(Exception ex) => new(ControllerErrorCodes.GetEntitiesInfoFailed, ex);

    public static AnalysisControllerException ValidateDataSourcesFailed(Exception ex) => new(ControllerErrorCodes.ValidateDataSourcesFailed, ex);

    /// <summary>
    /// Both name/value pairs go into Data and are offered to the template. The
    /// ConvertDataTypeFailed template has no placeholders, so the message stays "Data type convert
    /// fail." and the values reach callers only through Data. No inner exception is attached.
    /// </summary>
    public static AnalysisControllerException ConvertDataTypeFailed(string name1, string value1, string name2, string value2)
      => new(ControllerErrorCodes.ConvertDataTypeFailed, name1, value1, name2, value2, null);

    /// <summary>
    /// No parameters and no inner exception; the message is the bare template for 98040.
    /// </summary>
    public static AnalysisControllerException IsUnsupportedDataType() 
      => new(ControllerErrorCodes.IsUnsupportedDataType);

    /// <summary>
    /// 增量列-验证异常
    /// </summary>
    public static AnalysisControllerException ValidateIncrementalSettingFailed(Exception ex) => new(ControllerErrorCodes.ValidateIncrementalSettingFailed, ex);

    public static AnalysisControllerException GetDataModelDocumentsFailed(Exception ex) => new(ControllerErrorCodes.GetDataModelDocumentsFailed, ex);
    public static AnalysisControllerException GetSchemaNameSetFailed(Exception ex) => new(ControllerErrorCodes.GetSchemaNameSetFailed, ex);
    /// <summary>
    /// This is the same code that Data holds as a string under "_errCode"; here it keeps its int
    /// form.
    /// </summary>
    public int ErrorCode { get; }

    /// <summary>
    /// The shorter constructors all end in the dictionary-based constructor, so message formatting
    /// and Data filling happen in one place.
    /// </summary>
    internal AnalysisControllerException(int errorCode) :
      this(errorCode, paramValues: null, innerException: null)
    {
    }

    /// <summary>
    /// The named arguments route this call to the dictionary-based constructor with no parameters.
    /// The message is therefore only the code's template, and the inner exception's message is not
    /// part of it.
    /// </summary>
    internal AnalysisControllerException(int errorCode, Exception innerException) :
      this(errorCode, paramValues: null, innerException: innerException)
    {
    }

    /// <summary>
    /// Chains through the four-argument overload with a null inner exception, giving a one-entry
    /// parameter dictionary.
    /// </summary>
    internal AnalysisControllerException(int errorCode, string name1, string value1) :
      this(errorCode, name1, value1, null)
    {
    }

    internal AnalysisControllerException(int errorCode, string name1, string value1, Exception innerException) :
      this(errorCode, new Dictionary<string, string> { { name1, value1 } }, innerException)
    {
    }

    /// <summary>
    /// The two pairs become a two-entry dictionary. If name1 equals name2, the initializer's second
    /// Add throws ArgumentException before this exception is built.
    /// </summary>
    internal AnalysisControllerException(int errorCode, string name1, string value1, string name2, string value2, Exception innerException) :
      this(errorCode, new Dictionary<string, string> { { name1, value1 }, { name2, value2 } }, innerException)
    {
    }

    /// <summary>
    /// The message has to be computed in the base call, because Exception takes it at construction.
    /// ErrorCode and Data are filled only afterwards.
    /// </summary>
    internal AnalysisControllerException(int errorCode, IReadOnlyDictionary<string, string>? paramValues, Exception? innerException = null) :
      base(FormatMessage(errorCode, paramValues), innerException)
    {
      ErrorCode = errorCode;

      // The code is stored first. A parameter or inner Data entry that is also named "_errCode" is
      // then skipped by the Contains checks below, so this value wins.
      Data.Add("_errCode", errorCode.ToString());

      // add nested parameter into data
      if (paramValues != null)
      {
        foreach (var paramValue in paramValues)
        {
          // Data.Add throws on an existing key, so the check keeps the first value for a name and
          // drops later ones instead of failing.
          if (!Data.Contains(paramValue.Key))
            Data.Add(paramValue.Key, paramValue.Value);
        }
      }

      // add nested inner data
      if (innerException != null)
      {
        // Inner entries are copied after the parameters. On a name clash the parameter value is
        // kept and the inner one dropped. Keys are compared and stored by their ToString form, so
        // a non-string inner key becomes a string key here.
        foreach (var key in innerException.Data.Keys)
        {
          string sKey = key.ToString();

          var innerdata = innerException.Data[key];

          if (!Data.Contains(sKey))
            Data[sKey] = innerdata;
        }
      }
    }

    private static string FormatMessage(int errorCode, Exception innerException)
    {
      return $"[{errorCode}] {innerException.Message}";
    }

    /// <summary>
    /// Looks up the template by code and substitutes each parameter. For example, code 98019 with
    /// {"limit": "50"} gives "The number of selected tables/views is greater than the maximum
    /// limit: 50.". A code missing from _errors still yields a message, "(No error messages.
    /// ErrorCode is N)", so an unmapped code does not stop construction.
    /// </summary>
    private static string FormatMessage(int errorCode, IReadOnlyDictionary<string, string>? paramValues)
    {
      if (_errors.TryGetValue(errorCode, out var message))
      {
        if (paramValues != null)
        {
          foreach (var pv in paramValues)
          {
            // Replacement is literal and case-sensitive. A key absent from the template changes
            // nothing, and a placeholder with no matching key stays as written, such as "{exmsg}"
            // in the 98000 text. A null value removes the placeholder.
            message = message.Replace("{" + pv.Key + "}", pv.Value);
          }
          return message;
        }
        else
          return message;
      }
      else
        return $"(No error messages. ErrorCode is {errorCode})";
    }

    /// <summary>
    /// Templates keyed by code, with braces marking the placeholders that FormatMessage fills.
    /// Codes that have a factory above but no entry here, such as 98022, 98031 and 98034, get the
    /// numbered fallback text. Entries are set through the indexer, so a repeated key would
    /// silently keep the later template.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, string> _errors
      = new Dictionary<int, string>
      {
        [ControllerErrorCodes.UnexpectedException] = "Unexpected exception. {exmsg}",
        [ControllerErrorCodes.BadRequestBody] = "Bad request body.",
        [ControllerErrorCodes.InvalidDataSourceInfo] = "Invalid DataSourceInfo.",
        [ControllerErrorCodes.FailedToGetProviderInfo] = "Failed to get information of provider '{provider}'. {exmsg}",
        [ControllerErrorCodes.DocumentNotFound] = "The document was not found or you have not enough permission to access it.",
        [ControllerErrorCodes.UpdatePermissionRequired] = "UPDATE permission required.",
        [ControllerErrorCodes.ModelNotMatchSchema] = "Current model does not match the database schema.",
        [ControllerErrorCodes.ConnectToDatabaseFailed] = "Failed to connect to the database.",
        [ControllerErrorCodes.GetTablesFailed] = "Failed to get tables.",
        [ControllerErrorCodes.GetColumnsFailed] = "Failed to get columns.",
        [ControllerErrorCodes.CreateModelFailed] = "Failed to create data model.",
        [ControllerErrorCodes.ValidateEntityFailed] = "Failed to validate the entity.",
        [ControllerErrorCodes.ValidateAttributeFailed] = "Failed to validate the attribute.",
        [ControllerErrorCodes.ValidateModelFailed] = "Failed to validate the data model.",
        [ControllerErrorCodes.SaveModelFailed] = "Failed to save the data model.",
        [ControllerErrorCodes.UpdateModelFailed] = "Failed to update the data model.",
        [ControllerErrorCodes.LoadModelFailed] = "Failed to load the data model.",
        [ControllerErrorCodes.PreviewEntityFailed] = "Failed to preview the entity.",
        [ControllerErrorCodes.GetDatabasesFailed] = "Failed to get databases.",
        [ControllerErrorCodes.TooManyTableAndViews] = "The number of selected tables/views is greater than the maximum limit: {limit}.",
        [ControllerErrorCodes.FailedToGetTableSchema] = "Can't get the schema of table {binding}.",
        [ControllerErrorCodes.FailedToGetColumnInfo] = "Can't get the information of column {column} on table {table}.",
        [ControllerErrorCodes.ValidateSecurityFilterFailed] = "Failed to validate the security filter(s).",
        [ControllerErrorCodes.ValidateLocalEntityFailed] = "Failed to validate the local entity.",
        [ControllerErrorCodes.GetLocalEntityGeneratorFailed] = "Failed to get the local entity Generator.",
        [ControllerErrorCodes.ValidateEntityParameterFailed] = "Failed to validate the entity parameter.",
        [ControllerErrorCodes.ValidateEntityWithCustomSQLFailed] = "Failed to validate the entity with custom SQL.",
        [ControllerErrorCodes.GetEditLockInCacheModeFailed] = "Failed to get the edit lock in cache mode.",
        [ControllerErrorCodes.CheckEditLockInCacheModeFailed] = "Failed to check the edit lock in cache mode.",
        [ControllerErrorCodes.FailedToSelectAvailableNode] = "Failed to select one available MonetDb node",
        [ControllerErrorCodes.GetEntitiesInfoFailed] = "Failed to query entity information",
        [ControllerErrorCodes.ValidateDataSourcesFailed] = "Failed to validate the data sources.",
        [ControllerErrorCodes.ExcelConnectionFailed] = "Excel connection failed to open",
        [ControllerErrorCodes.ExcelNoNonBlankLine] = "A non-empty row collection is required for column data type inference.",
        [ControllerErrorCodes.ExcelCannotBeEmpty] = "Excel sheet should not be empty.",
        [ControllerErrorCodes.ExcelTableInvalid] = "No available sheets found in Excel file.",
        [ControllerErrorCodes.ExcelWrongPassword] = "This is an encrypted file, please provide the password.",
        [ControllerErrorCodes.ConvertDataTypeFailed] = "Data type convert fail.",
        [ControllerErrorCodes.IsUnsupportedDataType] = "This is an unsupported data type.",
        [ControllerErrorCodes.UnsupportedModelType] = "Unsupported model type.",
        [ControllerErrorCodes.ValidateIncrementalSettingFailed] = "Failed to validate the attribute for incremental setting.",
        [ControllerErrorCodes.GetDataModelDocumentsFailed] = "Failed to query Cached Model documents.",
        [ControllerErrorCodes.GetSchemaNameSetFailed] = "Failed to query MonetDb schemas.",
      };

    /// <summary>
    /// Most codes run upward by one from 98000 to 98041. UnsupportedModelType and the two document
    /// and schema query codes use 98100 to 98102. The Excel codes use 60008, 60009, 60200 and
    /// 60201. A new code must not reuse an existing value, or its template in _errors would
    /// overwrite the other code's template without any error.
    /// </summary>
    public class ControllerErrorCodes
    {
      public const int UnexpectedException = 98000;
      public const int BadRequestBody = 98001;
      public const int InvalidDataSourceInfo = 98002;
      public const int FailedToGetProviderInfo = 98003;
      public const int DocumentNotFound = 98004;
      public const int UpdatePermissionRequired = 98005;
      public const int ModelNotMatchSchema = 98006;
      public const int ConnectToDatabaseFailed = 98007;
      public const int GetTablesFailed = 98008;
      public const int GetColumnsFailed = 98009;
      public const int CreateModelFailed = 98010;
      public const int ValidateEntityFailed = 98011;
      public const int ValidateAttributeFailed = 98012;
      public const int ValidateModelFailed = 98013;
      public const int SaveModelFailed = 98014;
      public const int UpdateModelFailed = 98015;
      public const int LoadModelFailed = 98016;
      public const int PreviewEntityFailed = 98017;
      public const int GetDatabasesFailed = 98018;
      public const int TooManyTableAndViews = 98019;
      public const int FailedToGetTableSchema = 98020;
      public const int FailedToGetColumnInfo = 98021;
      public const int ValidateRelationFailed = 98022;
      public const int ValidateSecurityFilterFailed = 98023;
      public const int ValidateLocalEntityFailed = 98024;
      public const int LocalEntityColumnTypeError = 98025;
      public const int GetLocalEntityGeneratorFailed = 98026;
      public const int ValidateEntityParameterFailed = 98027;
      public const int ValidateEntityWithCustomSQLFailed = 98028;
      public const int GetEditLockInCacheModeFailed = 98029;
      public const int CheckEditLockInCacheModeFailed = 98030;
      public const int GetDataFailed = 98031;
      public const int FailedToSelectAvailableNode = 98032;
      public const int DismatchDataTypeOnCacheModeRelation = 98033;
      public const int ReloadDataFailed = 98034;
      public const int GetEntitiesInfoFailed = 98035;
      public const int ValidateDataSourcesFailed = 98036;
      public const int ExcelConnectionFailed = 98037;
      public const int ExcelNoNonBlankLine = 60200;
      public const int ExcelCannotBeEmpty = 60201;
      public const int ExcelTableInvalid = 60009;
      public const int ExcelWrongPassword = 60008;
      public const int CachedModelRebuilding = 98038;
      public const int ConvertDataTypeFailed = 98039;
      public const int IsUnsupportedDataType = 98040;
      public const int UnsupportedModelType = 98100;
      public const int ValidateIncrementalSettingFailed = 98041;
      public const int GetDataModelDocumentsFailed = 98101;
      public const int GetSchemaNameSetFailed = 98102;
    }
  }
}
