/*
 * Carries the JSON reply of a send-message call. Newtonsoft fills it in
 * WeChat4WorkMessageRequests, matching lowercase keys such as errcode and errmsg to these
 * properties. The provider reports success only when ErrCode is 0. The Invalid fields hold ids
 * joined by '|', as in the sample.
 */
using System.Text.Json.Serialization;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    public class WeChat4WorkMessageResponse
    {
        //{
        //    "errcode": 0,
        //    "errmsg": "ok",
        //    "invaliduser": "userid1|userid2",   // 如果部分接收人无权限或不存在，发送仍然执行，但会返回无效的部分（即 invaliduser、invalidparty、invalidtag 至少有其一）
        //    "invalidparty": "partyid1|partyid2",
        //    "invalidtag": "tagid1|tagid2",
        //}

        public int ErrCode { get; set; }

        public string ErrMsg { get; set; }

        public string InvalidUser { get; set; }

        public string InvalidParty { get; set; }

        public string InvalidTag { get; set; }
    }
}
