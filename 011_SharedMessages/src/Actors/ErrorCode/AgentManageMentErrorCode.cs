/*
 * Error code strings whose value equals the field's own name through nameof, so
 * Entity_Is_Not_Found holds "Entity_Is_Not_Found" and renaming a field changes the code it
 * carries. They fit the string ErrorCode fields of ResultError and PushDescription.
 */
namespace SharedMessages.Actors.ErrorCode;

public class AgentManageMentErrorCode
{
    /// <summary>
    /// These are static fields, not constants, so callers read the values at run time rather than
    /// having them compiled in; the values remain writable.
    /// </summary>
    public static string Entity_Is_Not_Found = nameof(Entity_Is_Not_Found);
    public static string Operation_Is_Not_Supported = nameof(Operation_Is_Not_Supported);
    public static string Name_Had_Be_Existed = nameof(Name_Had_Be_Existed);
    public static string Name_Is_Invalid = nameof(Name_Is_Invalid);
    public static string RunTime_Error = nameof(RunTime_Error);
    public static string Id_Should_Not_Be_Empty = nameof(Id_Should_Not_Be_Empty);
    public static string Member_Is_Not_Found = nameof(Member_Is_Not_Found);
    public static string Invalid_Secret_Key = nameof(Invalid_Secret_Key);
    public static string Cant_Push = nameof(Cant_Push);
    public static string Source_Is_Not_Avaliable = nameof(Source_Is_Not_Avaliable);
    public static string Install_Server_Client_Error = nameof(Install_Server_Client_Error);
    public static string UnInstall_Server_Client_Error = nameof(UnInstall_Server_Client_Error);
    public static string Invalid_Server_Related_Configuration = nameof(Invalid_Server_Related_Configuration);
    public static string Invalid_Cot_Worker_Configuration = nameof(Invalid_Cot_Worker_Configuration);
    public static string Invalid_Reporting_Worker_Configuration = nameof(Invalid_Reporting_Worker_Configuration);
    public static string Invalid_Dashboard_Worker_Configuration = nameof(Invalid_Dashboard_Worker_Configuration);
}
