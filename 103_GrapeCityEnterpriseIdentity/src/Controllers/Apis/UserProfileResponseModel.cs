/*
 * Adds a string Id to the members inherited from UserProfileRequestModel.
 */
namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class UserProfileResponseModel : UserProfileRequestModel
    {
        public string Id { get; set; }
    }
}
