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

    /// <summary>The default permission list holds create-input-form, which the CN admin role is granted.</summary>
    [Fact]
    public void TheCreateInputFormPermissionIsSeeded()
    {
        using var scope = _host.Services.CreateScope();
        Assert.True(scope.ServiceProvider.GetRequiredService<ISDbContext>().Permissions.Any(p => p.Name == "create-input-form"));
    }
}
