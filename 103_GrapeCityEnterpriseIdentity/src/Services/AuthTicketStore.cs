/*
 * Keeps ASP.NET Core cookie authentication tickets on the server by serializing each one with
 * TicketSerializer into a Base64 string held in an ITmpDataStore, with a lifetime taken from the
 * ticket's expiry. StoreAsync keys the entry by the ticket's "session_id" property and returns
 * that key; RetrieveAsync, RenewAsync and RemoveAsync then take the same key.
 */
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Services
{
    public class AuthTicketStore : ITicketStore
    {
        /// <summary>
        /// Property item whose value becomes the store key; tickets without it are not stored.
        /// </summary>
        public const string SessionId = "session_id";
        public const string CASTicketName = ".Token.service_ticket";
        public const string SessionState = ".sessionState";
        public const string ExternalSessionId = "w.ext_session_id";

        private readonly ITmpDataStore _store;
        public AuthTicketStore(ITmpDataStore store)
        {
            _store = store;
        }

        public Task RemoveAsync(string key)
        {
            return _store.DeleteAsync(key);
        }

        public async Task RenewAsync(string key, AuthenticationTicket ticket)
        {
            DateTime utcNow = DateTime.UtcNow;
            TimeSpan span;
            if( ticket.Properties == null || !ticket.Properties.ExpiresUtc.HasValue )
            {
                // With no expiry set, the entry lives 14 days.
                span = TimeSpan.FromDays( 14 );
            }
            else
            {
                // An expiry two hours ahead gives a two-hour span; a past expiry gives a negative
                // span, which is passed to the store unchanged.
                span = ticket.Properties.ExpiresUtc.Value - utcNow;
            }
            var base64 = Convert.ToBase64String( TicketSerializer.Default.Serialize( ticket ) );

            await _store.AddOrUpdateAsync( key, base64, span );
        }

        public async Task<AuthenticationTicket> RetrieveAsync(string key)
        {
            var base64 = await _store.GetAsync<string>( key );

            // A null, empty or whitespace value yields null instead of a ticket.
            if( !string.IsNullOrWhiteSpace( base64 ) )
            {
                return TicketSerializer.Default.Deserialize( Convert.FromBase64String( base64 ) );
            }
            return null;
        }

        public async Task<string> StoreAsync(AuthenticationTicket ticket)
        {
            // When no item matches, FirstOrDefault returns a default pair, so its Value is null.
            var sessionId = ticket?.Properties?.Items?.FirstOrDefault( p => p.Key == SessionId ).Value;
            if( !string.IsNullOrEmpty( sessionId ) )
            {
                DateTime utcNow = DateTime.UtcNow;
                TimeSpan span = ticket.Properties.ExpiresUtc.HasValue ? ticket.Properties.ExpiresUtc.Value - utcNow : TimeSpan.FromDays( 14 );
                var base64 = Convert.ToBase64String( TicketSerializer.Default.Serialize( ticket ) );
                await _store.AddOrUpdateAsync( sessionId, base64, span );
                return sessionId;
            }
            // Nothing is stored, and the caller gets null.
            return null;
        }
    }
}
