/*
 * Defines the GraphQL LRTJobStatus object over a tuple of task status, document id and error text,
 * and exposes the status through an enum with RUNNING, SUCCESS and ERROR.
 */
using GraphQL.Types;
using Newtonsoft.Json;
using System;
using Grapecity.Enterprise.LongRunningTask;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi
{
    public class LRTJobStatusEnum : EnumerationGraphType
    {
        public LRTJobStatusEnum()
        {
            Add("RUNNING", 0, "");
            Add("SUCCESS", 1, "");
            Add("ERROR", 2, "");
        }
    }
    public class LRTJobStatusType : ObjectGraphType<(LRTStatusPayload Status, string DocumentId, string Error)>
    {
        public LRTJobStatusType()
        {
            Name = "LRTJobStatus";
            // Running, ResultReady and JobFailed map to the values 0, 1 and 2 registered in
            // LRTJobStatusEnum; any other state throws InvalidOperationException when the field is
            // resolved.
            Field<LRTJobStatusEnum>("Status", resolve: context =>
                context.Source.Status.Status switch
                {
                    LRTJobStatus.Running => 0,
                    LRTJobStatus.ResultReady => 1,
                    LRTJobStatus.JobFailed => 2,
                    _ => throw new InvalidOperationException()
                }
            );
            Field<StringGraphType>("DocumentId", resolve: context => context.Source.DocumentId);
            Field<StringGraphType>("Error", resolve: context => context.Source.Error);
        }
    }
}
