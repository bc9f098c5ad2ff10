using Microsoft.Extensions.Hosting;
using System;
using System.IO;
using System.Net;

namespace GrapeCity.Enterprise.Identity.Services
{
    /// <summary>
    /// This service provides the security token checking services for password resetting.
    /// Since the user cannot login, so the Authorization cannot apply in the API. 
    /// We use this token to ensure the validity of the password reset request.
    /// </summary>
    public class PasswordResettingSecurityTokenService : IPasswordResettingSecurityTokenService
    {
        /// <summary>
        /// A new token is made on each start, so tokens from earlier runs stop matching.
        /// </summary>
        private readonly string _token = Guid.NewGuid().ToString();
        private readonly string _tokenFile = "security-token";

        public PasswordResettingSecurityTokenService(IHostEnvironment env)
        {
            var fullPath = Path.Combine(env.ContentRootPath, _tokenFile);
            // The token is written to the content root so someone with access to the server files
            // can read it and prove a reset request; the file is overwritten on every start.
            File.WriteAllText(fullPath, _token);
        }

        public bool CheckToken(string token)
        {
            // The comparison is ordinal and case-sensitive.
            return !string.IsNullOrEmpty(token) && token.Equals(_token);
        }
    }


}
