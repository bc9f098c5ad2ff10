/*
 * Lists enabled notification channels, returns the contacts of one channel, and sends batches of
 * messages. A channel counts as available when its provider's Enabled flag is true; a check that
 * throws is logged and treated as disabled. Sends run in parallel, each item building its message
 * through the provider's builder, and a failing item is logged and collected instead of stopping
 * the others. Outcomes are reported as JSON with a Success flag rather than as HTTP error
 * statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.NotificationCenter;

using IdentityModel;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

using Serilog;

namespace Grapecity.Enterprise.Server.Controllers
{
    [Route("api/notification")]
    public class NotificationController : BaseController<NotificationController>
    {
        [HttpGet("channels")]
        public async Task<ActionResult> GetAvailableChannels([FromServices] INotificationChannelProviderFactory notificationChannelProviderFactory)
        {
            // The predicate runs once per channel; if reading Enabled throws, that channel is left
            // out of the list.
            var availableChannel =notificationChannelProviderFactory.GetChannelNames((channel) =>
            {
                try
                {
                    return channel.Enabled;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Check {Channel} channel Enabled error.", channel.Name);
                    return false;
                }
            });
            return Json(new { Success = true, Result = new { Channels = availableChannel } });
        }

        [HttpGet("contacts/{channel}")]
        public async Task<ActionResult> GetAvailableContacts(string channel, [FromServices] IConfiguration configuration, [FromServices] INotificationChannelProviderFactory notificationChannelProviderFactory)
        {
            // Same filter as GetAvailableChannels, so contacts are served only for a channel that
            // is currently enabled.
            var availableChannel = notificationChannelProviderFactory.GetChannelNames((a) =>
            {
                try
                {
                    return a.Enabled;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Check {Channel} channel Enabled error.", a.Name);
                    return false;
                }
            });
            // An empty, unknown or disabled channel name returns Success false with no message.
            if (string.IsNullOrEmpty(channel) || !availableChannel.Contains(channel))
            {
                return Json(new { Success = false });
            }

            var notificationChannelProvider = notificationChannelProviderFactory.GetChannel(channel, null, null);
            try
            {
                // HttpContext can be null outside a real request; default is then a token that
                // never cancels.
                var rawContacts = await notificationChannelProvider.GetContactsAsync(this.HttpContext?.RequestAborted ?? default);
                rawContacts.Users = ContactUtils.AddIdWhenNameRepeat(rawContacts.Users.ToList());

                return Json(new { Success = true, Result = rawContacts });
            }
            catch (Exception ex)
            {
                // The exception chain is flattened outermost first, one line per exception,
                // trimming trailing newline characters so each message ends with exactly one; an
                // outer "A" wrapping "B\n" gives "A", newline, "B", newline.
                var exceptionMessage = new StringBuilder("");
                while (ex != null)
                {
                    var message = ex.Message.TrimEnd(Environment.NewLine.ToCharArray()) + Environment.NewLine;
                    exceptionMessage.Append(message);
                    ex = ex.InnerException;
                };

                return Json(new { Success = false, Message = exceptionMessage.ToString() });
            }
        }

        [HttpPost("send")]
        public async Task<ActionResult> SendNotification([FromBody] List<NotificationSendModel> notificationSendModelList, [FromServices] INotificationChannelProviderFactory notificationChannelProviderFactory)
        {
            // The parallel bodies share this list, so every addition is made under a lock on it.
            var errors = new List<NotificationException>();
            // Items are processed concurrently and the await ends only after all bodies finish;
            // because each body catches its own exceptions, one failed send does not stop the
            // rest, though cancelling the request can still end the loop with an exception.
            await Parallel.ForEachAsync(notificationSendModelList, this.HttpContext?.RequestAborted ?? default, async (model, cancellationToken) =>
             {
                 try
                 {
                     var notificationChannelProvider = notificationChannelProviderFactory.GetChannel(model.Channel, null, null);
                     using var messageBuilder = notificationChannelProvider.GetMessageBuilder();
                     messageBuilder.SetSubject(model.Subject).SetBody(model.Content);

                     // The comparison is case-sensitive: only exactly "Email" uses mail addresses,
                     // and an invalid address makes MailAddress throw, which is recorded as that
                     // item's error.
                     if (string.Equals(model.Channel, "Email"))
                     {
                         messageBuilder.SetRecipients(model.Contacts.Select(c => new EmailAddress(new System.Net.Mail.MailAddress(c.Address, c.DisplayName))));
                     }
                     else
                     {
                         // Every other channel gets app recipients with a lowercased address type;
                         // a null AddressType throws here and is recorded as an error for that
                         // item.
                         messageBuilder.SetRecipients(model.Contacts.Select(c => new AppMessageRecipient(c.Address, c.AddressType.ToLower(), c.DisplayName)));
                     }

                     using var message = messageBuilder.Build();
                     await notificationChannelProvider.SendNotificationAsync(message, this.HttpContext?.RequestAborted??default);
                 }
                 catch (Exception ex)
                 {
                     Logger.Error(ex, "Send Notification Error. Channel:{Channel}, Subject:{Subject}, Content:{Content}, Contacts:{@Contacts}", model.Channel, model.Subject, model.Content, model.Contacts);
                     lock (errors)
                     {
                         // Each error carries a channel-specific code plus the original request
                         // fields so the client can match failures to the items it sent.
                         errors.Add(new NotificationException
                         {
                             ErrorCode = NotificationErrorCodeConstants.GetChannelErrorCode(model.Channel),
                             ErrorMessage = "Send Notification Error. " + ex.Message,
                             Context = new Dictionary<string, object>
                             {
                                 ["Channel"] = model.Channel,
                                 ["Subject"] = model.Subject,
                                 ["Content"] = model.Content,
                                 ["Contacts"] = model.Contacts
                             }
                         });
                     }
                 }
             });

            // A single failure makes the whole response Success false, with all collected errors
            // in Context; they appear in completion order, not input order.
            if (errors.Count > 0)
            {
                return Json(new { Success = false, Context = errors });
            }
            return Json(new { Success = true });
        }

        /// <summary>
        /// One item of a send request: Channel picks the provider by name and each contact becomes
        /// a recipient.
        /// </summary>
        public class NotificationSendModel
        {
            public string Subject { get; set; }
            public string Channel { get; set; }
            public string Content { get; set; }
            public List<NotificationContactModel> Contacts { get; set; }
        }

        public class NotificationContactModel
        {
            public string Address { get; set; }
            public string DisplayName { get; set; }
            public string AddressType { get; set; }
        }

        /// <summary>
        /// Per-item failure entry returned in the Context array of a failed send response.
        /// </summary>
        public class NotificationException
        {
            public string? ErrorCode { get; set; } = null;
            public string ErrorMessage { get; set; } = null;
            public Dictionary<string, object> Context { get; set; } = null;
        }

        public static class NotificationErrorCodeConstants
        {
            private const string errorPrefix = "Error_Notification_";
            /// <summary>
            /// Appends the raw channel name to the prefix, e.g. "Email" gives
            /// Error_Notification_Email; a null channel yields just the prefix.
            /// </summary>
            public static string GetChannelErrorCode(string channel)
            {
                return errorPrefix + channel;
            }
        }
    }
}
