using System;

namespace Grapecity.Enterprise.Server.Services.Messages
{
    /// <summary>
    /// A message sender could not send a message (settings missing or invalid, no recipients, the
    /// mail server or messaging API refused it).
    /// </summary>
    public class MessageSendingException : Exception
    {
        public MessageSendingException(string message) : base(message)
        {
        }

        public MessageSendingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
