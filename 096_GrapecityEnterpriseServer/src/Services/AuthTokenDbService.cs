/*
 * Keeps short-lived tokens in storage under random keys and hands each back once. AddAsync saves a
 * token altered by a one-character substitution and returns its new key; GetAndDeleteAsync finds
 * that key, deletes the row and returns the restored token. Init must run first, because every
 * method opens sessions from the factory it stores. The static constructor builds the substitution
 * tables and starts an hourly purge of old rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services
{
    public class AuthTokenDbService
    {
        private static readonly Dictionary<char, char> _encodeDic = new Dictionary<char, char>();
        private static readonly Dictionary<char, char> _decodeDic = new Dictionary<char, char>();
        private static IStorageSessionFactory _storageSessionFactory;

        static AuthTokenDbService()
        {
            var aS = "abcdefghijklmnopqrstuvwxyz1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            for (var i = 0; i < aS.Length; i++)
            {
                var v1 = aS[i];
                // Each character maps to the next one in the string, and the last wraps to the
                // first, so 'a' becomes 'b', '9' becomes '0' and 'Z' becomes 'a'; _decodeDic holds
                // the reverse pairs.
                var v2 = i == aS.Length - 1 ? aS[0] : aS[i + 1];
                _encodeDic.Add(v1, v2);
                _decodeDic.Add(v2, v1);
            }

            // Set up a timer that triggers every hour.
            Timer timer = new Timer(3600000);
            // Elapsed fires on a thread-pool thread, so the purge can run alongside AddAsync or
            // GetAndDeleteAsync.
            timer.Elapsed += OnTimedEvent;
            timer.AutoReset = true;
            timer.Enabled = true;
        }

        public static void Init(IStorageSessionFactory storageSessionFactory)
        {
            _storageSessionFactory = storageSessionFactory;
        }

        public async static Task<string> AddAsync(string token, int cookieLifetime)
        {
            using (var session = _storageSessionFactory.OpenSession(Users.LocalAdmin))
            {
                // An uppercased GUID with its four hyphens replaced by 's', plus the leading 'w',
                // gives a 37-character key.
                var authTokenKey = "w" + Guid.NewGuid().ToString().ToUpper().Replace("-", "s");
                var authToken = new AuthToken
                {
                    AuthTokenKey = authTokenKey,
                    CookieLifetime = cookieLifetime,
                    Created = DateTime.UtcNow,
                    Token = Encode(token)
                };
                session.Add(authToken);
                session.ApplyChanges();
                return authTokenKey;
            }
        }

        public async static Task<AuthToken> GetAndDeleteAsync(string authToken)
        {
            using (var session = _storageSessionFactory.OpenSession(Users.LocalAdmin))
            {
                // A key that is unknown, already used or purged yields null.
                var env = await session.AsAsync(session.Query<AuthToken>().Where(e => e.Value.AuthTokenKey == authToken)).FirstOrDefaultAsync();
                if (env != null)
                {
                    // Deleting before returning makes each key single-use; only the returned
                    // in-memory copy is decoded.
                    await session.DeleteAsync<AuthToken>(env.Id);
                    await session.ApplyChangesAsync();

                    env.Value.Token = Decode(env.Value.Token);
                }
                return env?.Value;
            }
        }

        private static string Encode(string token)
        {
            return string.Join("", token.ToCharArray().Select(
                (char c) =>
                {
                    // Characters outside the table pass through unchanged, so "ab-9" encodes to
                    // "bc-0".
                    return _encodeDic.Keys.Contains(c) ? _encodeDic[c] : c;
                }
            ));
        }

        private static string Decode(string encodedToken)
        {
            Span<char> chars = new char[encodedToken.Length];
            for (int i = 0; i < encodedToken.Length; i++)
            {
                // On a miss TryGetValue writes default into the slot, which the next line replaces
                // with the original character.
                if (!_decodeDic.TryGetValue(encodedToken[i], out chars[i]))
                {
                    chars[i] = encodedToken[i];
                }
            }
            return chars.ToString();
        }

        // delete invalid token in db
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (_storageSessionFactory != null)
            {
                // Age counts from Created alone, so rows go three days after creation whatever
                // their CookieLifetime, up to an hour later depending on the tick.
                var before = DateTime.UtcNow - TimeSpan.FromDays(3);
                using (var session = _storageSessionFactory.OpenSession(Users.LocalAdmin))
                {
                    var list = session.Query<AuthToken>().Where(e => e.Value.Created < before).ToList();
                    if (list.Any())
                    {
                        list.ForEach(e => session.Delete<AuthToken>(e.Id));
                        session.ApplyChanges();
                    }
                }
            }
        }
    }
}
