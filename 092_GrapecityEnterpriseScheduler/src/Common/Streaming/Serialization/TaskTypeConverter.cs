/*
 * Writes a TaskType as its UniqueType string and reads it back by looking that string up in the
 * TaskTypeExtensions registry. A name not found there becomes an UnspecifiedTask carrying the same
 * string, so reading never fails on an unknown type name.
 */
using System;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization
{
    public class TaskTypeConverter : JsonConverter
    {
        private readonly Type targetType = typeof(TaskType);

        /// <summary>
        /// IsAssignableFrom also accepts every type derived from TaskType, unlike the exact-match
        /// converters.
        /// </summary>
        public override bool CanConvert(Type objectType) => targetType.IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            string uniqueType = serializer.Deserialize<string>(reader);
            if (TaskTypeExtensions.RegisterTaskType().TryGetValue(uniqueType, out var type))
            {
                return type;
            }

            // Example: "X" absent from the registry yields UnspecifiedTask("X"), which writes back
            // as "X".
            return new UnspecifiedTask(uniqueType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            TaskType target = value as TaskType;
            serializer.Serialize(writer, target.UniqueType);
        }
    }
}
