/*
 * Sends application notifications to an identity server over HTTP. DefaultAppMessageSenderProvider
 * reads the identity server base URL from configuration and takes the app name and auth token from
 * an argument object, then builds a DefaultAppMessageSender from the three values. The sender
 * accepts only AppNotificationMessage instances. It groups their recipients by address type into
 * users, organizations and roles, serializes the result as JSON and POSTs it to a per-app message
 * endpoint. A non-success status, or an "errors" array in a successful response body, surfaces as
 * MessageSendingException.
 */
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Model;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http.Headers;

namespace Grapecity.Enterprise.Server.Services.Messages.AppMessages
{
    /// <summary>
    /// Send a message to app
    /// </summary>
    public class DefaultAppMessageSender : IMessageSender
    {
        /// <summary>
        /// Fixed at construction and never validated here; every send reuses the same endpoint and
        /// token.
        /// </summary>
        private readonly string _identityUrl;
        private readonly string _appName;
        private readonly string _authToken;

        public DefaultAppMessageSender(string identityUrl, string appName, string authToken)
        {
            _identityUrl = identityUrl;
            _appName = appName;
            _authToken = authToken;
        }

        public void SendMessage(IMessage message)
        {
            // Blocks until the async send finishes; because Wait is used, failures reach the
            // caller wrapped in an AggregateException.
            SendMessageAsync(message).Wait();
        }

        public async Task SendMessageAsync(IMessage message, CancellationToken cancellationToken = default)
        {
            // The message is converted before any HTTP work, so a wrong message type or an empty
            // recipient list fails without a request being made.
            ExternalMessage externalMessage = BuildExternalMessage(message);
            using (var client = new HttpClient())
            {
                // TrimEnd keeps a base URL ending in "/" from producing a double slash: base "X/"
                // with app "crm" gives "X/api/v1/externalloginproviders/crm/message".
                using (var request = new HttpRequestMessage(HttpMethod.Post, _identityUrl.TrimEnd('/') + $"/api/v1/externalloginproviders/{_appName}/message"))
                {
                    // The token may be stored with or without a leading "Bearer " (case-sensitive
                    // match); the prefix is stripped so the header never reads "Bearer Bearer
                    // ...".
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _authToken.StartsWith("Bearer ") ? _authToken.Substring("Bearer ".Length) : _authToken);
                    request.Content = new StringContent(JsonConvert.SerializeObject(externalMessage), Encoding.UTF8, "application/json");

                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        // On failure only the status code is reported; the response body is not
                        // read.
                        if (!response.IsSuccessStatusCode)
                        {
                            var errorMsg = $"Send application message to '{_appName}' failed, status code is '{response.StatusCode}'.";
                            throw new MessageSendingException(errorMsg);
                        }

                        var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);
                        var jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);
                        // A success status can still carry an errors array; only the first entry's
                        // message is thrown, and any others are dropped.
                        if (jsonObj.ContainsKey("errors"))
                        {
                            JArray ja = jsonObj.Value<JArray>("errors");
                            string msg = ja[0].Value<string>("message");
                            throw new MessageSendingException(msg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matching on AddressType is exact and case-sensitive. Addresses with any other type, such
        /// as "User" or "group", go into none of the three lists.
        /// </summary>
        private MessageRecipients BuildMessageRecipients(IEnumerable<IMessageAddress> addrs)
        {
            List<string> users = addrs.Where(a => a.AddressType == "user").Select(a => a.Address).ToList();
            List<string> orgs = addrs.Where(a => a.AddressType == "organization").Select(a => a.Address).ToList();
            List<string> roles = addrs.Where(a => a.AddressType == "role").Select(a => a.Address).ToList();
            var res = new MessageRecipients(users, orgs, roles, false);
            return res;
        }

        private ExternalMessage BuildExternalMessage(IMessage message)
        {
            if (message is AppNotificationMessage appNotificationMsg)
            {
                // A null or empty recipient list is rejected before any grouping.
                if (appNotificationMsg.Recipients == null || !appNotificationMsg.Recipients.Any())
                {
                    throw new MessageSendingException("No message recipients provided.");
                }

                MessageRecipients recipients = BuildMessageRecipients(appNotificationMsg.Recipients);
                var extMsg = new ExternalMessage(message.Subject, message.Body, recipients, appNotificationMsg.Url);
                return extMsg;
            }
            else
            {
                throw new MessageSendingException("The message format provided is not a valid application notification message.");
            }
        }
    }

    public class DefaultAppMessageSenderProvider : IMessageSenderProvider
    {
        private readonly IConfigurationService _configService;

        public DefaultAppMessageSenderProvider(IConfigurationService configService)
        {
            _configService = configService;
        }

        /// <summary>
        /// Only APP is accepted; other types throw instead of returning null.
        /// </summary>
        public IMessageSender? CreateMessageSender(MessageTypes msgType, object extraArg)
        {
            if (msgType != MessageTypes.APP)
            {
                throw new InvalidOperationException($"Invalid message type '{msgType}' for application message sender provider.");
            }

            return CreateAppMessageSender(extraArg);
        }

        public DefaultAppMessageSender CreateAppMessageSender(object arg)
        {
            string identityUrl = _configService["IdentityServer:Url"];
            // JObject.FromObject lets the caller pass an anonymous object or any type whose
            // serialized properties are named AppName and AuthToken. A missing property yields
            // null.
            JObject lobj = JObject.FromObject(arg);
            string? appName = lobj.Value<string?>("AppName");
            string? authToken = lobj.Value<string?>("AuthToken");
            return new DefaultAppMessageSender(identityUrl, appName, authToken);
        }
    }
}
