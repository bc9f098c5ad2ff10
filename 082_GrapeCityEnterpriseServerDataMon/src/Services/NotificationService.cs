/*
 * Sends a data monitoring's notifications through the channel providers that the caller's claims
 * make available. Notify opens a local-admin storage session to read the monitoring's name for the
 * subject. It keeps only notifications whose channel is available, turns them into send models and
 * hands them to SendNotificationAsync. That method sends them in parallel and raises one exception
 * listing every failure. The subject prefix is a static field that the constructor sets from the
 * ProductEdition configuration.
 */
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.NotificationCenter;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Server.DataMonitoring.Exceptions;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Server.DataMonitoring.Utils;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
	public class NotificationService
	{
		/// <summary>
		/// Per-send limit. Each send gets its own token source with this timeout.
		/// </summary>
		private readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30.0);
		private readonly ILogger _logger;
		private readonly INotificationChannelProviderFactory _notificationChannelProviderFactory;
		private const string _emailSubjectENPrefix = "Data Monitoring Trigger - ";
		private const string _emailSubjectCNPrefix = "";
		/// <summary>
		/// Static and shared across instances, so each construction overwrites it for all of them.
		/// </summary>
		private static string _emailSubjectPrefix;

		public NotificationService(
		  ILoggerFactory loggerFactory,
		  INotificationChannelProviderFactory notificationChannelProviderFactory,
		  IConfiguration configuration)
		{
			this._logger = loggerFactory == null ? (ILogger)null : loggerFactory.CreateLogger<NotificationService>();
			this._notificationChannelProviderFactory = notificationChannelProviderFactory;
			// An edition of "en", in any letter case, gets the English prefix, and any other value
			// selects the second literal. ProductEdition must be set, because its value is
			// lowercased directly.
			NotificationService._emailSubjectPrefix = configuration["ProductEdition"].ToLower() == "en" ? "Data Monitoring Trigger - " : "";
		}

		/// <summary>
		/// Channel names are compared case-insensitively against the available list, so "email"
		/// matches "Email". When nothing matches, the call only logs and returns without throwing.
		/// If the monitoring is not found, the null-conditional name makes the subject just the
		/// prefix.
		/// </summary>
		public async Task Notify(
		  IEnumerable<Claim> claims,
		  string dataMonitoringId,
		  List<NotificationInfo> notificationInfoList,
		  NotificationContentContext contentContext)
		{
			using (IStorageSession session = contentContext.SessionFactory.OpenSession(Users.LocalAdmin))
			{
				Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring> dataMonitoring = await session.FetchAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>(dataMonitoringId);
				IReadOnlyList<string> availableChannels = this.GetAvailableNotificationChannels(claims);
				Func<NotificationInfo, bool> isChannelAvailable = (Func<NotificationInfo, bool>)(n => ((IEnumerable<string>)availableChannels).Contains<string>(n.Channel, (IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase));
				Func<NotificationInfo, NotificationSendModel> toSendModel = (Func<NotificationInfo, NotificationSendModel>)(n => NotificationService.BuildNoficationSendModel(n, dataMonitoring?.Value?.Name));
				List<NotificationSendModel> sendModels = notificationInfoList.Where<NotificationInfo>(isChannelAvailable).Select<NotificationInfo, NotificationSendModel>(toSendModel).ToList<NotificationSendModel>();
				if (!sendModels.Any<NotificationSendModel>())
				{
					this._logger.LogInformation("No available notification channels. Value: {value}, condition: {condition}, dataMonitoringId: {dataMonitoringId}, executionTime: {executionTime}", (object)contentContext.Value, (object)contentContext.Condition, (object)dataMonitoringId, (object)contentContext.ExecutionTime);
				}
				else
				{
					await this.SendNotificationAsync(claims, sendModels);
					this._logger.LogDebug("Notifify succeed! Value: {value}, condition: {condition}, dataMonitoringId: {dataMonitoringId}, executionTime: {executionTime}", (object)contentContext.Value, (object)contentContext.Condition, (object)dataMonitoringId, (object)contentContext.ExecutionTime);
				}
			}
		}

		/// <summary>
		/// Parallel.ForEachAsync attempts every send even when others fail. Each failure is logged
		/// and its message kept. After all sends finish, the messages are joined with newlines into
		/// a single Exception, so two failed channels produce one exception with two lines.
		/// </summary>
		private async Task SendNotificationAsync(
		  IEnumerable<Claim> claims,
		  List<NotificationSendModel> notificationSendModelList)
		{
			List<string> errors = new List<string>();
			await Parallel.ForEachAsync<NotificationSendModel>((IEnumerable<NotificationSendModel>)notificationSendModelList, CancellationToken.None, (Func<NotificationSendModel, CancellationToken, ValueTask>)(async (model, cancellationToken) =>
	  {
		  try
		  {
			  INotificationChannelProvider channel = this._notificationChannelProviderFactory.GetChannel(model.Channel, claims, (INotificationChannelSettingStore)null);
			  using (IMessageBuilder messageBuilder = channel.GetMessageBuilder())
			  {
				  messageBuilder.SetSubject(model.Subject).SetBody(model.Content);
				  // Email recipients need a valid mail address, because MailAddress throws on
				  // malformed input and that send then fails. Other channels take the address and
				  // its lowercased AddressType as an app recipient, so AddressType must be
				  // non-null there.
				  if (string.Equals(model.Channel, "Email"))
					  messageBuilder.SetRecipients((IEnumerable<IMessageAddress>)model.Contacts.Select<NotificationContactModel, EmailAddress>((Func<NotificationContactModel, EmailAddress>)(c => new EmailAddress(new MailAddress(c.Address, c.DisplayName)))));
				  else
					  messageBuilder.SetRecipients((IEnumerable<IMessageAddress>)model.Contacts.Select<NotificationContactModel, AppMessageRecipient>((Func<NotificationContactModel, AppMessageRecipient>)(c => new AppMessageRecipient(c.Address, c.AddressType.ToLower(), c.DisplayName))));
				  using (IMessage message = messageBuilder.Build())
				  {
					  using (CancellationTokenSource tokenSource = new CancellationTokenSource(this.DefaultTimeout))
					  {
						  await channel.SendNotificationAsync(message, tokenSource.Token);
						  return;
					  }
				  }
			  }
		  }
		  catch (Exception ex)
		  {
			  this._logger.LogError(ex, "Send Notification Error. Channel:{Channel}, Subject:{Subject}, Content:{Content}, Contacts:{@Contacts}", (object)model.Channel, (object)model.Subject, (object)model.Content, (object)model.Contacts);
			  errors.Add(ex.Message);
		  }
	  }));
			if (errors.Count > 0)
				throw new Exception(string.Join("\n", (IEnumerable<string>)errors));
		}

		/// <summary>
		/// A provider whose Enabled getter throws is logged and treated as disabled, so one failing
		/// provider does not stop the lookup of the rest.
		/// </summary>
		private IReadOnlyList<string> GetAvailableNotificationChannels(
		  IEnumerable<Claim> claims)
		{
			IReadOnlyList<string> channelNames = this._notificationChannelProviderFactory.GetChannelNames((Predicate<INotificationChannelProvider>)(channel =>
			{
				try
				{
					return channel.Enabled;
				}
				catch (Exception ex)
				{
					this._logger.LogError(ex, "Check {Channel} channel Enabled error.", (object)channel.Name);
					return false;
				}
			}), claims);
			return channelNames;
		}

		/// <summary>
		/// Subject is the edition prefix plus the monitoring name. For example, an English edition
		/// and a monitoring named Sales give "Data Monitoring Trigger - Sales". Contacts is copied
		/// element by element and must be non-null.
		/// </summary>
		private static NotificationSendModel BuildNoficationSendModel(
		  NotificationInfo notificationInfo,
		  string dataMonitoringName)
		{
			return new NotificationSendModel()
			{
				Subject = NotificationService._emailSubjectPrefix + dataMonitoringName,
				Channel = notificationInfo.Channel,
				Contacts = notificationInfo.Contacts.Select<Contact, NotificationContactModel>((Func<Contact, NotificationContactModel>)(c => new NotificationContactModel()
				{
					Address = c.Address,
					AddressType = c.AddressType,
					DisplayName = c.DisplayName
				})).ToList<NotificationContactModel>(),
				Content = notificationInfo.Content
			};
		}
	}
}
