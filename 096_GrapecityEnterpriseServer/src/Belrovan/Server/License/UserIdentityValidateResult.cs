/*
 * Outcome of a session identity check; Valid has value 0, so the enum's default is Valid.
 */
namespace Belrovan.Server.License
{
    public enum UserIdentityValidateResult
    {
        Valid = 0, Expired = 1, Banned = 2
    }
}
