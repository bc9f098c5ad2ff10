/*
 * Asks a server to reset the admin user's password with a security token and reports the outcome
 * as an exit code. Main checks for an absolute URL and a non-blank token, then ResetPassword posts
 * a JSON body built by BuildByteArrayContent and reads the reply. Main returns 0 only on a 200
 * reply without an "errors" array, and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Identity.RP
{
    internal static class Program
    {
        /// <summary>
        /// The new password is always this fixed value and is never taken from the arguments.
        /// </summary>
        private static string DefaultPassword => "admin";

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: dotnet rp.dll 'IdentityServerUrl' 'SecurityToken'.");
                return 1;
            }

            // Relative URLs are rejected because the URI becomes HttpClient.BaseAddress, and the
            // request path is resolved against it.
            if (!Uri.TryCreate(args[0], UriKind.Absolute, out Uri uri))
            {
                Console.WriteLine("Invalid URI '" + args[0] + "'.");
                return 1;
            }

            string token = args[1];
            if (string.IsNullOrWhiteSpace(token))
            {
                Console.WriteLine("Invalid security token.");
                return 1;
            }

            if (!ResetPassword(uri, token))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// ByteArrayContent has no media type of its own, so Content-Type is set here.
        /// </summary>
        private static ByteArrayContent BuildByteArrayContent(object obj)
        {
            string json = JsonConvert.SerializeObject(obj);
            return new ByteArrayContent(Encoding.UTF8.GetBytes(json))
            {
                Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
            };
        }

        private static bool ResetPassword(Uri uri, string securityToken)
        {
            Console.WriteLine($"Resetting the password of user 'admin' on '{uri}' with the given security token ...");
            HttpClient httpClient = new HttpClient { BaseAddress = uri };
            Dictionary<string, string> requestBody = new Dictionary<string, string>
            {
                { "Token", securityToken },
                { "Password", DefaultPassword }
            };
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, "/api/v1/users/reset-password")
            {
                Content = BuildByteArrayContent(requestBody)
            };
            try
            {
                // This call blocks on .Result, so network failures arrive as an exception that the
                // catch below reports.
                HttpResponseMessage responseMessage = httpClient.SendAsync(requestMessage).Result;
                if (responseMessage.StatusCode != HttpStatusCode.OK)
                {
                    Console.WriteLine($"Sorry, reset admin password failed with status code: {responseMessage.StatusCode}.");
                    return false;
                }

                string text = responseMessage.Content.ReadAsStringAsync().Result;
                JObject responseObject = JsonConvert.DeserializeObject<JObject>(text);
                // A 200 reply can still report failure, and only the first error's message is
                // printed.
                JArray? errors = responseObject.Value<JArray>("errors");
                if (errors != null)
                {
                    string? message = errors[0].Value<string>("message");
                    Console.WriteLine("Sorry, reset admin password failed. Error: " + message);
                    return false;
                }

                Console.WriteLine("Reset admin password success.");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Sorry, reset admin password failed. Error: " + ex.Message);
                return false;
            }
        }
    }
}
