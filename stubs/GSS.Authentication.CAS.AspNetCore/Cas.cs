// Stand-in for the CAS client library (GSS.Authentication.CAS.Core/.AspNetCore, not served by NuGet):
// the members the identity service calls. Sign-in redirects to "<CasServerUrlBase>/login?service=...",
// the callback validates the returned ticket with the CAS server (1.0 "validate", 2.0
// "serviceValidate", 3.0 "p3/serviceValidate") and signs in the principal the server names.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GSS.Authentication.CAS.Validation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

namespace GSS.Authentication.CAS
{
    /// <summary>What the CAS server vouches for: the principal name and its attributes.</summary>
    public class Assertion
    {
        public Assertion(string principalName, IDictionary<string, StringValues> attributes = null)
        {
            PrincipalName = principalName;
            Attributes = attributes ?? new Dictionary<string, StringValues>();
        }

        public string PrincipalName { get; }

        public IDictionary<string, StringValues> Attributes { get; }
    }

    /// <summary>CAS settings shared by the handler and the validators.</summary>
    public interface ICasOptions
    {
        string CasServerUrlBase { get; }
    }
}

namespace GSS.Authentication.CAS.Validation
{
    /// <summary>Checks a service ticket with the CAS server.</summary>
    public interface IServiceTicketValidator
    {
        Task<Assertion> ValidateAsync(string ticket, string service, CancellationToken cancellationToken);
    }

    /// <summary>Base of the validators: one GET to the CAS server with ticket and service.</summary>
    public abstract class ServiceTicketValidatorBase : IServiceTicketValidator
    {
        private readonly ICasOptions _options;
        private readonly HttpClient _httpClient;

        protected ServiceTicketValidatorBase(ICasOptions options, HttpClient httpClient = null)
        {
            _options = options;
            _httpClient = httpClient ?? new HttpClient();
        }

        protected abstract string ValidationPath { get; }

        public async Task<Assertion> ValidateAsync(string ticket, string service, CancellationToken cancellationToken)
        {
            var url = QueryHelpers.AddQueryString(
                _options.CasServerUrlBase.TrimEnd('/') + "/" + ValidationPath,
                new Dictionary<string, string> { ["service"] = service, ["ticket"] = ticket });
            using var response = await _httpClient.GetAsync(url, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            return BuildAssertion(body);
        }

        protected abstract Assertion BuildAssertion(string responseBody);
    }

    /// <summary>CAS 1.0: "validate" answers "yes\nuser" or "no".</summary>
    public class Cas10ServiceTicketValidator : ServiceTicketValidatorBase
    {
        public Cas10ServiceTicketValidator(ICasOptions options, HttpClient httpClient = null) : base(options, httpClient)
        {
        }

        protected override string ValidationPath => "validate";

        protected override Assertion BuildAssertion(string responseBody)
        {
            var lines = responseBody.Split('\n').Select(l => l.Trim()).ToArray();
            return lines.Length >= 2 && lines[0] == "yes" && lines[1].Length > 0 ? new Assertion(lines[1]) : null;
        }
    }

    /// <summary>CAS 2.0: "serviceValidate" answers an XML serviceResponse.</summary>
    public class Cas20ServiceTicketValidator : ServiceTicketValidatorBase
    {
        private static readonly XNamespace Ns = "http://www.yale.edu/tp/cas";

        public Cas20ServiceTicketValidator(ICasOptions options, HttpClient httpClient = null) : base(options, httpClient)
        {
        }

        protected override string ValidationPath => "serviceValidate";

        protected override Assertion BuildAssertion(string responseBody)
        {
            var success = XDocument.Parse(responseBody).Root?.Element(Ns + "authenticationSuccess");
            var user = success?.Element(Ns + "user")?.Value;
            if (string.IsNullOrEmpty(user))
            {
                return null;
            }

            var attributes = success.Element(Ns + "attributes")?.Elements()
                .GroupBy(e => e.Name.LocalName)
                .ToDictionary(g => g.Key, g => new StringValues(g.Select(e => e.Value).ToArray()));
            return new Assertion(user, attributes);
        }
    }

    /// <summary>CAS 3.0: as 2.0 with attributes, at "p3/serviceValidate".</summary>
    public class Cas30ServiceTicketValidator : Cas20ServiceTicketValidator
    {
        public Cas30ServiceTicketValidator(ICasOptions options, HttpClient httpClient = null) : base(options, httpClient)
        {
        }

        protected override string ValidationPath => "p3/serviceValidate";
    }
}

namespace GSS.Authentication.CAS.AspNetCore
{
    /// <summary>Options of the CAS handler.</summary>
    public class CasAuthenticationOptions : RemoteAuthenticationOptions, ICasOptions
    {
        public CasAuthenticationOptions()
        {
            CallbackPath = "/signin-cas";
            Events = new CasEvents();
        }

        public string CasServerUrlBase { get; set; }

        /// <summary>Protects the state sent round through the CAS server.</summary>
        public ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }

