/*
 * Imports the server plugin's smtp settings in two stages. The base configuration import runs
 * first, and only if it succeeds are the setting items turned into a DTO. That DTO is then sent as
 * JSON in a PUT to the email-settings web API. A non-success HTTP status throws from
 * EnsureSuccessStatusCode instead of returning a failed result.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    internal class EmailSettingService : ConfigurationResourceService
    {
        public override string Type => "sys-conf-es";
        protected override string PluginKey { get; } = "server";
        protected override string SettingsGroupKey { get; } = "smtp";

        public override async Task<SettingImportResult> ImportSetting(IStorageSession session, IServiceProvider serviceProvider, Stream readStream, IdMapping[] mappings, Setting setting, CancellationToken token)
        {
            // A failed base result is returned as is, and no HTTP call is made.
            var result = await base.ImportSetting(session, serviceProvider, readStream, mappings, setting, token);
            if (result.Success)
            {
                var dto = CreateFromSetting(setting.Items);
                var httpClient = CreateClient(serviceProvider);
                var stringContent = new StringContent(JsonConvert.SerializeObject(dto));
                stringContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // use the webservice to save the setting
                var response = await httpClient.PutAsync($"api/v1/sysconfig/email-settings", stringContent);
                response.EnsureSuccessStatusCode();
                return CreateImportResult(true);
            }
            return result;
        }


        /// <summary>
        /// JsonProperty fixes the serialized field names regardless of how the properties are
        /// named.
        /// </summary>
        private class EmailSettingDTO
        {
            [JsonProperty("serverAddress")]
            public string? serverAddress { get; set; }

            [JsonProperty("serverPort")]
            public int serverPort { get; set; }

            [JsonProperty("enableSsl")]
            public bool enableSsl { get; set; }

            [JsonProperty("userName")]
            public string? userName { get; set; }

            [JsonProperty("password")]
            public string? password { get; set; }

            [JsonProperty("senderName")]
            public string? senderName { get; set; }

            [JsonProperty("senderEmail")]
            public string? senderEmail { get; set; }

            [JsonProperty("emailSenderType")]
            public string? emailSenderType { get; set; }

            [JsonProperty("googleClientId")]
            public string? googleClientId { get; set; }

            [JsonProperty("googleClientSecret")]
            public string? googleClientSecret { get; set; }

            [JsonProperty("googleTokens")]
            public string? googleTokens { get; set; }
        }

        private EmailSettingDTO CreateFromSetting(IDictionary<string, object> items)
        {
            // Copies the items with case-insensitive keys, so "MailProtocol" and "mailProtocol"
            // both resolve. The indexer throws KeyNotFoundException for any key that is missing.
            var ignoreCaseItems = new Dictionary<string, object>(items, StringComparer.OrdinalIgnoreCase);
            var dto = new EmailSettingDTO();
            dto.emailSenderType = ignoreCaseItems["mailProtocol"] as string;
            // A "googleAPI" sender fills only the Google credentials; any other protocol fills
            // server address, port, SSL and login instead.
            if (dto.emailSenderType.Equals("googleAPI", StringComparison.OrdinalIgnoreCase))
            {
                dto.googleClientId = ignoreCaseItems["googleClientId"] as string;
                dto.googleClientSecret = ignoreCaseItems["googleClientSecret"] as string;
                dto.googleTokens = ignoreCaseItems["googleTokens"] as string;
            }
            else
            {
                dto.serverAddress = ignoreCaseItems["serverAddress"] as string;
                // Parses the port from its string form. Example: "587" gives 587, while "abc"
                // leaves the default 0.
                if (int.TryParse(ignoreCaseItems["serverPort"].ToString(), out var serverPort))
                {
                    dto.serverPort = serverPort;
                }

                // "True" and "false" parse case-insensitively; any other text leaves enableSsl
                // false.
                if (bool.TryParse(ignoreCaseItems["enableSsl"].ToString(), out var enableSsl))
                {
                    dto.enableSsl = enableSsl;
                }

                // The setting stores the user name under "login".
                dto.userName = ignoreCaseItems["login"] as string;
                dto.password = ignoreCaseItems["password"] as string;
            }

            // The sender fields are set for both protocols.
            dto.senderName = ignoreCaseItems["senderName"] as string;
            dto.senderEmail = ignoreCaseItems["senderEmail"] as string;
            return dto;
        }
    }
}
