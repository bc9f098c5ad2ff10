/*
 * Email sending method, SMTP or Google API, pinned to the values 0 and 1.
 */
namespace Grapecity.Enterprise.Server.Services.Messages.EmailService
{
    public enum EmailSenderType
    {
        SMTP = 0,

        GoogleAPI = 1,
    }
}
