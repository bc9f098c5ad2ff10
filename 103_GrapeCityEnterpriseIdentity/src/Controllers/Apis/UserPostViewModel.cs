using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    /// <summary>
    /// A user posted to the admin API, with the organisation that manages it.
    /// </summary>
    public class UserPostViewModel : UserViewModel
    {
        public string ManagerId { get; set; }

        public new UserViewModel ToUserModel()
        {
            return new UserViewModel
            {
                Id = Id,
                Username = Username?.Trim(),
                FirstName = FirstName,
                LastName = LastName,
                FullName = FullName,
                Email = Email?.Trim(),
                Mobile = Mobile,
                Password = Password,
                Provider = Provider,
                Enabled = Enabled,
                TenantId = TenantId,
                OrganizationIdPath = OrganizationIdPath,
                Roles = Roles,
                CustomizePropertyInfo = CustomizePropertyInfo
            };
        }
    }

    /// <summary>
    /// A user's own password change.
    /// </summary>
    public class ChangePasswordModel
    {
        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        public string NewPasswordConfirm { get; set; }
    }
}
