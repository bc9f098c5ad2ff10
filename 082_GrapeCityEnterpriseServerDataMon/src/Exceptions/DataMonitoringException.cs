using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Exceptions
{
    /// <summary>
    /// A data monitoring error with its 5400xx code; the values of errorData go into Data, which
    /// the controller hands to the client as ErrorDataDict.
    /// </summary>
    public class DataMonitoringException : Exception
    {
        public const int Unexpected = 540000;
        public const int InvalidParameter = 540001;
        public const int DocumentNotFound = 540002;
        public const int DuplicateNameFound = 540003;
        public const int PortalUriIsEmpty = 540004;
        public const int LicenseInvalid = 540005;
        public const int CreateDataMonitoringTaskFailed = 540006;
        public const int UpdateDataMonitoringFailed = 540007;
        public const int DeleteDataMonitoringFailed = 540008;
        public const int QueryDataIsNull = 540009;

        public int ErrorCode { get; }

        public DataMonitoringException(int errorCode, Exception innerException)
            : this(errorCode, null, innerException)
        {
        }

        public DataMonitoringException(int errorCode, Dictionary<string, string> errorData, Exception innerException)
            : base($"Data monitoring error {errorCode}.", innerException)
        {
            ErrorCode = errorCode;
            if (errorData != null)
            {
                foreach (var (key, value) in errorData)
                {
                    Data[key] = value;
                }
            }
        }

        public static DataMonitoringException BuildDataMonitoringException(int errorCode) => new DataMonitoringException(errorCode, null);

        public static DataMonitoringException BuildLicenseInvalid() => new DataMonitoringException(LicenseInvalid, null);

        public static DataMonitoringException BuildInvalidParameterException() => new DataMonitoringException(InvalidParameter, null);

        public static DataMonitoringException BuildPortalUriIsEmpty() => new DataMonitoringException(PortalUriIsEmpty, null);

        public static DataMonitoringException BuildDuplicateNameFound(Dictionary<string, string> errorData) => new DataMonitoringException(DuplicateNameFound, errorData, null);

        public static DataMonitoringException BuildDocumentNotFound(Dictionary<string, string> errorData) => new DataMonitoringException(DocumentNotFound, errorData, null);

        public static DataMonitoringException BuildQueryDataIsNull(Dictionary<string, string> errorData) => new DataMonitoringException(QueryDataIsNull, errorData, null);

        public static DataMonitoringException BuildCreateDataMonitoringTaskFailed(Exception innerException) => new DataMonitoringException(CreateDataMonitoringTaskFailed, innerException);

        public static DataMonitoringException BuildUpdateDataMonitoringFailed(Exception innerException) => new DataMonitoringException(UpdateDataMonitoringFailed, innerException);

        public static DataMonitoringException BuildDeleteDataMonitoringFailed(Exception innerException) => new DataMonitoringException(DeleteDataMonitoringFailed, innerException);
    }
}
