/*
 * Lets Json.NET read and write TaskRunnerRegistry values through TaskRegistryShadow. Only Identity
 * and Type travel; IsLocal is left unset on write and ignored on read, and every read builds a new
 * instance.
 */
using System;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization
{
    public class TaskRunnerRegistryConverter : JsonConverter
    {
        private readonly Type targetType = typeof(TaskRunnerRegistry);

        public override bool CanConvert(Type objectType) => targetType == objectType;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            TaskRegistryShadow shadow = serializer.Deserialize<TaskRegistryShadow>(reader);
            return new TaskRunnerRegistry(shadow.Identity, shadow.Type);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            TaskRunnerRegistry target = (TaskRunnerRegistry)value;
            TaskRegistryShadow shadow = new TaskRegistryShadow
            {
                Identity = target.Identity,
                Type = target.Type
            };
            serializer.Serialize(writer, shadow);
        }
    }
}
