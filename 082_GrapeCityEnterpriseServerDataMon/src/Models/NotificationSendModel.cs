using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// One message for one notification channel, as the server's notification endpoint takes it.
    /// </summary>
    public class NotificationSendModel
    {
        public string Subject { get; set; }
        public string Channel { get; set; }
        public string Content { get; set; }
        public List<NotificationContactModel> Contacts { get; set; }
    }

    public class NotificationContactModel
    {
        public string Address { get; set; }
        public string DisplayName { get; set; }
        public string AddressType { get; set; }
    }
}
