/*
 * Turns an ExternalMessage into the JSON body of the platform's message-send call and posts it.
 * SendMessageAsync builds the URL with the access token as a query parameter, gets the body from
 * BuildMessageBody, and returns the parsed reply. BuildMessageBody fills in the recipients and
 * then merges in either the text-card payload or the plain-text payload.
 */
using Microsoft.AspNetCore.WebUtilities;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public static class WeChat4WorkMessageRequests
    {
        private const string DefaultMediaType = "application/json";
        /// <summary>
        /// Button label placed on every text-card message.
        /// </summary>
        private const string DefaultBtnTxt = "点击查看详情";
        private const string AllUsers = "@all";

        /// <summary>
        /// Joins recipient ids into the single string the API expects in each recipient field.
        /// </summary>
        private const char RecipientsSeparater = '|';

        // text: https://developer.work.weixin.qq.com/document/path/90236#%E6%96%87%E6%9C%AC%E6%B6%88%E6%81%AF
        private const string MsgTypeText = "text";

        // textcard: https://developer.work.weixin.qq.com/document/path/90236#%E6%96%87%E6%9C%AC%E5%8D%A1%E7%89%87%E6%B6%88%E6%81%AF
        private const string MsgTypeTextCard = "textcard";

        private static object BuildTextMessage(ExternalMessage msg)
        {
            return new
            {
                msgtype = MsgTypeText,
                text = new
                {
                    content = msg.Content
                }
            };
        }

        private static object BuildTextCardMessage(ExternalMessage msg)
        {
            return new
            {
                msgtype = MsgTypeTextCard,
                textcard = new
                {
                    title = msg.Subject,
                    description = msg.Content,
                    url = msg.Url,
                    btntxt = DefaultBtnTxt
                }
            };
        }

        private static string BuildMessageBody(ExternalMessage msg, string agentId)
        {
            // Base fields of every request. The agent id is sent as given, and safe and
            // enable_duplicate_check are both sent as 0.
            var target = new
            {
                agentid = agentId,
                safe = 0,
                enable_duplicate_check = 0,
            };

            // https://developer.work.weixin.qq.com/document/path/90236
            JObject objBody = JObject.FromObject(target);

            // Sending to all users writes touser as "@all" and ignores the user, organization and
            // role lists entirely.
            if (msg.Recipients.AllUsers)
            {
                objBody["touser"] = AllUsers;
            }
            else
            {
                // Each non-empty list fills its own field, and an empty or null list leaves its
                // field out. For example, users [u1, u2] plus organizations [3] gives touser
                // "u1|u2" and toparty "3".
                if (msg.Recipients.Users != null && msg.Recipients.Users.Any())
                {
                    objBody["touser"] = string.Join(RecipientsSeparater, msg.Recipients.Users);
                }
                if (msg.Recipients.Organizations != null && msg.Recipients.Organizations.Any())
                {
                    objBody["toparty"] = string.Join(RecipientsSeparater, msg.Recipients.Organizations);
                }
                if (msg.Recipients.Roles != null && msg.Recipients.Roles.Any())
                {
                    objBody["totag"] = string.Join(RecipientsSeparater, msg.Recipients.Roles);
                }
            }

            // A non-empty Url selects the text card, where Subject becomes the title and Content
            // the description. Otherwise only Content is sent as plain text. Merge adds msgtype
            // and the payload object beside the recipient keys; the key names differ, so nothing
            // is overwritten.
            if (!string.IsNullOrEmpty(msg.Url))
            {
                object textCardMsg = BuildTextCardMessage(msg);
                objBody.Merge(JObject.FromObject(textCardMsg));
            }
            else
            {
                object textMsg = BuildTextMessage(msg);
                objBody.Merge(JObject.FromObject(textMsg));
            }

            return objBody.ToString();
        }

        public static async Task<WeChat4WorkMessageResponse> SendMessageAsync(HttpClient httpClient, ExternalMessage msg, string accessToken, string agentId)
        {
            var url = QueryHelpers.AddQueryString(WeChat4WorkHttpClients.ApiBaseAddress + "/cgi-bin/message/send", "access_token", accessToken);

            // The using declarations dispose the request and the response when the method returns.
            using var reqMsg = new HttpRequestMessage(HttpMethod.Post, url);
            var msgBody = BuildMessageBody(msg, agentId);
            reqMsg.Content = new StringContent(msgBody, Encoding.UTF8, DefaultMediaType);

            using var resp = await httpClient.SendAsync(reqMsg);
            // The body is read before the status check so that a failure message can include what
            // the server returned.
            var respBody = await resp.Content.ReadAsStringAsync();

            if (!resp.IsSuccessStatusCode)
            {
                var errMsg = $"Send message failed, status code: {resp.StatusCode}, content: {respBody}";
                throw new HttpRequestException(errMsg);
            }

            // Newtonsoft matches property names case-insensitively, so "errcode" fills ErrCode. An
            // errcode other than 0 is not treated as an error here; the caller decides success
            // from ErrCode.
            WeChat4WorkMessageResponse respObj = JsonConvert.DeserializeObject<WeChat4WorkMessageResponse>(respBody);
            return respObj;
        }
    }
}
