using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RateLimiter;
using SlackAPI;
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Services.Message;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter;

/// <summary>
/// Default notification store channel provider factory.
/// </summary>
internal partial class DefaultNotificationChannelProviderFactory : INotificationChannelProviderFactory
{
#if SLACK_CONVERSATIONS_CLIENT // a second version of the Slack provider's SendNotificationAsync/GetContactsAsync; the fuller provider in DefaultNotificationChannelProviderFactory.cs is built
    private partial class SlackNotificationChannelProvider : BaseAppNotificationChannelProvider
    {
        public override async Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // Only AppNotificationMessage is accepted. Any other IMessage is rejected before
            // settings are read or a client is created.
            if (message is not Model.AppNotificationMessage)
            {
                throw new InvalidOperationException("Invalid message type detect when sending message using Slack channel provider.");
            }

            CheckSettingStore(Name, StoreName, CurrentSettingStore);
            var token = CurrentSettingStore.GetSetting(SettingItemAPIToken);
            var slackClient = new SlackAPI.SlackTaskClient(token);

            try
            {
                foreach (var channelId in message.Recipients.Select(recipient => recipient.Address))
                {
                    // Slack markup renders the subject in bold on its own line. For example,
                    // subject "Build" and body "done" become "*Build*\ndone".
                    var formatedMsg = $"*{message.Subject}*\n{message.Body}";
                    // Each post goes through the rate limiter and is awaited before the next
                    // recipient is handled.
                    var result = await GetAPIRateLimiter().Enqueue(async () =>
                    {
                        var response = await slackClient.PostMessageAsync(channelId, formatedMsg);
                        return response;
                    }, cancellationToken);

                    // Recipients are posted to one at a time. The first failure throws, so
                    // recipients already posted to keep their message and the rest are skipped.
                    if (!result.ok)
                    {
                        throw new InvalidOperationException(result.error);
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Send message failed.");
                // The exception is logged and then rethrown with its original stack, so callers
                // still see the failure.
                throw;
            }
        }

        public override async Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken)
        {
            CheckSettingStore(Name, StoreName, CurrentSettingStore);
            var token = CurrentSettingStore.GetSetting(SettingItemAPIToken);
            // The cache is checked once without the lock and again inside it, so concurrent
            // callers with a cold cache fetch the directory only once. Later callers reuse the
            // stored result.
            if (!_cache.TryGetValue(token ?? "", out var contacts))
            {
                await _cacheSemaphore.WaitAsync();
                try
                {
                    // This repeats the lookup after the semaphore is acquired, because another
                    // caller may have filled the entry while this one waited.
                    if (!_cache.TryGetValue(token ?? "", out contacts))
                    {
                        var client = new SlackAPI.SlackTaskClient(token);

                        var response1 = await GetAPIRateLimiter().Enqueue(async () =>
                        {
                            var response = await client.GetUserListAsync();
                            return response;
                        }, cancellationToken);
                        if (!response1.ok)
                        {
                            throw new InvalidOperationException($"Get user list failed: {response1.error}");
                        }

                        // Duplicate members are removed according to ContactUserComparer.
                        var allUsers = response1.members.Select(m => new ContactUser() { Id = m.id, Name = m.name }).Distinct(new ContactUserComparer());

                        var response2 = await GetAPIRateLimiter().Enqueue(async () =>
                        {
                            var response = await client.GetConversationsListAsync();
                            return response;
                        }, cancellationToken);
                        if (!response2.ok)
                        {
                            throw new InvalidOperationException($"Get channel failed: {response2.error}");
                        }
                        // Slack conversations become a flat list of organizations with Order 0 and
                        // no parent. Slack contacts have no roles, so the role list is empty.
                        var allOrganizations = response2.channels.Select(c => new ContactOrganization() { Id = c.id, Name = c.name, Order = 0, ParentId = null });

                        contacts = new ChannelContacts()
                        {
                            Organizations = allOrganizations.ToList(),
                            Users = allUsers.ToList(),
                            Roles = new List<ContactRole>(),
                        };

                        // Entries are keyed by API token, so each token has its own directory for
                        // ten minutes. A null token shares the same key as an empty one.
                        _cache.Add(token ?? "", contacts, TimeSpan.FromMinutes(10));
                    }
                }
                finally
                {
                    // The semaphore is released in finally, so a failed fetch does not block later
                    // callers.
                    _cacheSemaphore.Release();
                }
            }

            return contacts;
        }
    }
#endif
    
    
    private partial class WeChat4WorkNotificationChannelProvider : BaseAppNotificationChannelProvider
    {
        private TimeLimiter _apiRateLimiter;

        private readonly SemaphoreSlim _cacheSemaphore = new SemaphoreSlim(1, 1);
        private readonly ExpirationDictionary<string, ChannelContacts> _cache = new();
        private readonly List<NotificationChannelSetting> _defaultAppSettings =
            new()
            {
                new NotificationChannelSetting("CorpId", "CorpId", "", ChannelConfigurationValueType.String),
                new NotificationChannelSetting("Secret", "Secret", "", ChannelConfigurationValueType.String),
                new NotificationChannelSetting("AgentId", "AgentId", "", ChannelConfigurationValueType.String),
            };
        private readonly ILogger _logger;
        
        public WeChat4WorkNotificationChannelProvider(ILogger<WeChat4WorkNotificationChannelProvider> logger)
        {
            _logger = logger;
        }

        public override string Name => "WeChat4Work";

