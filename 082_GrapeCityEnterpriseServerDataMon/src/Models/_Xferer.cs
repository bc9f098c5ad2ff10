/*
 * Models for a data-monitoring definition and its cached run state: a query, a threshold
 * condition, notification targets, a notification strategy and a recurrence plan.
 * DataMonitoringInfo builds itself from a request model by cloning each part through ICloneable,
 * so the stored definition does not share these instances with the request. Channel and
 * AddressType hold the accepted string values and membership checks for notification targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
	public class DataMonitoringCacheModel
	{
		public string Id { get; set; }

		public string Status { get; set; }

		public bool AlarmStatus { get; set; }

		public DateTime? ExecutionTime { get; set; }

		public object LastAlarmValue { get; set; }

		public string LastAlarmContent { get; set; }

		public DateTime? LastAlarmTime { get; set; }

		public DataMonitoringLastErrorCacheModel LastError { get; set; }
	}

	public class DataMonitoringLastErrorCacheModel
	{
		public DateTime? LastErrorTime { get; set; }

		public string LastErrorCode { get; set; }

		public string LastErrorMessage { get; set; }
	}

	public class DataMonitoringInfo
	{
		public QueryInfo Query { get; set; }

		public ConditionInfo Condition { get; set; }

		public List<NotificationInfo> Notifications { get; set; }

		public NotificationStrategyInfo NotificationStrategy { get; set; }

		public RecurrenceInfo ExecutionPlan { get; set; }

		public string SchemaVersion { get; set; }

		public DataMonitoringInfo()
		{
		}

		/// <summary>
		/// Null parts of the request stay null, and each non-null part is replaced by its clone.
		/// The notification list is rebuilt element by element. Only the period-of-time strategy
		/// type gets TotalSeconds computed, and that requires a non-null Definition. Other strategy
		/// types keep whatever Definition their clone carries.
		/// </summary>
		public DataMonitoringInfo(DataMonitoringRequestModel model)
		{
			this.Query = (QueryInfo)model.Query?.Clone();
			this.Condition = (ConditionInfo)model.Condition?.Clone();
			this.Notifications = model.Notifications?.Select<NotificationInfo, NotificationInfo>(n => (NotificationInfo)n.Clone()).ToList<NotificationInfo>();
			this.NotificationStrategy = (NotificationStrategyInfo)model.NotificationStrategy?.Clone();
			this.ExecutionPlan = (RecurrenceInfo)model.ExecutionPlan?.Clone();
			if (this.NotificationStrategy != null && string.Equals(this.NotificationStrategy.Type, "Notification_On_A_Period_Of_Time_Trigger"))
			{
				this.NotificationStrategy.Definition.TotalSeconds = DataMonitoringInfo.GetTotalSecondsFromNotificationDefination(this.NotificationStrategy.Definition);
			}
		}

		/// <summary>
		/// Converts Within, a numeric string, to seconds by multiplying by the unit. For example,
		/// Within "15" with TimeUnit "Minute" gives 15 * 60 = 900, and "2" with "Day" gives 172800.
		/// A non-integer Within such as "1.5" throws NotSupportedException, as does an unmatched
		/// unit; matching is case-sensitive, so "minute" fails. The exception escapes the
		/// DataMonitoringInfo constructor.
		/// </summary>
		private static long GetTotalSecondsFromNotificationDefination(NotificationStrategyDefination defination)
		{
			long within;
			if (!long.TryParse(defination.Within, out within))
			{
				throw new NotSupportedException("The within " + defination.Within + " is not supported.");
			}
			switch (defination.TimeUnit)
			{
				case "Second":
					return within;
				case "Minute":
					return within * 60L;
				case "Hour":
					return within * 3600L;
				case "Day":
					return within * 86400L;
				default:
					throw new NotSupportedException("The timeunit " + defination.TimeUnit + " is not supported.");
			}
		}
	}

	public class QueryInfo : ICloneable
	{
		public string DocumentId { get; set; }

		public string AggregateModels { get; set; }

		public string Filters { get; set; }

		public string Values { get; set; }

		public string EncryptReferenceToken { get; set; }

		public bool CreatedByIntegration { get; set; }

		public string Field { get; set; }

		/// <summary>
		/// Copies every field. All of them are strings or a bool, so the copy shares no mutable
		/// state with the source.
		/// </summary>
		public object Clone()
		{
			return new QueryInfo()
			{
				DocumentId = this.DocumentId,
				AggregateModels = this.AggregateModels,
				Filters = this.Filters,
				Values = this.Values,
				EncryptReferenceToken = this.EncryptReferenceToken,
				CreatedByIntegration = this.CreatedByIntegration,
				Field = this.Field
			};
		}
	}

	public class ConditionInfo : ICloneable
	{
		public string Operator { get; set; }

		public string Threshold { get; set; }

		public object Clone()
		{
			return new ConditionInfo()
			{
				Operator = this.Operator,
				Threshold = this.Threshold
			};
		}

		public override string ToString()
		{
			return "Operator: " + this.Operator + ", Threshold: " + this.Threshold;
		}
	}

	public class NotificationInfo : ICloneable
	{
		public string Channel { get; set; }

		public List<Contact> Contacts { get; set; }

		public string Content { get; set; }

		/// <summary>
		/// Contacts is copied contact by contact, so it must be non-null when Clone is called.
		/// </summary>
		public object Clone()
		{
			return new NotificationInfo()
			{
				Channel = this.Channel,
				Contacts = this.Contacts.Select<Contact, Contact>(x => (Contact)x.Clone()).ToList<Contact>(),
				Content = this.Content
			};
		}
	}

	/// <summary>
	/// Lookup is ordinal and case-sensitive through the default HashSet comparer, so "email" is
	/// rejected and a null channel returns false. The set repeats the constant values as literals,
	/// so a new channel has to be added in both places.
	/// </summary>
	public class Channel
	{
		public const string Email = "Email";
		public const string WeChat = "WeChat4Work";
		public const string DingTalk = "DingTalk";
		public const string Slack = "Slack";
		public const string MSTeams = "MSTeams";
		private static readonly HashSet<string> SupportedChannels = new HashSet<string>()
	{
	  "Email",
	  "WeChat4Work",
	  "DingTalk",
	  "Slack",
	  "MSTeams"
	};

		public static bool IsSupportedChannel(string channel)
		{
			return Channel.SupportedChannels.Contains(channel);
		}
	}

	public class Contact : ICloneable
	{
		public string DisplayName { get; set; }

		public string Address { get; set; }

		public string AddressType { get; set; }

		public object Clone()
		{
			return new Contact()
			{
				DisplayName = this.DisplayName,
				Address = this.Address,
				AddressType = this.AddressType
			};
		}
	}

	public class AddressType
	{
		public const string Organization = "organization";
		public const string Role = "role";
		public const string User = "user";
		/// <summary>
		/// Case-sensitive like Channel, so "User" is not accepted but "user" is.
		/// </summary>
		private static readonly HashSet<string> SupportedAddressTypes = new HashSet<string>()
	{
	  "organization",
	  "role",
	  "user"
	};

		public static bool IsSupportedAddressType(string type)
		{
			return AddressType.SupportedAddressTypes.Contains(type);
		}
	}
}
