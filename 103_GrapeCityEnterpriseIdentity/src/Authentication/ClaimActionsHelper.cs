/*
 * Registers claim actions from a dictionary that maps claim types to colon-separated JSON paths.
 * One-segment paths become plain key mappings. Longer paths get a lambda from BuildCustomMapping
 * that walks the user JSON one segment at a time.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth.Claims;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.Json;
using System.Text.Unicode;

namespace GrapeCity.Enterprise.Identity.Authentication
{
    public class ClaimActionsHelper
    {
        /// <summary>
        /// Null arguments or an empty mapping leave the collection unchanged.
        /// </summary>
        public static void FillClaimActions(ClaimActionCollection? claimActions, Dictionary<string, string>? claimMappings)
        {
            if (claimActions != null && claimMappings != null && claimMappings.Count > 0)
            {
                foreach (var jsonMapping in claimMappings)
                {
                    FillClaimAction(claimActions, jsonMapping.Key, jsonMapping.Value);
                }
            }
        }

        private static void FillClaimAction(ClaimActionCollection claimActions, string claimType, string jsonPath)
        {
            if (string.IsNullOrWhiteSpace(claimType) || string.IsNullOrWhiteSpace(jsonPath))
                return;

            // Empty segments are dropped, so "address::city" gives the two keys address and city.
            var keys = jsonPath.Split(':', StringSplitOptions.RemoveEmptyEntries);
            var len = keys.Length;
            if (len == 1)
            {
                claimActions.MapJsonKey(claimType, jsonPath);
            }
            else
            {
                claimActions.MapCustomJson(claimType, BuildCustomMapping(keys));
            }
        }

        private static Func<JsonElement, string?> BuildCustomMapping(string[] keys)
        {
            return (obj) =>
            {
                // Example: the keys emails, 0, value read the emails property, take element 0 only
                // if that value is an array, then read value. A numeric key on a non-array is
                // looked up as a property name.
                for (int i = 0; i < keys.Length;)
                {
                    var key = keys[i++];
                    if (int.TryParse(key, out var index) && obj.ValueKind == JsonValueKind.Array)
                    {
                        obj = obj[index];
                    }
                    else
                    {
                        // A missing property yields no value, so the claim is skipped.
                        if (!obj.TryGetProperty(key, out obj))
                            return null;
                    }
                }

                return obj.GetString();
            };
        }
    }
}
