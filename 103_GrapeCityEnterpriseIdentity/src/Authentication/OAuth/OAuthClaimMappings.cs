/*
 * Maps fields of an OAuth user-information JSON response onto claim types by registering claim
 * actions on a ClaimActionCollection. FillCalimActions pairs each mapping property, which holds a
 * JSON key, with a fixed claim type and passes it to FillClaimAction, which skips blank keys. A
 * plain key uses MapJsonKey. A colon-separated path such as "response:id" is split into segments
 * and resolved later by the delegate from BuildCustomMapping, which walks objects by property name
 * and arrays by numeric index whenever the claim actions run.
 */
using System;
using System.Text.Json;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth.Claims;

namespace GrapeCity.Enterprise.Identity.Authentication.OAuth
{
    public class OAuthClaimMappings
    {
        // Claim action map
        public string Id { get; set; } = "id";
        public string Name { get; set; } = "name";
        public string Email { get; set; } = "email";

        // Additional
        public string Surname { get; set; }
        /// <summary>
        /// The additional keys default to null, and a null or blank key registers no claim action,
        /// so these claims appear only when configured.
        /// </summary>
        public string GivenName { get; set; }
        public string MobilePhone { get; set; }
        public string Avatar { get; set; }

        /// <summary>
        /// A null collection makes this a no-op; otherwise one action is registered per non-blank
        /// key.
        /// </summary>
        public void FillCalimActions(ClaimActionCollection claimActions)
        {
            if (claimActions != null)
            {
                FillClaimAction(claimActions, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", Id);
                FillClaimAction(claimActions, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", Name);
                FillClaimAction(claimActions, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname", Surname);
                FillClaimAction(claimActions, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname", GivenName);
                FillClaimAction(claimActions, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress", Email);
                FillClaimAction(claimActions, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/mobilephone", MobilePhone);
                // Unlike the others, the claim type here is the literal "avatar" rather than a
                // schema URI.
                FillClaimAction(claimActions, "avatar", Avatar);
            }
        }

        private void FillClaimAction(ClaimActionCollection claimActions, string claimType, string jsonKey)
        {
            if (string.IsNullOrWhiteSpace(claimType) || string.IsNullOrWhiteSpace(jsonKey))
            {
                return;
            }

            // RemoveEmptyEntries drops empty segments, so "response::id" yields ["response",
            // "id"], the same as "response:id".
            string[] keys = jsonKey.Split(':', StringSplitOptions.RemoveEmptyEntries);
            var keysCount = keys.Length;
            // With one segment the unsplit jsonKey is handed to MapJsonKey as a top-level property
            // name.
            if (keysCount == 1)
            {
                // the json key is like "id"
                claimActions.MapJsonKey(claimType, jsonKey);
            }
            else
            {
                // the json key is like "response:id"
                claimActions.MapCustomJson(claimType, this.BuildCustomMapping(keys));
            }
        }

        /// <summary>
        /// For user information json object with two and more secondary levels, build mapping
        /// </summary>
        private Func<JsonElement, string> BuildCustomMapping(string[] keys)
        {
            // The returned delegate captures keys and is evaluated against the root element each
            // time claim actions run.
            return (obj) =>
            {
                var i = 0;
                var element = obj;
                while (i < keys.Length)
                {
                    var key = keys[i++];
                    // A numeric segment indexes only when the current element is an array; for
                    // example, "data:0:name" takes data, then its first item, then name. On an
                    // object, a numeric segment is looked up as a property name.
                    if (int.TryParse(key, out int index) && element.ValueKind == System.Text.Json.JsonValueKind.Array)
                    {
                        element = element[index];

                    }
                    else
                    {
                        // A missing property yields no claim value.
                        if (element.ValueKind != System.Text.Json.JsonValueKind.Object || !element.TryGetProperty(key, out element))
                        {
                            // This point is reached when the path enters a non-object, such as a
                            // string, or names an absent property.
                            return null;
                        }
                    }
                }

                // A JSON null yields no value. Anything else goes through JsonElement.ToString, so
                // a string gives its text and the number 42 gives "42".
                return element.ValueKind == System.Text.Json.JsonValueKind.Null ? null : element.ToString();
            };
        }
    }
}
