/*
 * Builds and posts DingTalk work-notification messages. The body carries the agent id, a text or
 * link payload, and either the send-to-all flag or comma-separated user and department id lists.
 * SendMessageAsync posts it with the access token as a query parameter and turns the JSON reply
 * into a DingTalkMessageResponse.
 */
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public static class DingTalkMessageRequests
    {
        private const string DefaultMediaType = "application/json";
        private const string DefaultPicUrl = "@dftPicUrl";
        private const char RecipientsSeparater = ',';

        private static object BuildTextMessage(ExternalMessage msg)
        {
            return new
            {
                msgtype = "text",
                text = new { content = msg.Content }
            };
        }

        private static object BuildLinkMessage(ExternalMessage msg)
        {
            return new
            {
                msgtype = "link",
                link = new
                {
                    messageUrl = msg.Url,
                    picUrl = DefaultPicUrl,
                    title = msg.Subject,
                    text = msg.Content
                }
            };
        }

        /// <summary>
        /// Picks a link message when Url is non-empty and plain text otherwise. Recipients become
        /// everyone when AllUsers is set or the organization list holds the id "1", and then no id
        /// lists are written. Otherwise each non-empty list is de-duplicated and comma-joined, so
        /// users [a, b, a] become userid_list "a,b". An empty or null list adds no key.
        /// </summary>
        private static string BuildMessageBody(ExternalMessage msg, string agentId)
        {
            bool uf = msg.Recipients.Organizations is not null && msg.Recipients.Organizations.Any(o => o == "1");
            bool toAll = msg.Recipients.AllUsers || uf;
            var body = new
            {
                agent_id = agentId,
                to_all_user = toAll,
                msg = string.IsNullOrEmpty(msg.Url) ? BuildTextMessage(msg) : BuildLinkMessage(msg)
            };

            // A JObject is used here so the id-list keys can be added only when they are needed.
            var jo = JObject.FromObject(body);
            if (!toAll)
            {
                if (msg.Recipients.Users is not null && msg.Recipients.Users.Any())
                    jo["userid_list"] = string.Join(RecipientsSeparater, msg.Recipients.Users.Distinct());

                if (msg.Recipients.Organizations is not null && msg.Recipients.Organizations.Any())
                    jo["dept_id_list"] = string.Join(RecipientsSeparater, msg.Recipients.Organizations.Distinct());
            }

            return jo.ToString();
        }

        public static async Task<DingTalkMessageResponse> SendMessageAsync(HttpClient httpClient, ExternalMessage msg, string accessToken, string agentId)
        {
            var url = QueryHelpers.AddQueryString(DingTalkHttpClients.ApiBaseAddress + "/topapi/message/corpconversation/asyncsend_v2",
                new Dictionary<string, string?>
                {
                    ["access_token"] = accessToken
                });
            using var reqMsg = new HttpRequestMessage(HttpMethod.Post, url);
            var body = BuildMessageBody(msg, agentId);
            reqMsg.Content = new StringContent(body, Encoding.UTF8, DefaultMediaType);
            using var resp = await httpClient.SendAsync(reqMsg);
            string respBody = await resp.Content.ReadAsStringAsync();
            // A non-success status throws with the reply body in the message. A success status can
            // still carry a non-zero errcode, which the caller reads from the returned object.
            if (!resp.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Send message failed, status code: {resp.StatusCode}, content: {respBody}");
            }

            var sendMsgResponse = JsonConvert.DeserializeObject<DingTalkMessageResponse>(respBody);

            return sendMsgResponse;
        }
    }
}
