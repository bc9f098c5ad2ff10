using GraphQL.Types;
using Grapecity.Enterprise.Server.Scheduler.Contracts;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Scheduler.GraphQl
{
    /// <summary>
    /// A scheduled task of a document (the document's "tasks" field).
    /// </summary>
    public class DocumentTaskType : ObjectGraphType<DocumentTaskDTO>
    {
        public DocumentTaskType()
        {
            Name = "DocumentTask";
            Field<StringGraphType>("id").Description("Task id.").Resolve(context => context.Source.Id);
            Field<DateTimeGraphType>("nextRunTime").Description("Next time the task runs.").Resolve(context => context.Source.NextRunTime);
            Field<StringGraphType>("taskInfo").Description("Task settings as JSON.").Resolve(context => JsonConvert.SerializeObject(context.Source.TaskInfo));
            Field<ListGraphType<TaskHistoryType>>("history").Description("Recorded runs of the task.").Resolve(context => context.Source.History);
        }
    }

    public class TaskHistoryType : ObjectGraphType<TaskHistoryDTO>
    {
        public TaskHistoryType()
        {
            Name = "TaskHistory";
            Field<DateTimeGraphType>("executionTime").Resolve(context => context.Source.ExecutionTime);
            Field<BooleanGraphType>("succeeded").Resolve(context => context.Source.Succeeded);
            Field<BooleanGraphType>("cancelled").Resolve(context => context.Source.Cancelled);
            Field<StringGraphType>("message").Resolve(context => context.Source.Message);
        }
    }
}
