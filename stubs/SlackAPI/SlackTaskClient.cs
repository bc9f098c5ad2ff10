// Stand-in for the SlackAPI package (not served): the Slack Web API methods the server's Slack
// notification channel calls (users.list, conversations.list, conversations.open,
// chat.postMessage), posted with the user OAuth token to https://slack.com/api/ or to the address
// in the SLACK_API_BASE_URL environment variable.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SlackAPI
{
    public class SlackTaskClient
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _token;
        private readonly string _baseUrl;

        public SlackTaskClient(string token)
        {
            _token = token;
            var configured = Environment.GetEnvironmentVariable("SLACK_API_BASE_URL");
            _baseUrl = string.IsNullOrEmpty(configured) ? "https://slack.com/api/" : configured.TrimEnd('/') + "/";
        }

        public Task<UserListResponse> GetUserListAsync()
        {
            return CallAsync<UserListResponse>("users.list", new Dictionary<string, string>());
        }

        public Task<ChannelListResponse> GetChannelListAsync()
        {
            return CallAsync<ChannelListResponse>("conversations.list", new Dictionary<string, string>());
        }

        public Task<ConversationsOpenResponse> OpenConversationAsync(string[] users)
        {
            return CallAsync<ConversationsOpenResponse>("conversations.open", new Dictionary<string, string> { { "users", string.Join(",", users) } });
        }

        public Task<PostMessageResponse> PostMessageAsync(string channelId, string text)
        {
            return CallAsync<PostMessageResponse>("chat.postMessage", new Dictionary<string, string> { { "channel", channelId }, { "text", text } });
        }

        private async Task<T> CallAsync<T>(string method, Dictionary<string, string> parameters) where T : Response
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, _baseUrl + method)
            {
                Content = new FormUrlEncodedContent(parameters)
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            HttpResponseMessage response;
            try
            {
                response = await Http.SendAsync(request);
            }
            catch (HttpRequestException e)
            {
                throw new SlackConnectionException(e.Message, e);
            }
            using (response)
            {
                var body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new SlackConnectionException($"{(int)response.StatusCode} {response.ReasonPhrase}", null);
                }
                var result = JsonConvert.DeserializeObject<T>(body);
                if (result != null && !result.ok && result.error == "account_inactive")
                {
                    throw new SlackConnectionException(result.error, null);
                }
                return result;
            }
        }
    }

    public class Response
    {
        public bool ok { get; set; }
        public string error { get; set; }
    }

    public class User
    {
        public string id { get; set; }
        public string name { get; set; }
        public string real_name { get; set; }
    }

    public class Channel
    {
        public string id { get; set; }
        public string name { get; set; }
        public bool is_private { get; set; }
    }

    public class Conversation
    {
        public string id { get; set; }
    }

    public class UserListResponse : Response
    {
        public User[] members { get; set; } = Array.Empty<User>();
    }

    public class ChannelListResponse : Response
    {
        public Channel[] channels { get; set; } = Array.Empty<Channel>();
    }

    public class ConversationsOpenResponse : Response
    {
        public Conversation conversation { get; set; }
    }

    public class PostMessageResponse : Response
    {
    }

    public class SlackConnectionException : Exception
    {
        public SlackConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
