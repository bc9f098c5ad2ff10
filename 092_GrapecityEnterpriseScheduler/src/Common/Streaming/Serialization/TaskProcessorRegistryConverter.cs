/*
 * Lets Json.NET read and write TaskProcessorRegistry values through the flat TaskRegistryShadow
 * holder. On reading, it prefers an instance already in TaskProcessorRegistryCache, so a known
 * identity yields that cached object instead of a fresh copy.
 */
using System;
using System.Linq;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Common.Streaming.Serialization
{
    public class TaskProcessorRegistryConverter : JsonConverter
    {
        private readonly Type targetType = typeof(TaskProcessorRegistry);

        public override bool CanConvert(Type objectType) => targetType == objectType;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            TaskRegistryShadow source = serializer.Deserialize<TaskRegistryShadow>(reader);

            // Lookup is by Identity only, so a cached entry is returned even if the JSON carries a
            // different Type or IsLocal.
            TaskProcessorRegistry target =
                TaskProcessorRegistryCache.Cache.FirstOrDefault(p => p.Identity == source.Identity);
            if (target == null)
            {
                // A missing or null IsLocal becomes false.
                target = new TaskProcessorRegistry(source.Identity, source.Type, source.IsLocal ?? false);
            }

            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            TaskProcessorRegistry target = (TaskProcessorRegistry)value;
            TaskRegistryShadow shadow = new TaskRegistryShadow
            {
                Identity = target.Identity,
                Type = target.Type,
                IsLocal = target.IsLocal
            };
            serializer.Serialize(writer, shadow);
        }
    }
}
