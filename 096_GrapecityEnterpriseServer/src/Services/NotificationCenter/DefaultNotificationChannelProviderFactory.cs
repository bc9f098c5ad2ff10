using Azure.Core;
using Azure.Identity;
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Services.Message;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using RateLimiter;
using SlackAPI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    internal partial class DefaultNotificationChannelProviderFactory : INotificationChannelProviderFactory
    {
#if DINGTALK_PROVIDER
        // Left out of the build: of the DingTalk provider only these constants and the send-result
        // request are in the sources (its Name, contacts, sending and settings are missing), and the
        // factory does not construct it (DefaultNotificationChannelProviderFactory.Core.cs registers
        // Email, Slack, WeChat4Work and MSTeams). Define DINGTALK_PROVIDER once the rest is written.
        private partial class DingTalkNotificationChannelProvider : BaseAppNotificationChannelProvider
        {
            public static class DingTalkAuthenticationDefaults
            {
                public const string SubDepartmentListEndpoint = "https://oapi.dingtalk.com/department/list_ids";

                public const string DepartmentDetailEndpoint = "https://oapi.dingtalk.com/department/get";

                public const string CorpTokenEndpoint = "https://oapi.dingtalk.com/gettoken";

                public const string UserProfileEndpoint = "https://oapi.dingtalk.com/user/get";

                public const string AppVisibleScopesEndpoint = "https://oapi.dingtalk.com/microapp/visible_scopes";

                public const string ListDepartmentUsersEndpoint = "https://oapi.dingtalk.com/user/listbypage";

                public const string ListSimpleUsersEndpoint = "https://oapi.dingtalk.com/topapi/user/listsimple";

                public const string SendMessageEndpoint = "https://oapi.dingtalk.com/topapi/message/corpconversation/asyncsend_v2";

                public const string GetSendResultEndpoint = "https://oapi.dingtalk.com/topapi/message/corpconversation/getsendresult";

                public const string ScopeLogin = "snsapi_login";

                public const string ScopeAuth = "snsapi_auth";

                public const string FieldErrCode = "errcode";

                public const string FieldErrMsg = "errmsg";

                public const string FieldResult = "result";

                public const string FieldAccessToken = "access_token";

                public const string FieldExpiresIn = "expires_in";

                public const string FieldUnionId = "unionid";

                public const string FieldUserId = "userid";

                public const string FieldUserIds = "userIds";

                public const string FieldUserName = "name";

                public const string FieldEmail = "email";

                public const string FieldAvatar = "avatar";

                public const string FieldRoles = "roles";

                public const string FieldUserInfo = "user_info";

                public const string FieldUserList = "userlist";

                public const string FieldDepartment = "department";

                public const string FieldAuthOrgScopes = "auth_org_scopes";

                public const string FieldAuthedUser = "authed_user";

                public const string FieldAuthedDept = "authed_dept";

                public const string FieldSubDeptIdList = "sub_dept_id_list";

                public const string FieldId = "id";

                public const string FieldName = "name";

                public const string FieldParentId = "parentid";

                public const string FieldOrder = "order";

                public const string FieldDeptManagerList = "deptManagerUseridList";

                public const string FieldList = "list";

                public const string FieldGroupId = "groupId";

                public const string FieldIsAdmin = "isAdmin";

                public const string FieldHasMore = "has_more";

                public const string SettingItemAppKey = "AppKey";

                public const string SettingItemAppSecret = "AppSecret";

                public const string SettingItemAgentId = "AgentId";

                /// <summary>
                /// Negative codes sit outside the range DingTalk returns in errcode, which lets
                /// local failures be told apart from service errors.
                /// </summary>
                public const int ExceptionErrorCode = -1;

                public const int FunctionDisabledErrorCode = -2;

                public const int DefaultBatchSize = 80;
            }

            public static partial class DingTalkMessageRequests
            {
                public static async Task<DingTalkMessageResponse> GetMessageSendResultAsync(string accessToken, string agentId, HttpClient httpClient, long taskId, ILogger logger, CancellationToken cancellationToken = default)
                {
                    // The access token travels in the query string, while agent and task ids go in
                    // the JSON body. The endpoint literal matches
                    // DingTalkAuthenticationDefaults.GetSendResultEndpoint, so a change to one
                    // should be copied to the other.
                    string requestUri = QueryHelpers.AddQueryString("https://oapi.dingtalk.com/topapi/message/corpconversation/getsendresult", new Dictionary<string, string>
                    {
                        { "access_token", accessToken }
                    });
                    HttpRequestMessage getResultReqMsg = new HttpRequestMessage(HttpMethod.Post, requestUri);
                    try
                    {
                        // The body is built by string interpolation with both values unquoted, so
                        // agentId must already be numeric text. A value with quotes or letters
                        // would produce invalid JSON rather than a string field.
                        getResultReqMsg.Content = new StringContent($"{{\"agent_id\":{agentId},\"task_id\":{taskId}}}", Encoding.UTF8, DefaultMediaType);
                        using (HttpResponseMessage getResultResponse = await httpClient.SendAsync(getResultReqMsg, cancellationToken))
                        {
                            string content = await getResultResponse.Content.ReadAsStringAsync(cancellationToken);
                            logger.LogDebug("Ding Ding Send Message result is : {0}", content);
                            // The body is read and logged before the status check, so the thrown
                            // message can include the server's reply. A successful status only
                            // means the HTTP call worked; any DingTalk error code is left inside
                            // the deserialized response for the caller to inspect.
                            if (!getResultResponse.IsSuccessStatusCode)
                            {
                                throw new HttpRequestException($"Get send message result failed, status code: {getResultResponse.StatusCode}, content: {content}");
                            }

                            DingTalkMessageResponse result = JsonConvert.DeserializeObject<DingTalkMessageResponse>(content);
                            return result;
                        }
                    }
                    finally
                    {
                        // The request message is created outside the try, so the finally always
                        // disposes it, whether sending, reading or the status check throws.
                        getResultReqMsg?.Dispose();
                    }
                }
            }
        }

#endif
        private class MSTeamsNotificationChannelProvider : BaseAppNotificationChannelProvider
        {
            public static class MSTeamsAuthenticationDefaults
            {
                public const string SettingItemAppId = "MS_AppId";

                public const string SettingItemUserName = "MS_Username";

                public const string SettingItemPassword = "MS_Password";

                public const string SettingItemTenantId = "MS_TenantId";
            }
            private static readonly Regex _regexLink = new Regex(@"http://([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&amp;\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?", RegexOptions.Compiled);
            private TimeLimiter _apiRateLimiter;
            private readonly ILogger _logger;
            private readonly SemaphoreSlim _cacheSemaphore = new SemaphoreSlim(1, 1);
            private readonly ExpirationDictionary<string, ChannelContacts> _cache = new ExpirationDictionary<string, ChannelContacts>();
            private readonly List<NotificationChannelSetting> _defaultAppSettings = new List<NotificationChannelSetting>
            {
                new NotificationChannelSetting("MS_AppId", "MS_AppId", ""),
                new NotificationChannelSetting("MS_Username", "MS_Username", ""),
                new NotificationChannelSetting("MS_Password", "MS_Password", ""),
                new NotificationChannelSetting("MS_TenantId", "MS_TenantId", "")
            };

            public MSTeamsNotificationChannelProvider(ILogger<MSTeamsNotificationChannelProvider> logger)
            {
                _logger = logger;
            }

            public override string Name => "MSTeams";

            public override async Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken = default)
            {
                CheckSettingStore(Name, StoreName, CurrentSettingStore);
                var m_appId = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemAppId);
                var m_userName = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemUserName);
                var m_passsword = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemPassword);
                var m_tenantId = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemTenantId);
                var combineKey = $"{m_appId}:{m_userName}:{m_passsword}:{m_tenantId}";
                // This is double-checked caching. The first lookup avoids the semaphore on a hit.
                // The second lookup, taken under the lock, stops concurrent callers with the same
                // settings from each querying Graph. The key joins all four settings, so changing
                // any of them, the password included, misses the cache.
                if (!_cache.TryGetValue(combineKey, out var contacts))
                {
                    await _cacheSemaphore.WaitAsync(cancellationToken);
                    try
                    {
                        if (!_cache.TryGetValue(combineKey, out contacts))
                        {
                            UsernamePasswordCredential tokenCredential = new UsernamePasswordCredential(username: m_userName, password: m_passsword, tenantId: m_tenantId, clientId: m_appId, new TokenCredentialOptions { AuthorityHost = AzureAuthorityHosts.AzurePublicCloud });
                            GraphServiceClient graphClient = new GraphServiceClient(tokenCredential);
                            var (users, channels) = await GetAllUsersAndChannelssAsync(graphClient, cancellationToken);
                            contacts = new ChannelContacts { Organizations = channels.ToList(), Users = users.ToList(), Roles = new List<ContactRole>() };
                            // Entries expire after 10 minutes. Users and channels were turned into
                            // lists just above, so the cached object never re-runs the deferred
                            // LINQ or calls Graph again.
                            _cache.Add(combineKey, contacts, TimeSpan.FromMinutes(10));
                        }
                    }
                    finally
                    {
                        // The release is in the finally so a failed Graph query or a cancellation
                        // cannot leave the semaphore held and block every later caller.
                        _cacheSemaphore.Release();
                    }
                }
                return contacts;
            }

            public override async Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken = default)
            {
                if (message == null)
                {
                    throw new ArgumentNullException(nameof(message));
                }
                if (!(message is AppNotificationMessage))
                {
                    throw new InvalidOperationException("Invalid message type detect when sending message using Slack channel provider.");
                }
                CheckSettingStore(Name, StoreName, CurrentSettingStore);
                var m_appId = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemAppId);
                var m_userName = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemUserName);
                var m_passsword = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemPassword);
                var m_tenantId = CurrentSettingStore.GetSetting(MSTeamsAuthenticationDefaults.SettingItemTenantId);
                UsernamePasswordCredential tokenCredential = new UsernamePasswordCredential(username: m_userName, password: m_passsword, tenantId: m_tenantId, clientId: m_appId, new TokenCredentialOptions { AuthorityHost = AzureAuthorityHosts.AzurePublicCloud });
                GraphServiceClient graphClient = new GraphServiceClient(tokenCredential);

                string title = "<h2>" + message.Subject + "</h2>";
                string msgDetail = message.Body.Replace("\n", "<br>");
                msgDetail = _regexLink.Replace(msgDetail, match =>
                {
                    var group = match.Groups;
                    string url = group[0].Value;
                    return $"<a href=\"{url}\">{url}</a>";
                });
                var formatedMsg = title + msgDetail;

                try
                {
                    foreach (var messageRec in message.Recipients)
                    {
                        // The address type is compared case-insensitively. Only "user" and
                        // "organization" are handled, and a recipient with any other type is
                        // skipped without an error.
                        if (messageRec.AddressType.ToLower() == "user")
                        {
                            // The signed-in account is fetched because a one-on-one chat needs
                            // exactly two members: the recipient and the sender. Both are bound by
                            // user id and both are given the owner role.
                            var user = await GetAPIRateLimiter().Enqueue(async () => await graphClient.Me.GetAsync(cancellationToken: cancellationToken), cancellationToken);

                            var newChatInfo = new Chat
                            {
                                ChatType = ChatType.OneOnOne,
                                Members = new List<ConversationMember>()
                                {
                                    new AadUserConversationMember
                                    {
                                        Roles = new List<String>() { "owner" },
                                        AdditionalData = new Dictionary<string, object>()
                                        {
                                            {"user@odata.bind", "https://graph.microsoft.com/v1.0/users('" + messageRec.Address + "')"}
                                        }
                                    },
                                    new AadUserConversationMember
                                    {
                                        Roles = new List<String>() { "owner" },
                                        AdditionalData = new Dictionary<string, object>()
                                        {
                                            {"user@odata.bind", "https://graph.microsoft.com/v1.0/users('" + user.Id + "')"}
                                        }
                                    }
                                }
                            };

                            // A chat is requested for every user recipient, and the message is
                            // posted to whichever chat id Graph returns.
                            var createdChat = await GetAPIRateLimiter().Enqueue(async () => await graphClient.Chats.PostAsync(newChatInfo, cancellationToken: cancellationToken), cancellationToken);

                            var chatMessage = new ChatMessage
                            {
                                Body = new ItemBody
                                {
                                    ContentType = BodyType.Html,
                                    Content = formatedMsg,
                                },
                            };

                            await GetAPIRateLimiter().Enqueue(async () => await graphClient.Chats[createdChat.Id].Messages.PostAsync(chatMessage, cancellationToken: cancellationToken), cancellationToken);
                        }
                        else if (messageRec.AddressType.ToLower() == "organization")
                        {
                            // Channels are fetched again on every organization recipient, not
                            // taken from the contacts cache, so each such recipient costs one call
                            // for joined teams plus one call per team.
                            var channels = await GetAllChannelsAsync(graphClient, cancellationToken);
                            var currentChannelId = messageRec.Address;
                            // The address is a channel id. ParentId on the matching entry holds
                            // the team id that the Teams channel route needs. Team entries also
                            // appear in this list with a null ParentId.
                            var currentChannel = channels.Where(c => c.Id == currentChannelId)?.FirstOrDefault();
                            var chatMessage = new ChatMessage
                            {
                                Body = new ItemBody
                                {
                                    ContentType = BodyType.Html,
                                    Content = formatedMsg,
                                },
                            };

                            await GetAPIRateLimiter().Enqueue(async () => await graphClient.Teams[currentChannel.ParentId].Channels[currentChannelId].Messages.PostAsync(chatMessage, cancellationToken: cancellationToken), cancellationToken);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Send message failed.");
                    throw;
                }
            }

            protected override IReadOnlyList<NotificationChannelSetting> GetAppSettings() => _defaultAppSettings;

            private async Task<(IEnumerable<ContactUser> users, IEnumerable<ContactOrganization> channels)> GetAllUsersAndChannelssAsync(GraphServiceClient graphClient, CancellationToken cancellationToken)
            {
                IEnumerable<ContactUser> users = null;
                IEnumerable<ContactOrganization> channels = null;
                try
                {
                    users = await GetAllUsersAsync(graphClient, cancellationToken);
                    channels = await GetAllChannelsAsync(graphClient, cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Get all the users failed.");
                    throw;
                }

                // If the user query throws, the exception propagates, so the empty fallback is
                // reached only when a null result comes back without an error.
                return (users ?? Enumerable.Empty<ContactUser>(), channels);
            }

            private async Task<IEnumerable<ContactUser>> GetAllUsersAsync(GraphServiceClient graphClient, CancellationToken cancellationToken)
            {
                IEnumerable<ContactUser> users = null;
                try
                {
                    List<Microsoft.Graph.Models.User> mUsers = new List<Microsoft.Graph.Models.User>();
                    // (Graph SDK v5: pages are UserCollectionResponse; the next page is read from OdataNextLink.)
                    var usersPage =
                        await GetAPIRateLimiter().Enqueue(async () => await graphClient.Users.GetAsync(cancellationToken: cancellationToken), cancellationToken);
                    mUsers.AddRange(usersPage?.Value ?? new List<Microsoft.Graph.Models.User>());

                    // Graph returns users in pages. NextPageRequest stays non-null until the last
                    // page, and each page request passes through the rate limiter.
                    while (!string.IsNullOrEmpty(usersPage?.OdataNextLink))
                    {
                        var nextLink = usersPage.OdataNextLink;
                        usersPage =
                            await GetAPIRateLimiter().Enqueue(async () => await graphClient.Users.WithUrl(nextLink).GetAsync(cancellationToken: cancellationToken), cancellationToken);
                        mUsers.AddRange(usersPage?.Value ?? new List<Microsoft.Graph.Models.User>());
                    }

                    // Duplicates are removed with ContactUserComparer. The query is deferred, so
                    // it runs only when the result is enumerated.
                    users = mUsers.Select(p => new ContactUser { Id = p.Id, Name = p.DisplayName })
                        .Distinct(new ContactUserComparer());

                    var currentUser =
                        await GetAPIRateLimiter().Enqueue(async () => await graphClient.Me.GetAsync(cancellationToken: cancellationToken), cancellationToken);

                    // The signed-in account is removed from the list, since messaging it would
                    // create a chat with itself. The filter uses the id captured from the single
                    // Me request.
                    users = users.Where(u => u.Id != currentUser.Id);
                    _logger?.LogDebug("Get all users return: {@users}", users);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Get all the users failed.");
                    throw;
                }

                return users ?? Enumerable.Empty<ContactUser>();
            }

            private async Task<IEnumerable<ContactOrganization>> GetAllChannelsAsync(GraphServiceClient graphClient, CancellationToken cancellationToken)
            {
                var channels = new List<ContactOrganization>();
                try
                {
                    var myJoinedTeams =
                        await GetAPIRateLimiter().Enqueue(async () => await graphClient.Me.JoinedTeams.GetAsync(cancellationToken: cancellationToken), cancellationToken);

                    foreach (var team in myJoinedTeams?.Value ?? new List<Team>())
                    {
                        var teamChannels =
                            await GetAPIRateLimiter().Enqueue(async () => await graphClient.Teams[team.Id].Channels.GetAsync(cancellationToken: cancellationToken), cancellationToken);

                        // Channels get Order 1 and point at their team through ParentId. Each team
                        // is then added as a root entry with Order 0 and a null ParentId, which
                        // gives a two-level tree of teams and their channels.
                        var teamChannelInfo = (teamChannels?.Value ?? new List<Microsoft.Graph.Models.Channel>()).Select(c => new ContactOrganization { Id = c.Id, Name = c.DisplayName, ParentId = team.Id, Order = 1 });

                        channels.AddRange(teamChannelInfo.ToList());
                        channels.AddRange(new List<ContactOrganization> { new ContactOrganization { Id = team.Id, Name = team.DisplayName, ParentId = null, Order = 0 } });
                    }

                    _logger?.LogDebug("Get all channels return: {@channels}", channels);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Get all the channels failed.");
                    throw;
                }

                return channels ?? Enumerable.Empty<ContactOrganization>();
            }

            /// <summary>
            /// The limiter is created on first use and shared by every Graph call of this provider
            /// instance. A call waits until both limits allow it.
            /// </summary>
            private TimeLimiter GetAPIRateLimiter()
            {
                if (_apiRateLimiter == null)
                {
                    // Both limits apply together: at most 40 calls in any one second and 1000 in
                    // any one minute. For example, a burst of 40 calls fills the per-second limit
                    // immediately, and the minute limit caps sustained traffic at about 16 calls a
                    // second.
                    var perMinConstraint = new CountByIntervalAwaitableConstraint(1000, TimeSpan.FromMinutes(1));
                    var perSecondsConstraint = new CountByIntervalAwaitableConstraint(40, TimeSpan.FromSeconds(1));
                    _apiRateLimiter = TimeLimiter.Compose(perSecondsConstraint, perMinConstraint);
                }

                return _apiRateLimiter;
            }
        }

        private partial class SlackNotificationChannelProvider : BaseAppNotificationChannelProvider
        {
            private TimeLimiter _apiRateLimiter;
            private const string SettingItemAPIToken = "Slack_UserOAuthToken";
            private readonly ILogger _logger;
            private readonly SemaphoreSlim _cacheSemaphore = new SemaphoreSlim(1, 1);
            private readonly ExpirationDictionary<string, ChannelContacts> _cache = new ExpirationDictionary<string, ChannelContacts>();
            private readonly List<NotificationChannelSetting> _defaultAppSettings = new List<NotificationChannelSetting>
            {
                new NotificationChannelSetting(SettingItemAPIToken, SettingItemAPIToken, "")
            };
            public SlackNotificationChannelProvider(ILogger<SlackNotificationChannelProvider> logger)
            {
                _logger = logger;
            }

            public override string Name => "Slack";

            public override async Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken = default)
            {
                CheckSettingStore(Name, StoreName, CurrentSettingStore);
                var slack_u_token = CurrentSettingStore.GetSetting(SettingItemAPIToken);
                // This follows the same double-checked cache as the Teams provider, keyed by the
                // OAuth token alone, so each token's contacts are fetched at most once per 10
                // minutes.
                if (!_cache.TryGetValue(slack_u_token, out var contacts))
                {
                    await _cacheSemaphore.WaitAsync(cancellationToken);
                    try
                    {
                        if (!_cache.TryGetValue(slack_u_token, out contacts))
                        {
                            SlackAPI.SlackTaskClient slackClient = new SlackTaskClient(slack_u_token);

                            var allUsers =
                                await GetAPIRateLimiter().Enqueue(async () => await slackClient.GetUserListAsync());

                            // The user's real_name is used as the display name. Duplicates are
                            // collapsed with ContactUserComparer.
                            var users = allUsers.members.Select(p => new ContactUser { Id = p.id, Name = p.real_name })
                                .Distinct(new ContactUserComparer());

                            List<SlackAPI.Channel> allchannels = new List<SlackAPI.Channel>();

                            allchannels =
                                (await GetAPIRateLimiter().Enqueue(async () => await slackClient.GetChannelListAsync())).channels.ToList();

                            // Only channels that are not private are offered as organization
                            // contacts. Each is a root entry with no parent.
                            var channels = allchannels.Where(c => c.is_private == false).Select(p => new ContactOrganization { Id = p.id, Name = p.name, ParentId = null, Order = 0 });

                            contacts = new ChannelContacts { Organizations = channels.ToList(), Users = users.ToList(), Roles = new List<ContactRole>() };
                            _cache.Add(slack_u_token, contacts, TimeSpan.FromMinutes(10));
                        }
                    }
                    finally
                    {
                        _cacheSemaphore.Release();
                    }
                }
                return contacts;
            }

            public override async Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken = default)
            {
                if (message == null)
                {
                    throw new ArgumentNullException(nameof(message));
                }
                if (!(message is AppNotificationMessage))
                {
                    throw new InvalidOperationException("Invalid message type detect when sending message using Slack channel provider.");
                }
                var token = CurrentSettingStore.GetSetting(SettingItemAPIToken);
                var slackClient = new SlackTaskClient(token);
                var title = "*" + message.Subject + "*";
                string msgDetail = message.Body.Replace("\n", "<br>");
                // The message body may carry HTML anchors. The loop below rewrites each one into
                // plain URL text for Slack.
                var hasLink = msgDetail.Contains("<a href=");
                if (hasLink)
                {
                    msgDetail = msgDetail.Replace("<a href=", "<");
                    int left = msgDetail.IndexOf("<\"", 0);
                    // Each pass takes the first <"URL">text</a> span and replaces every copy of it
                    // with the URL between its quotes.
                    while (left >= 0)
                    {
                        int right = msgDetail.IndexOf("</a>", left) + "</a>".Length - 1;
                        string url = msgDetail.Substring(left + 2, msgDetail.IndexOf("\"", left + 2) - left - 2);
                        msgDetail = msgDetail.Replace(msgDetail.Substring(left, right - left + 1), url);
                        left = msgDetail.IndexOf("<\"", 0);
                    }
                }

                // The bold title, the body and a trailing newline are joined into one text post
                // shared by all recipients.
                var formatMessage = title + '\n' + msgDetail + '\n';

                foreach (var messageRec in message.Recipients)
                {
                    if (messageRec.AddressType.ToLower() == "user")
                    {
                        // Send to the single user
                        try
                        {
                            // A direct message needs a conversation id, so a conversation with the
                            // user is opened first and the message is posted to the id it returns.
                            var openConvResp = await GetAPIRateLimiter().Enqueue(async () => await slackClient.OpenConversationAsync(new string[] { messageRec.Address }));

                            var msgResp = await GetAPIRateLimiter().Enqueue(async () => await slackClient.PostMessageAsync(openConvResp.conversation.id, formatMessage));

                            // Slack reports API errors in the response instead of throwing. These
                            // are logged as warnings and delivery continues with the next
                            // recipient.
                            if (msgResp.error != null)
                            {
                                _logger?.LogWarning($"error:{msgResp.error}");
                            }
                        }
                        catch (SlackConnectionException error)
                        {
                            // An inactive account is logged and skipped. Any other connection
                            // error is rethrown and ends the send. The catch below is a sibling
                            // handler, so it does not see this rethrow.
                            if (error.Message == "account_inactive")
                            {
                                _logger?.LogWarning($"error:{error.Message}");
                            }
                            else
                                throw;
                        }
                        catch (Exception error)
                        {
                            _logger?.LogWarning($"error:{error.Message}");
                        }
                    }
                    else if (messageRec.AddressType.ToLower() == "organization")
                    {
                        // Send to the organization
                        var msgResp = await GetAPIRateLimiter().Enqueue(async () => await slackClient.PostMessageAsync(messageRec.Address, formatMessage));
                    }
                }
            }
            protected override IReadOnlyList<NotificationChannelSetting> GetAppSettings() => _defaultAppSettings;

            /// <summary>
            /// This limiter uses the same limits as the Teams provider, 40 calls a second and 1000
            /// a minute, but it is a separate instance, so the two providers do not share a budget.
            /// </summary>
            private TimeLimiter GetAPIRateLimiter()
            {
                if (_apiRateLimiter == null)
                {
                    var perMinConstraint = new CountByIntervalAwaitableConstraint(1000, TimeSpan.FromMinutes(1));
                    var perSecondsConstraint = new CountByIntervalAwaitableConstraint(40, TimeSpan.FromSeconds(1));
                    _apiRateLimiter = TimeLimiter.Compose(perSecondsConstraint, perMinConstraint);
                }

                return _apiRateLimiter;
            }
        }
    }
}
