/*
 * Defines the stored data-monitoring entity and the object graph it owns. The graph holds an
 * optional scheduler reference, a notification setup listing recipients, groups and delivery
 * channels, and a trigger rule. That rule nests condition groups, and each group holds conditions
 * pairing an element key, an operator and a value. Every nested class is plain data, and the only
 * method is a shallow clone of the entity.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using System.Text.Json;

#nullable enable
namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
#pragma warning disable CS1591
    public class DataMonitoring : BaseEntity, ICloneable
    {
        public string? Name { get; set; }
        public string? DataMonitoringId { get; set; }
        public string? Description { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public string? UserId { get; set; }
        /// <summary>
        /// Declared non-nullable but starts as null, so it must be assigned before anything reads
        /// it as a real string.
        /// </summary>
        public string Status { get; set; } = null!;
        /// <summary>
        /// JsonDocument is disposable, and the clone below shares this same instance rather than
        /// copying it.
        /// </summary>
        public JsonDocument? LastResult { get; set; }
        public DateTime? LastExecuteTime { get; set; }
        public DataMonitoringScheduler? Scheduler { get; set; }
        public Notification? Notification { get; set; }
        public Rule? TriggerRule { get; set; }
        public string? DashboardId { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// MemberwiseClone copies one level deep, so strings and value types become independent.
        /// Scheduler, Notification, TriggerRule and LastResult still point at the original objects,
        /// so editing a nested list on the copy also changes the original.
        /// </summary>
        public object Clone() => MemberwiseClone();
    }

    public class DataMonitoringScheduler
    {
        public string? ScheduleId { get; set; }
        public DateTime CreateTime { get; set; }
        public string? Creator { get; set; }
    }

    public class Notification
    {
        public bool IsNotifyCurrentUser { get; set; }
        /// <summary>
        /// The three lists and the device flags start as empty instances, so a new Notification can
        /// be iterated without null checks unless a caller assigns null.
        /// </summary>
        public List<NotifierItem> NotifierItems { get; set; } = new List<NotifierItem>();
        public List<NotifierGroup> NotifierGroups { get; set; } = new List<NotifierGroup>();
        public List<NotifierItem> ExternalNotifierItems { get; set; } = new List<NotifierItem>();
        public NotificationReceiveDevices NotificationReceiveDevices { get; set; } = new NotificationReceiveDevices();
        public string? MailSubject { get; set; }
        public string? SmsTemplateId { get; set; }
        public string? ExternalUri { get; set; }
        public string? ExternalMethod { get; set; }
        public string? ExternalClientId { get; set; }
    }

    public enum DataMonitoringNotificationType
    {
        Link,
        Markdown,
    }

    public class SmsItem
    {
        public string? Id { get; set; }
        /// <summary>
        /// Like Status, this is non-nullable in type only until it is assigned.
        /// </summary>
        public string TemplateId { get; set; } = null!;

        public List<string> Notifiers { get; set; } = new List<string>();

        public Dictionary<string, string> Variables { get; set; } = new Dictionary<string, string>();
    }

    public class NotificationReceiveDevices
    {
        public bool BackstageMessage { get; set; }
        public bool Mail { get; set; }
        public bool Sms { get; set; }
        public bool ExternalPlatform { get; set; }
    }

    public class NotifierItem
    {
        public string? Id { get; set; }
        public string? NotifierName { get; set; }
        public string? NotifierDisplayName { get; set; }
        public string? NotifierAvatar { get; set; }
        public string? NotifierEmail { get; set; }
        public string? NotifierMobile { get; set; }
    }

    public class NotifierGroup
    {
        public string? GroupName { get; set; }
        public string? GroupDisplayName { get; set; }
    }

    public class Rule
    {
        public string? EleKey { get; set; }
        public string? Logic { get; set; }
        /// <summary>
        /// Conditions sit two levels down, inside groups inside the rule, and the Logic strings at
        /// each level are stored as free text that nothing here interprets.
        /// </summary>
        public List<TriggerConditionGroup> TriggerConditionGroups { get; set; } = new List<TriggerConditionGroup>();
    }

    public class TriggerConditionGroup
    {
        public string? EleKey { get; set; }
        public string? Logic { get; set; }
        public List<TriggerCondition> TriggerConditions { get; set; } = new List<TriggerCondition>();
        public string? Tip { get; set; }
        public string? Tip2 { get; set; }
    }

    public class TriggerCondition
    {
        public string? EleKey { get; set; }
        public TriggerConOperator Operator { get; set; }
        public string? Value { get; set; }
    }

    /// <summary>
    /// Members take implicit integer values from 0 in declaration order (Greater is 0, AscendAsyear
    /// is 11), so inserting or reordering members changes the number of every later one.
    /// </summary>
    public enum TriggerConOperator
    {
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        /// <summary>
        /// Equal, NotEqual and Between carry Obsolete attributes, so referencing them raises an
        /// obsolete warning, but the members still exist and can be set.
        /// </summary>
        [Obsolete("此功能暂不正式支持关系型数据库。")]
        Equal,
        [Obsolete("此功能暂不正式支持关系型数据库。")]
        NotEqual,
        [Obsolete("此功能暂不正式支持关系型数据库。")]
        Between,
        Change,
        IncreaseRate,
        DecreaseRate,
        DescendAsyear,
        AscendAsyear,
    }

#pragma warning restore CS1591
}