        public override async Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken)
        {
            CheckSettingStore(Name, StoreName, CurrentSettingStore);
            var s_appScret = CurrentSettingStore.GetSetting("Secret")!;
            var s_corpId = CurrentSettingStore.GetSetting("CorpId")!;
            var s_agentId = CurrentSettingStore.GetSetting("AgentId")!;
            //normalize combine key
            var combineKey = $"{s_agentId}:{s_appScret}:{s_corpId}";
            
            if (!_cache.TryGetValue(combineKey, out var contacts))
            {
                // Unlike the lookup itself, the wait for the lock can be cancelled.
                await _cacheSemaphore.WaitAsync(cancellationToken);
                try
                {
                    if (!_cache.TryGetValue(combineKey, out contacts))
                    {
                        (var allUsers, var allOrganizations, var allRoles) = await GetAllUsersRolesAndOrgsAsync(s_appScret, cancellationToken);

                        contacts = new ChannelContacts()
                        {
                            Organizations = allOrganizations.ToList(),
                            Users = allUsers.ToList(),
                            Roles = allRoles.ToList(),
                        };

                        _cache.Add(combineKey, contacts, TimeSpan.FromMinutes(10));
                    }
                }
                finally
                {
                    _cacheSemaphore.Release();
                }
            }

            return contacts;
        }

        public override async Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (message is not AppNotificationMessage)
            {
                throw new InvalidOperationException("Invalid message type detect when sending message using DingTalk channel provider.");
            }

            CheckSettingStore(Name, StoreName, CurrentSettingStore);
            var s_agentId = CurrentSettingStore.GetSetting("AgentId")!;
            var s_corpId = CurrentSettingStore.GetSetting("CorpId")!;
            var s_appScret = CurrentSettingStore.GetSetting("Secret")!;
            
            try
            {
                // The access token is obtained from the corp id and secret. The agent id is only
                // passed with the message.
                var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(DefaultHttpClient, s_corpId, s_appScret, cancellationToken);
                var sendMessageResp = await WeChat4WorkMessageRequests.SendMessageAsync(DefaultHttpClient, message as AppNotificationMessage, accessToken, s_agentId, cancellationToken);
                // A nonzero ErrCode means the send failed. The returned ErrMsg becomes the
                // exception text.
                if (sendMessageResp.ErrCode != 0)
                {
                    throw new InvalidOperationException(sendMessageResp.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Failed to send WeChat message");
                throw;
            }
        }
        
        /// <summary>
        /// The provider is configured through these three string settings, all empty by default.
        /// </summary>
        protected override IReadOnlyList<NotificationChannelSetting> GetAppSettings()
        {
            return _defaultAppSettings;
        }
        
        private async Task<(IEnumerable<ContactUser>, IEnumerable<ContactOrganization>, IEnumerable<ContactRole>)> GetAllUsersRolesAndOrgsAsync(string appSecret, CancellationToken cancellationToken)
        {
            IEnumerable<ContactUser> users = null;
            IEnumerable<ContactOrganization> depts = null;
            IEnumerable<ContactRole> roles = null;
            
            //Current app limitation
            var allAuthedScopes = await GetAppVisibleScopesAsync(cancellationToken);
            try
            {
                if (allAuthedScopes != null)
                {
                    CheckSettingStore(Name, StoreName, CurrentSettingStore);
                    var s_corpId = CurrentSettingStore.GetSetting("CorpId")!;
                    var accessToken = await WeChat4WorkAccessTokenMgr.GetAccessTokenAsync(DefaultHttpClient, s_corpId, appSecret, cancellationToken);

                    depts = await GetAllOrganizationsAsync(cancellationToken);
                    roles = await GetAllRolesAsync(cancellationToken);

                    var simpleUsers = new ConcurrentQueue<IEnumerable<WeChat4WorkSimpleUser>>();
                    var rateLimiter = GetAPIRateLimiter();
                    var emptyDeptIds = new ConcurrentQueue<string>();
                    // Departments are queried in parallel, but each request still goes through the
                    // shared rate limiter. The queues are filled concurrently, and both are read
                    // only after every iteration has finished.
                    await Parallel.ForEachAsync(depts.Select(p => p.Id), cancellationToken,
                        async (id, cancelToken) =>
                        {
                            await rateLimiter.Enqueue(async () =>
                            {
                                var deptUsers =
                                    await WeChat4WorkMessageRequests.GetDepartmentUsersAsync(DefaultHttpClient, accessToken, int.Parse(id), true, cancelToken);

                                // A department that returns null or no users is recorded, so that
                                // it can be dropped from the organization list afterwards.
                                if (deptUsers != null && deptUsers.Count() > 0)
                                {
                                    simpleUsers.Enqueue(deptUsers);
                                }
                                else
                                {
                                    emptyDeptIds.Enqueue(id);
                                }
                            }, cancelToken);
                        });

                    // This query is deferred. It is materialized when the caller calls ToList, and
                    // users appearing in several departments are collapsed by ContactUserComparer.
                    users = simpleUsers
                        .SelectMany((p) => p).Select((p) => new ContactUser() { Id = p.UserId, Name = p.Name })
                        .Distinct(new ContactUserComparer());
                    // Only departments that returned at least one user are kept.
                    depts = depts.Where(item => !emptyDeptIds.Contains(item.Id));
                    _logger?.LogDebug("Get all the users return: {@users}", users);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Get all the users failed.");
                throw;
            }

            // When no visible scopes are returned, each list falls back to an empty sequence.
            return (users ?? Enumerable.Empty<ContactUser>(), depts ?? Enumerable.Empty<ContactOrganization>(), roles ?? Enumerable.Empty<ContactRole>());
        }
    }
}
