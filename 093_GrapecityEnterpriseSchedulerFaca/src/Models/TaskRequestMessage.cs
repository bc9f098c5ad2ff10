/*
 * Defines the request and response messages for a task and their parts. A TaskRequestMessage
 * carries ID, type, payload, credentials, options and features. SetDone and SetPayload change the
 * object returned by Copy rather than the message itself. CreateSubTask derives a
 * SubTaskRequestMessage whose options and extension data are merged from the parent's. TaskOptions
 * wraps a string-keyed dictionary whose JSON values become typed values when first read.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Claims;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Serialization;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Scheduler.Facade.Models
{

    /// <summary>
    /// Holds a feature whose type name could not be resolved: FeatureCollectionConverter.ReadJson
    /// puts the original Key string in Type and the raw JSON token in Value.
    /// </summary>
    public sealed class UnknownFeature
    {
        public string Type { get; set; }
        public object Value { get; set; }
    }

    public class Node
    {
        public long Uid { get; internal set; }
        public string Host { get; internal set; }
        public int? Port { get; internal set; }
        public string Protocol { get; internal set; }
        public string[] Roles { get; internal set; }
    }

    public sealed class TaskError
    {
        public IDictionary<string, object> Context { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorKey { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
    }

    public sealed class TaskOptions
    {
        readonly System.Collections.Generic.Dictionary<string, object> _options;

        public TaskOptions() : this(System.Linq.Enumerable.Empty<KeyValuePair<string, object>>()){}

        public TaskOptions(System.Collections.Generic.IEnumerable<KeyValuePair<string, object>> options)
        {
            // The Dictionary constructor throws on a null sequence or on duplicate keys; the pairs
            // are copied into a dictionary owned by this instance.
            _options = new System.Collections.Generic.Dictionary<string, object>(options);
        }

        /// <summary>
        /// 값을 설정합니다.
        /// </summary>
        /// <returns>성공여부를 리턴합니다.</returns>
        public bool SetValue<T>(string key, T value)
        {
            // TryAdd never overwrites: setting an existing key returns false and keeps the old
            // value.
            return _options.TryAdd(key, value);
        }

        public T GetValue<T>(string key, T @default)
        {
            if (_options.TryGetValue(key, out var value))
            {
                // Values read from JSON can arrive as JTokens. The first typed read converts such
                // a token to T and stores the result back, so later reads skip the conversion but
                // must ask for a type the stored value can be cast to.
                if (value is Newtonsoft.Json.Linq.JToken jToken)
                {
                    value = jToken.ToObject<T>();
                    _options[key] = value;
                }
                return (T)value;
            }
            return @default;
        }

        /// <summary>
        /// Returns the live inner dictionary, not a copy, so changes made through it alter these
        /// options; TaskOptionsConverter.WriteJson uses this to write the pairs.
        /// </summary>
        public static implicit operator Dictionary<string, object>(TaskOptions options) => options._options;

        public Dictionary<string, object> CopyTo()
            => new Dictionary<string, object>(_options);
    }

    public class UninitializedTask : TaskRequestMessage
    {
        UninitializedTask()
        {

        }

        /// <summary>
        /// Shared single instance; the private constructor keeps others from creating more.
        /// </summary>
        public static UninitializedTask Instance = new UninitializedTask();
    }


    public sealed class SubTaskRequestMessage : TaskRequestMessage
    {
        internal SubTaskRequestMessage(TaskRequestMessage parent)
        {
            Parent = parent;
        }
        public TaskRequestMessage Parent { get; private set; }
    }

    public class TaskRequestMessage : IJsonSerializer
    {

        internal TaskRequestMessage()
        {

        }

        /// <summary>
        /// The converter writes the options as a flat JSON object and reads them back into a new
        /// TaskOptions.
        /// </summary>
        [JsonConverter(typeof(TaskOptionsConverter))]
        public TaskOptions Options { get; set; } = new TaskOptions();

        [JsonConverter(typeof(FeatureCollectionConverter))]
        public IFeatureCollection Features { get; internal set; } = new FeatureCollection();

        public TaskResponseMessage Done { get; set; }
        public TaskID ID { get; set; }

        [JsonConverter(typeof(DictionaryConverter))]
        public Dictionary<string, object> Payload { get; set; }

        public string Token { get; set; }
        public TaskType Type { get; set; }
        public IEnumerable<Claim> Claims { get; set; }

        public string Initiator { get; set; }
        public string DocumentName { get; set; }
        public string DocumentId { get; set; }
        public string DocumentType { get; set; }


        [JsonExtensionData]
        internal IDictionary<string, object> AdditionalInfo { get; set; }

        internal TaskRequestMessage Copy()
            => this.Clone();

        /// <summary>
        /// Sets Done on the object returned by Copy, not on this message, and returns that object.
        /// </summary>
        internal TaskRequestMessage SetDone(TaskResponseMessage result)
        {
            var message = this.Copy();
            message.Done = result;
            return message;
        }

        internal TaskRequestMessage SetPayload(Dictionary<string, object> payload)
        {
            var message = this.Copy();
            message.Payload = payload;
            return message;
        }

        /// <summary>
        /// Example: parent options {a:1, b:2} and options {b:3} give the sub-task {a:1, b:3}. The
        /// merge works on a copy, so the parent's options stay unchanged. The sub-task's ID comes
        /// from CreateSubTaskID on this message's ID.
        /// </summary>
        public TaskRequestMessage CreateSubTask(Dictionary<string, object> options, Dictionary<string, object> additionalInfo = null)
        {
            if (options == null)
                throw new System.ArgumentNullException(nameof(options));

            Dictionary<string, object> oldOptions;
            // Options has a public setter and may be null; in that case only the given options are
            // used.
            if (this.Options != null)
            {
                oldOptions = this.Options.CopyTo();
                foreach (var pair in options)
                {
                    oldOptions[pair.Key] = pair.Value;
                }
            }
            else
            {
                oldOptions = new System.Collections.Generic.Dictionary<string, object>(options);
            }

            // Extension data is merged in two passes so the caller's additionalInfo wins over
            // inherited keys; the result stays null when both are null.
            var additionalInfos = (Dictionary<string, object>)null;
            if (this.AdditionalInfo != null)
            {
                additionalInfos = new Dictionary<string, object>();
                foreach (var pair in this.AdditionalInfo)
                {
                    additionalInfos[pair.Key] = pair.Value;
                }
            }

            if (additionalInfo != null)
            {
                additionalInfos = additionalInfos ?? new System.Collections.Generic.Dictionary<string, object>();
                foreach (var pair in additionalInfo)
                {
                    additionalInfos[pair.Key] = pair.Value;
                }
            }

            // Claims, Payload and Token are the parent's own references. Features and Done are not
            // carried over, so the sub-task starts with an empty FeatureCollection and no Done.
            return new Models.SubTaskRequestMessage(this)
            {
                Claims = this.Claims,
                DocumentId = this.DocumentId,
                DocumentName = this.DocumentName,
                DocumentType = this.DocumentType,
                ID = this.ID.CreateSubTaskID(),
                Initiator = this.Initiator,
                Options = new Models.TaskOptions(oldOptions),
                Payload = this.Payload,
                Token = this.Token,
                Type = this.Type,
                AdditionalInfo = additionalInfos
            };
        }
    }

    public class TaskResponseMessage
    {
        /// <summary>
        /// Both dictionaries start empty rather than null.
        /// </summary>
        internal System.Collections.Generic.IDictionary<string, object> State { get; set; }
             = new System.Collections.Generic.Dictionary<string, object>();
        public System.Collections.Generic.IDictionary<string, object> Result { get; set; }
             = new System.Collections.Generic.Dictionary<string, object>();

        internal TaskResponseMessage()
        {
        }

        public bool Cancelled { get; set; }
        public TaskError[] Errors { get; set; }
        public bool Succeeded { get; set; }
        public TaskID TaskID { get; set; }

        internal bool? HasSubTasks { get; set; }
        internal TaskResponseMessage[] SubTaskResponses { get; set; }
    }

    /// <summary>
    /// The [JsonProperty] attributes let Json.NET fill these properties through their internal
    /// setters.
    /// </summary>
    public sealed class TaskSimpleRequestMessage: IJsonSerializer
    {
        [JsonProperty]
        public TaskID ID { get; internal set; }
        [JsonProperty]
        public TaskType Type { get; internal set; }
        [JsonProperty]
        public Dictionary<string, object> Payload { get; internal set; }
        [JsonProperty]
        public string DocumentId { get; internal set; }
        [JsonProperty]
        public string Token { get; internal set; }
        [JsonProperty]
        public IEnumerable<Claim> Claims { get; internal set; }

        [JsonProperty]
        [JsonConverter(typeof(FeatureCollectionConverter))]
        public IReadonlyFeatureCollection Features { get; internal set; } = new FeatureCollection();
    }

    public sealed class UnspecifiedTask : TaskType
    {
        private readonly string _uniqueType;

        public UnspecifiedTask(string uniqueType)
        {
            _uniqueType = uniqueType;
        }

        /// <summary>
        /// Returns whatever string was given, so TaskTypeEqualityComparer treats new
        /// UnspecifiedTask("RptExport") as equal to RptExport.Instance.
        /// </summary>
        public override string UniqueType => _uniqueType;
    }
}
