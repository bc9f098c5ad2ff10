/*
 * Plain mutable holder for a DingTalk user's nick, OpenId, DingId and UnionId, with no validation.
 */
namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class DingTalkSimpleUserInfo
    {
        public string Nick { get; set; }

        public string OpenId { get; set; }

        public string DingId { get; set; }

        public string UnionId { get; set; }
    }
}
