using System;
using System.Net.Http.Headers;
using System.Text;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class BehindTheLicenceTests
    {
        [Fact]
        public void The_MemoryDB_credential_comes_from_the_settings_and_none_is_built_in()
        {
            // The server's own settings give the credential its start sends to the MemoryDB service.
            var provider = _host.InProcess.Services.GetRequiredService<IDatabaseOperationService>().MemoryDbProvider;
            Assert.Equal(new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("MEMORY_DB_USER:MEMORY_DB_PASSWORD"))),
                provider.AuthenticationHeaderValue);

            // A provider that no settings fill sends no credential.
            Assert.Null(((IMemoryDbProvider)Activator.CreateInstance(provider.GetType())).AuthenticationHeaderValue);
        }
    }
}
