/*
 * Factory methods that build, but do not throw, CotManagerException instances, each with its own
 * fixed numeric code and message, so callers write throw Exceptions.X(...). Some wrap an inner
 * exception to keep the underlying cause. The parameter type limits which causes fit: GcException
 * for command and binary-write failures, and CotManagerException for entry creation, append and
 * row deletion. The latter nest one coded error inside another.
 */
using System;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace GrapeCity.Enterprise.CotManager.Internal
{
    internal static class Exceptions
    {
        public static CotManagerException MonetDbDataTypeNotSupported()
            => new CotManagerException(10002, "MonetDb data type is not supported. ");

        public static CotManagerException LogicalDataTypeNotSupported()
            => new CotManagerException(10003, "Logical data type is not supported. ");

        public static CotManagerException InvalidRowBasedData()
            => new CotManagerException(10005, "Invalid Row-Based-Data. ");

        public static CotManagerException AccessDeniedToTempDataFileDirectory()
            => new CotManagerException(10006, "Access denied to temp data file directory. ");

        public static CotManagerException CotEntryNotFound()
            => new CotManagerException(10007, "COT entry not found. ");

        public static CotManagerException InvalidCast(Exception innerException)
            => new CotManagerException(10014, "Failed to convert value to target data type.", innerException);

        /// <summary>
        /// This catch-all wrapper accepts any exception type as its cause, unlike the
        /// GcException-only wrappers.
        /// </summary>
        public static CotManagerException UnknownRuntimeError(Exception innerException)
            => new CotManagerException(10102, "Unknown runtime errors occurred.", innerException);

        public static CotManagerException FailedToExecuteCommand(GcException innerException)
            => new CotManagerException(10105, "Failed to execute command on MonetDb.", innerException);

        /// <summary>
        /// Carries no inner exception; it marks a branch that the calling code treats as
        /// unreachable.
        /// </summary>
        public static CotManagerException InternalError()
            => new CotManagerException(10125, "Internal error. The code line shouldn't be reached.");

        public static CotManagerException InvalidDatabaseInfo()
            => new CotManagerException(10137, "Invalid database info.");

        public static CotManagerException FailedToCreateEntry(CotManagerException innerException)
            => new CotManagerException(10138, "Failed to create COT entry.", innerException);

        public static CotManagerException FailedToAppendData(CotManagerException innerException)
            => new CotManagerException(10139, "Failed to append data to COT entry.", innerException);

        public static CotManagerException FailedToWriteBinaryData(GcException innerException) 
            => new CotManagerException(10140, "Failed to write binary data to database.", innerException);

        public static CotManagerException FailedToDeleteInsertedRows(CotManagerException innerException)
            => new CotManagerException(10141, "Failed to delete inserted rows.", innerException);

        /// <summary>
        /// MonetDbClusterAdapterImpl.Create uses this when selecting a node fails.
        /// FailedToLocateDatabase and FailedToGetAllDbInfos below serve its Get and GetAll the same
        /// way, each keeping the cause as the inner exception.
        /// </summary>
        public static CotManagerException CannotFindAvailableMonetDBNode(Exception innerException)
            => new CotManagerException(10142, "No available database node found.", innerException);

        public static CotManagerException SchemaAndTableHasBeenCreated()
            => new CotManagerException(10143, "Schema and table have been created.");

        public static CotManagerException FailedToLocateDatabase(Exception innerException)
            => new CotManagerException(10144, "Cannot find the node where the database is located", innerException);
        
        public static CotManagerException FailedToGetAllDbInfos(Exception innerException)
            => new CotManagerException(10145, "Failed to get all analysis database infos.", innerException);
    }
}
