/*
 * Holds a token record found by an indexed key, along with the cookie lifetime and creation time.
 */
using System;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    public class AuthToken
    {
        [Index(true)]
        public string AuthTokenKey { get; set; }

        public string Token { get; set; }

        public int CookieLifetime { get; set; }
        
        public DateTime Created { get; set; }
    }
}
