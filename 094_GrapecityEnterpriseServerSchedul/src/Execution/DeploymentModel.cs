/*
 * Describes job state to GraphQL clients. JobInfoType maps a job's identifiers, start time and
 * status, and types the status as the JobStatus interface. The concrete object type for each
 * status value is chosen by the IsTypeOf checks in the nested variant types. Each variant returns
 * a fixed Status number that must match a value registered in JobStatusEnum, and it may add fields
 * of its own, such as a report, error details or helper info. DeploymentReportType and
 * ErrorInfoType then shape those nested objects.
 */
using GraphQL.Types;
using System;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    internal class JobInfoType : ObjectGraphType<JobInfo>
    {
        public JobInfoType()
        {
            Name = nameof(JobInfo);
            Field<StringGraphType>(nameof(JobInfo.JobId), resolve: context => context.Source.JobId);
            Field<StringGraphType>(nameof(JobInfo.TaskId), resolve: context => context.Source.TaskId);
            Field<DateTimeGraphType>(nameof(JobInfo.Started), resolve: context => context.Source.Started);
            // The status is exposed under the field name JobStatus, and its runtime type decides
            // which variant object type serves the rest of the selection.
            Field<JobStatusInterface>(nameof(JobStatus), resolve: context => context.Source.Status);
        }
    }

    internal class JobStatusInterface : InterfaceGraphType<JobStatus>
    {
        public JobStatusInterface()
        {
            Name = nameof(JobStatus);
            
            // Declared without a resolver; each implementing type below supplies one that returns
            // its constant code.
            Field<JobStatusEnum>(nameof(JobStatus.Status));
        }

        internal class JobStatusEnum : EnumerationGraphType
        {
            public JobStatusEnum()
            {
                Name = nameof(JobStatusEnum);
                // The numbers 0 to 6 are what the variant types' Status resolvers return. For a
                // JobStatus.Running source the resolver yields 3, which is sent as RUNNING.
                // Changing a number here requires changing the matching resolver.
                AddValue("NOTSTARTED", "", 0);
                AddValue("CANCELLING", "", 1);
                AddValue("CANCELLED", "", 2);
                AddValue("RUNNING", "", 3);
                AddValue("COMPLETED", "", 4);
                AddValue("FAILED", "", 5);
                AddValue("ACCOMPLISHED", "", 6);
            }
        }



        internal class NotStartedType : ObjectGraphType<JobStatus.NotStarted>
        {
            public NotStartedType()
            {
                Name = nameof(JobStatus.NotStarted);
                Field<JobStatusEnum>(nameof(JobStatus.NotStarted.Status), resolve: context => 0);
                // Registers the type as an implementation of JobStatusInterface so it can be
                // returned from the interface-typed field.
                Interface<JobStatusInterface>();
                // Lets interface resolution pick this type when the status object is a
                // JobStatus.NotStarted; every variant has one such check against its own class.
                IsTypeOf = obj => obj is JobStatus.NotStarted;
            }
        }

        internal class CancellingType : ObjectGraphType<JobStatus.Cancelling>
        {
            public CancellingType()
            {
                Name = nameof(JobStatus.Cancelling);
                Field<JobStatusEnum>(nameof(JobStatus.Cancelling.Status), resolve: context => 1);
                Interface<JobStatusInterface>();
                IsTypeOf = obj => obj is JobStatus.Cancelling;
            }
        }

        internal class CancelledType : ObjectGraphType<JobStatus.Cancelled>
        {
            public CancelledType()
            {
                Name = nameof(JobStatus.Cancelled);
                Field<JobStatusEnum>(nameof(JobStatus.Cancelled.Status), resolve: context => 2);
                Interface<JobStatusInterface>();
                IsTypeOf = obj => obj is JobStatus.Cancelled;
            }
        }

        internal class RunningType : ObjectGraphType<JobStatus.Running>
        {
            public RunningType()
            {
                Name = nameof(JobStatus.Running);
                Field<JobStatusEnum>(nameof(JobStatus.Running.Status), resolve: context => 3);
                // Exposes the source's RunStatus text as its own field, since the Status field name
                // is taken by the enumeration value.
                Field<StringGraphType>(nameof(JobStatus.Running.RunStatus), resolve: context => context.Source.RunStatus);
                Field<IntGraphType>(nameof(JobStatus.Running.CompletionPercent), resolve: context => context.Source.CompletionPercent);
                Interface<JobStatusInterface>();
                IsTypeOf = obj => obj is JobStatus.Running;
            }
        }

        internal class CompletedType : ObjectGraphType<JobStatus.Completed>
        {
            public CompletedType()
            {
                Name = nameof(JobStatus.Completed);
                Field<JobStatusEnum>(nameof(JobStatus.Completed.Status), resolve: context => 4);
                // The report object is passed on to DeploymentReportType, which computes its
                // Expired flag.
                Field<DeploymentReportType>(nameof(JobStatus.Completed.Report), resolve: context => context.Source.Report);
                Interface<JobStatusInterface>();
                IsTypeOf = obj => obj is JobStatus.Completed;
            }
        }

        internal class FailedType : ObjectGraphType<JobStatus.Failed>
        {
            public FailedType()
            {
                Name = nameof(JobStatus.Failed);
                Field<JobStatusEnum>(nameof(JobStatus.Failed.Status), resolve: context => 5);
                Field<ErrorInfoType>(nameof(JobStatus.Failed.ErrorInfo), resolve: context => context.Source.ErrorInfo);
                Interface<JobStatusInterface>();
                IsTypeOf = obj => obj is JobStatus.Failed;
            }
        }

        internal class AccomplishedType : ObjectGraphType<JobStatus.Accomplished>
        {
            public AccomplishedType()
            {
                Name = nameof(JobStatus.Accomplished);
                Field<JobStatusEnum>(nameof(JobStatus.Accomplished.Status), resolve: context => 6);
                Field<HelperInfoType>(nameof(JobStatus.Accomplished.HelperInfo), resolve: context => context.Source.HelperInfo);
                Interface<JobStatusInterface>();
                IsTypeOf = obj => obj is JobStatus.Accomplished;
            }
        }
    }

    internal class DeploymentReportType : ObjectGraphType<DeploymentReport>
    {
        public DeploymentReportType()
        {
            Name = nameof(DeploymentReport);
            // Computed rather than copied. With no ExpiredAfter the report is not expired;
            // otherwise the moment is converted to UTC and compared with the current UTC time,
            // inclusive. For example, an ExpiredAfter of 10:00 UTC gives false at 09:59 and true
            // from 10:00 on. ToUniversalTime treats a DateTime of Unspecified kind as local time.
            Field<BooleanGraphType>(nameof(DeploymentReport.Expired), resolve: context => context.Source.ExpiredAfter.HasValue ? context.Source.ExpiredAfter.Value.ToUniversalTime() <= DateTime.UtcNow : false);
            Field<DateTimeGraphType>(nameof(DeploymentReport.Time), resolve: context => context.Source.Time);
            Field<StringGraphType>(nameof(DeploymentReport.Url), resolve: context => context.Source.Url);
        }
    }

    internal class ErrorInfoType : ObjectGraphType<ErrorInfo>
    {
        public ErrorInfoType()
        {
            Name = nameof(ErrorInfo);
            Field<IntGraphType>(nameof(ErrorInfo.Status), resolve: context => context.Source.Status);
            Field<DateTimeGraphType>(nameof(ErrorInfo.Time), resolve: context => context.Source.Time);
            Field<StringGraphType>(nameof(ErrorInfo.Message), resolve: context => context.Source.Message);
            // Nested as its own object type, while the Exception field below is sent as a plain
            // string.
            Field<WorkerExceptionType>(nameof(ErrorInfo.WorkerException), resolve: context => context.Source.WorkerException);
            Field<StringGraphType>(nameof(ErrorInfo.Exception), resolve: context => context.Source.Exception);
        }
    }

}
