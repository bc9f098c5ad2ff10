/*
 * Reply to a message send; the provider treats ErrCode zero as success.
 */
namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkMessageResponse
    {
        public int ErrCode { get; set; }

        public string ErrMsg { get; set; }

        public long Task_Id { get; set; }

        public string Request_Id { get; set; }
    }
}
