// Stand-in for the Gmail API client (Google.Apis.Gmail.v1, not served by NuGet): the members the
// identity service calls to send a mail, built on the served Google.Apis request machinery.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Gmail.v1
{
    /// <summary>Gmail API v1 service.</summary>
    public class GmailService : BaseClientService
    {
        public GmailService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource(this);
        }

        public override IList<string> Features => new string[0];

        public override string Name => "gmail";

        public override string BaseUri => "https://gmail.googleapis.com/";

        public override string BasePath => "";

        public override string BatchUri => "https://gmail.googleapis.com/batch";

        public override string BatchPath => "batch";

        public virtual UsersResource Users { get; }

        /// <summary>OAuth scopes of the Gmail API.</summary>
        public class Scope
        {
            /// <summary>Send email on your behalf.</summary>
            public static string GmailSend = "https://www.googleapis.com/auth/gmail.send";
        }
    }

    /// <summary>The "users" collection.</summary>
    public class UsersResource
    {
        public UsersResource(IClientService service)
        {
            Messages = new MessagesResource(service);
        }

        public virtual MessagesResource Messages { get; }

        /// <summary>The "messages" collection.</summary>
        public class MessagesResource
        {
            private readonly IClientService _service;

            public MessagesResource(IClientService service)
            {
                _service = service;
            }

            /// <summary>Sends the message to the recipients in its headers.</summary>
            public virtual SendRequest Send(Message body, string userId)
            {
                return new SendRequest(_service, body, userId);
            }

            /// <summary>POST gmail/v1/users/{userId}/messages/send</summary>
            public class SendRequest : ClientServiceRequest<Message>
            {
                private readonly Message _body;

                public SendRequest(IClientService service, Message body, string userId) : base(service)
                {
                    UserId = userId;
                    _body = body;
                    InitParameters();
                }

                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; private set; }

                protected override object GetBody() => _body;

                public override string MethodName => "send";

                public override string HttpMethod => "POST";

                public override string RestPath => "gmail/v1/users/{userId}/messages/send";

                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("userId", new Parameter
                    {
                        Name = "userId",
                        IsRequired = true,
                        ParameterType = "path",
                    });
                }
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    /// <summary>An email message; only the raw RFC 2822 form is sent.</summary>
    public class Message : IDirectResponseSchema
    {
        /// <summary>The whole message, base64url encoded.</summary>
        [Newtonsoft.Json.JsonProperty("raw")]
        public virtual string Raw { get; set; }

        public virtual string ETag { get; set; }
    }
}
