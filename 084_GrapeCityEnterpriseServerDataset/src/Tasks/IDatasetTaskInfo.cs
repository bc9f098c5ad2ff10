/*
 * Describes one dataset task as seen from outside. It has an id, a status, start and end times,
 * error details, free-form data, and read-only context and extra-info maps. Only Status and
 * EndTime have setters. Error details and extra info change through SetException and AddExtraInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    public interface IDatasetTaskInfo
    {
        string TaskId { get; }

        /// <summary>
        /// Status and EndTime are the only settable properties, so outside code may move a task's
        /// state and record its finish time.
        /// </summary>
        DatasetTaskStatus Status { get; set; }

        string StatusText { get; }

        DateTime? StartTime { get; }

        DateTime? EndTime { get; set; }

        string ExceptionFullMessage { get; }

        string ErrorCode { get; }

        /// <summary>
        /// Data is a non-generic IDictionary, so its keys and values are untyped.
        /// </summary>
        IDictionary Data { get; }

        List<GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcError> GcErrors { get; }

        bool IsGcException { get; }

        string InnerExceptionMessage { get; }

        string ErrorMessageKey { get; }

        /// <summary>
        /// The error properties have no setters here, so this is the only member in the interface
        /// that accepts an exception.
        /// </summary>
        void SetException(Exception exception);

        IReadOnlyDictionary<string, string> Context { get; }

        /// <summary>
        /// ExtraInfo is read-only here, and AddExtraInfo is the member that adds to it.
        /// </summary>
        IReadOnlyDictionary<string, string> ExtraInfo { get; }

        void AddExtraInfo(string key, string value);
    }

    /// <summary>
    /// Standby through PrimaryTaskUserCancelled take 0 to 4, and Finished is set to 7, so 5 and 6
    /// belong to no member. A stored value of 7 reads back as Finished.
    /// </summary>
    public enum DatasetTaskStatus
    {
        /// <summary>
        /// Standby
        /// </summary>
        Standby,

        /// <summary>
        /// Running
        /// </summary>
        Running,

        /// <summary>
        /// PrimaryTaskFinished
        /// </summary>
        PrimaryTaskFinished,

        /// <summary>
        /// PrimaryTaskFaulted
        /// </summary>
        PrimaryTaskFaulted,

        /// <summary>
        /// PrimaryTaskUserCancelled
        /// </summary>
        PrimaryTaskUserCancelled,

        /// <summary>
        /// Finished
        /// </summary>
        Finished = 7,
    }
}
