using System;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace GrapeCity.Enterprise.Identity.Extensions
{
    public static class MailMessageExtensions
    {
        /// <summary>
        /// The message in its RFC 822 form, as the SMTP client would send it (written through a
        /// pickup directory, since the framework has no other public way).
        /// </summary>
        public static MemoryStream RawMessage(this MailMessage message)
        {
            var folder = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var client = new SmtpClient
                {
                    DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory,
                    PickupDirectoryLocation = folder
                })
                {
                    client.Send(message);
                }

                var file = Directory.GetFiles(folder, "*.eml").Single();
                return new MemoryStream(File.ReadAllBytes(file));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
