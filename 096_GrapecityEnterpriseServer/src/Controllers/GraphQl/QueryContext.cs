/*
 * Gives GraphQL resolvers one per-query context: the caller's identity, the request's storage
 * session, the HTTP request, a logger and the service provider. Resolvers reach it through the
 * field context and read these values from it. The execute session is resolved from the provider
 * on first use and then kept. A resolver that needs a session of its own can open a separate one
 * for the same user.
 */
using Grapecity.Enterprise.Server.GraphQL;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    class QueryContext : IQueryContext
    {
        private readonly IServiceProvider _serviceProvider;
        private IExecuteSession _ExecuteSession;

        public QueryContext(IServiceProvider serviceProvider, IStorageSession session, ClaimsPrincipal user, HttpContext httpContext, Microsoft.Extensions.Logging.ILogger logger)
        {
            User = user;
            // Only the storage session is checked for null here; the other arguments are stored as
            // given.
            StorageSession = session ?? throw new ArgumentNullException(nameof(session));
            _serviceProvider = serviceProvider;
            HttpContext = httpContext;
            Logger = logger;
        }

        public IStorageSession StorageSession { get; }

        /// <summary>
        /// Opens a new session from the factory on every call, for the same current user as
        /// StorageSession, rather than handing back the shared one.
        /// </summary>
        public IStorageSession GetStorageSession()
        {
            var fac = _serviceProvider.GetRequiredService<IStorageSessionFactory>();
            return fac.OpenSession(StorageSession.CurrentUser);
        }

        ///<inheritdoc/>
        public IExecuteSession ExecuteSession
        {
            get
            {
                //create on first access
                if (_ExecuteSession == null)
                {
                    // Later reads return this cached instance instead of asking the provider
                    // again.
                    _ExecuteSession = _serviceProvider.GetRequiredService<IExecuteSession>();
                }
                return _ExecuteSession;
            }
        }

        public ClaimsPrincipal User { get; }

        public IServiceProvider Services => _serviceProvider;

        public bool IsMobileRequest
        {
            get
            {
                // Reads the header through IHttpContextAccessor from services, not through the
                // HttpContext property, and gives false when no accessor is registered.
                var accessor = this.Services.GetService<IHttpContextAccessor>();
                if (accessor != null)
                {
                    // With no "RequestDevice" header, FirstOrDefault yields a default pair whose
                    // empty value is not equal to "Mobile", so the result is false.
                    var request = accessor.HttpContext.Request.Headers.FirstOrDefault(s => s.Key == "RequestDevice");
                    return request.Value == "Mobile";
                }
                return false;
            }
        }

        public HttpContext HttpContext { get; }

        public Microsoft.Extensions.Logging.ILogger Logger { get; }
    }

}
