/*
 * Registers how fields of an OAuth provider's user-info JSON become standard claims. Each property
 * holds the JSON key for one claim type. FillCalimActions passes every non-blank key to
 * FillClaimAction, which maps a plain key directly and maps a colon-separated path through a
 * lambda that walks nested objects and arrays.
 */
using Microsoft.AspNetCore.Authentication.OAuth.Claims;
using System;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;

namespace GrapeCity.Enterprise.Identity.OAuth
{
    public class OAuthClaimMappings
    {
        /// <summary>
        /// Only Id, Name and Email have defaults; the other keys stay null and are skipped unless
        /// configured.
        /// </summary>
        public string Id { get; set; } = "id";
        public string Name { get; set; } = "name";
        public string Surname { get; set; }
        public string GivenName { get; set; }
        public string Email { get; set; } = "email";
        public string MobilePhone { get; set; }
        public string Avatar { get; set; }

        public void FillCalimActions(ClaimActionCollection claimActions)
        {
            if (claimActions != null)
            {
                FillClaimAction(claimActions, ClaimTypes.NameIdentifier, Id);
                FillClaimAction(claimActions, ClaimTypes.Name, Name);
                FillClaimAction(claimActions, ClaimTypes.Surname, Surname);
                FillClaimAction(claimActions, ClaimTypes.GivenName, GivenName);
                FillClaimAction(claimActions, ClaimTypes.Email, Email);
                FillClaimAction(claimActions, ClaimTypes.MobilePhone, MobilePhone);
                FillClaimAction(claimActions, OAuthConsts.Avatar, Avatar);
            }
        }

        private void FillClaimAction(ClaimActionCollection claimActions, string claimType, string jsonKey)
        {
            if (string.IsNullOrWhiteSpace(claimType) || string.IsNullOrWhiteSpace(jsonKey))
            {
                return;
            }

            // Empty segments are dropped, so "a::b" counts as two keys. A single key uses the
            // built-in MapJsonKey, and a path of two or more keys uses MapCustomJson.
            var keys = jsonKey.Split(':', StringSplitOptions.RemoveEmptyEntries);
            var len = keys.Length;
            if (len == 1)
            {
                claimActions.MapJsonKey(claimType, jsonKey);
            }
            else
            {
                claimActions.MapCustomJson(claimType, BuildCustomMapping(keys));
            }
        }

        private Func<JsonElement, string> BuildCustomMapping(string[] keys)
        {
            return (JsonElement obj) =>
            {
                // Example: "data:0:name" reads the property "data", then element 0 if "data" is an
                // array, then the property "name". A numeric segment on a value that is not an
                // array is looked up as a property name.
                for (var i = 0; i < keys.Length;)
                {
                    var key = keys[i++];
                    if (int.TryParse(key, out var index) && obj.ValueKind == JsonValueKind.Array)
                    {
                        obj = obj[index];
                    }
                    else
                    {
                        obj.TryGetProperty(key, out obj);
                    }
                }

                return obj.GetString();
            };
        }
    }
}
