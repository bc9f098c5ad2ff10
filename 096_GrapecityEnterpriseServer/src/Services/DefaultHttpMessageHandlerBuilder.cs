using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Extensions.Http;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// The plain handler builder (Microsoft.Extensions.Http's own DefaultHttpMessageHandlerBuilder is
    /// internal in current versions): the primary handler wrapped by the additional handlers in
    /// order. ServicesExtensions.ChangeDefaultHttpMessageHandlerBuilder registers it with a primary
    /// handler that does not follow redirects.
    /// </summary>
    internal sealed class DefaultHttpMessageHandlerBuilder : HttpMessageHandlerBuilder
    {
        private string _name;

        public override string Name
        {
            get => _name;
            set => _name = value ?? throw new ArgumentNullException(nameof(value));
        }

        public override HttpMessageHandler PrimaryHandler { get; set; } = new HttpClientHandler();

        public override IList<DelegatingHandler> AdditionalHandlers { get; } = new List<DelegatingHandler>();

        public override HttpMessageHandler Build()
        {
            if (PrimaryHandler == null)
            {
                throw new InvalidOperationException("PrimaryHandler must not be null.");
            }
            return CreateHandlerPipeline(PrimaryHandler, AdditionalHandlers);
        }
    }
}
