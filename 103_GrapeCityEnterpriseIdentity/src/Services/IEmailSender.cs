/*
 * Sends a prepared System.Net.Mail MailMessage asynchronously.
 */
using System.Net.Mail;
using System.Threading.Tasks;
namespace GrapeCity.Enterprise.Identity.Services
{
    public interface IEmailSender
    {
        Task SendEmailAsync(MailMessage msg);
    }
}
