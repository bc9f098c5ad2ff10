using System.Linq;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// What a new production database is seeded with.
/// </summary>
public partial class IdentityServiceTests
{
    /// <summary>The admin scope's claim is the admin claim, as for the other scopes.</summary>
    [Fact]
    public void TheAdminScopeIsSeededWithTheAdminClaim()
    {
        using var scope = _host.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<ISDbContext>();
        Assert.Equal(new[] { "admin" }, db.ApiScopeClaims.Where(c => c.ApiScopeName == "admin").Select(c => c.Type).ToArray());
    }
}
