using System.Net;
using System.Threading.Tasks;
using Xunit;
using static Server.Tests.ApiAreaFixture;

namespace Server.Tests
{
    /// <summary>
    /// The reporting plug-in's caching routes, on a server of this class's own with an
    /// uploaded document.
    /// </summary>
    public class ReportingCacheRouteTests : IClassFixture<AdminRouteFixture>
    {
        private readonly AdminRouteFixture _f;

        public ReportingCacheRouteTests(AdminRouteFixture fixture)
        {
            _f = fixture;
        }

        [Fact]
        public async Task AReportsCachingSettingsReadWhileTheSystemSettingIsCleared()
        {
            await JsonAsync(await _f.Admin.PostAsync("/admin/api/settings/reports/reporting",
                JsonContent(new { useParentSettings = false, data = new { cachingSettings = "" } })));
            var read = await _f.Admin.GetAsync($"/api/reporting/caching/settings/{_f.Documents[0]}");
            Assert.Equal(HttpStatusCode.OK, read.StatusCode);
        }
    }
}