        /// <summary>Validator of returned tickets; CAS 3.0 when none is set.</summary>
        public IServiceTicketValidator ServiceTicketValidator { get; set; }

        public new CasEvents Events
        {
            get => (CasEvents)base.Events;
            set => base.Events = value;
        }
    }

    /// <summary>Events of the CAS handler.</summary>
    public class CasEvents : RemoteAuthenticationEvents
    {
        public System.Func<CasCreatingTicketContext, Task> OnCreatingTicket { get; set; } = context => Task.CompletedTask;

        public virtual Task CreatingTicket(CasCreatingTicketContext context) => OnCreatingTicket(context);
    }

    /// <summary>Raised after a ticket is validated, before the sign-in ticket is made.</summary>
    public class CasCreatingTicketContext : ResultContext<CasAuthenticationOptions>
    {
        public CasCreatingTicketContext(HttpContext context, AuthenticationScheme scheme, CasAuthenticationOptions options,
            ClaimsPrincipal principal, AuthenticationProperties properties, Assertion assertion)
            : base(context, scheme, options)
        {
            Principal = principal;
            Properties = properties;
            Assertion = assertion;
        }

        public Assertion Assertion { get; }

        public ClaimsIdentity Identity => Principal?.Identity as ClaimsIdentity;
    }

    /// <summary>Signs in through a CAS server.</summary>
    public class CasAuthenticationHandler : RemoteAuthenticationHandler<CasAuthenticationOptions>
    {
        public CasAuthenticationHandler(IOptionsMonitor<CasAuthenticationOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected new CasEvents Events
        {
            get => (CasEvents)base.Events;
            set => base.Events = value;
        }

        protected override Task InitializeHandlerAsync()
        {
            Options.StateDataFormat ??= new PropertiesDataFormat(
                (Options.DataProtectionProvider ?? Context.RequestServices.GetRequiredService<IDataProtectionProvider>())
                .CreateProtector(typeof(CasAuthenticationHandler).FullName, Scheme.Name));
            return base.InitializeHandlerAsync();
        }

        private string ServiceUrl(string state) => BuildRedirectUri(Options.CallbackPath) + QueryString.Create("state", state);

        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            if (string.IsNullOrEmpty(properties.RedirectUri))
            {
                properties.RedirectUri = OriginalPathBase + OriginalPath + Request.QueryString;
            }

            GenerateCorrelationId(properties);
            var state = Options.StateDataFormat.Protect(properties);
            var loginUrl = QueryHelpers.AddQueryString(Options.CasServerUrlBase.TrimEnd('/') + "/login", "service", ServiceUrl(state));
            Response.Redirect(loginUrl);
            return Task.CompletedTask;
        }

        protected override async Task<HandleRequestResult> HandleRemoteAuthenticateAsync()
        {
            var state = Request.Query["state"].ToString();
            var properties = Options.StateDataFormat.Unprotect(state);
            if (properties == null)
            {
                return HandleRequestResult.Fail("The state was missing or invalid.");
            }

            if (!ValidateCorrelationId(properties))
            {
                return HandleRequestResult.Fail("Correlation failed.", properties);
            }

            var ticket = Request.Query["ticket"].ToString();
            if (string.IsNullOrEmpty(ticket))
            {
                return HandleRequestResult.Fail("Missing CAS ticket.", properties);
            }

            var validator = Options.ServiceTicketValidator ?? new Cas30ServiceTicketValidator(Options, Options.Backchannel);
            var assertion = await validator.ValidateAsync(ticket, ServiceUrl(state), Context.RequestAborted);
            if (assertion == null)
            {
                return HandleRequestResult.Fail($"Failed to validate ticket '{ticket}'.", properties);
            }

            var identity = new ClaimsIdentity(ClaimsIssuer);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, assertion.PrincipalName, ClaimValueTypes.String, ClaimsIssuer));
            if (Options.SaveTokens)
            {
                properties.StoreTokens(new[] { new AuthenticationToken { Name = "service_ticket", Value = ticket } });
            }

            var context = new CasCreatingTicketContext(Context, Scheme, Options, new ClaimsPrincipal(identity), properties, assertion);
            await Events.CreatingTicket(context);
            return HandleRequestResult.Success(new AuthenticationTicket(context.Principal, context.Properties, Scheme.Name));
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    using GSS.Authentication.CAS.AspNetCore;

    /// <summary>Registration of the CAS handler.</summary>
    public static class CasExtensions
    {
        public static AuthenticationBuilder AddCAS(this AuthenticationBuilder builder, string authenticationScheme, System.Action<CasAuthenticationOptions> configureOptions)
        {
            return builder.AddRemoteScheme<CasAuthenticationOptions, CasAuthenticationHandler>(authenticationScheme, "CAS", configureOptions);
        }

        public static AuthenticationBuilder AddCAS(this AuthenticationBuilder builder, System.Action<CasAuthenticationOptions> configureOptions)
        {
            return builder.AddCAS("CAS", configureOptions);
        }
    }
}
