using System.DirectoryServices.Protocols;
using System.Net;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using GrapeCity.Enterprise.Identity.SecurityProvider;

namespace IdentityPlugins.Tests;

/// <summary>
/// The OpenLDAP security provider against slapd started by .ci/slapd, with entries that each test
/// adds to the directory itself and removes again.
/// </summary>
public sealed class LdapNestedGroupTests : IDisposable
{
    private const string Carol = "cn=carol,ou=people,dc=example,dc=test";
    private const string RingA = "cn=Ring A,ou=groups,dc=example,dc=test";
    private const string RingB = "cn=Ring B,ou=groups,dc=example,dc=test";

    private readonly LdapConnection _admin;

    public LdapNestedGroupTests()
    {
        _admin = new LdapConnection(new LdapDirectoryIdentifier("127.0.0.1", 3389), new NetworkCredential("cn=admin,dc=example,dc=test", "admin"), AuthType.Basic);
        _admin.SessionOptions.ProtocolVersion = 3;
        _admin.Bind();
        RemoveEntries();
    }

    public void Dispose()
    {
        RemoveEntries();
        _admin.Dispose();
    }

    private void RemoveEntries()
    {
        foreach (var dn in new[] { RingA, RingB, Carol })
        {
            try
            {
                _admin.SendRequest(new DeleteRequest(dn));
            }
            catch (DirectoryOperationException e) when (e.Response?.ResultCode == ResultCode.NoSuchObject)
            {
            }
        }
    }

    [Fact]
    public async Task Login_UserInGroupsThatNestEachOther_GetsEachGroupOnce()
    {
        _admin.SendRequest(new AddRequest(Carol, new DirectoryAttribute("objectClass", "inetOrgPerson"), new DirectoryAttribute("cn", "carol"),
            new DirectoryAttribute("sn", "Miller"), new DirectoryAttribute("userPassword", "carol-pw")));
        _admin.SendRequest(new AddRequest(RingA, new DirectoryAttribute("objectClass", "groupOfUniqueNames"), new DirectoryAttribute("cn", "Ring A"),
            new DirectoryAttribute("uniqueMember", Carol)));
        _admin.SendRequest(new AddRequest(RingB, new DirectoryAttribute("objectClass", "groupOfUniqueNames"), new DirectoryAttribute("cn", "Ring B"),
            new DirectoryAttribute("uniqueMember", RingA)));
        _admin.SendRequest(new ModifyRequest(RingA, DirectoryAttributeOperation.Add, "uniqueMember", RingB));
        var settings = new List<ConfigurationItem>
        {
            new ConfigurationItem { Name = "Server URL", Value = "LDAP://127.0.0.1:3389/dc=example,dc=test" },
            new ConfigurationItem { Name = "Admin User", Value = "cn=admin,dc=example,dc=test" },
            new ConfigurationItem { Name = "Admin Password", ValueType = ConfigurationItemValueType.Password, Value = "admin" },
            new ConfigurationItem { Name = "Admin Groups", Value = "Administrators" },
            new ConfigurationItem { Name = "User Name", Value = "cn" },
            new ConfigurationItem { Name = "User Display Name", Value = "displayName" },
            new ConfigurationItem { Name = "Use member chain rule group search", ValueType = ConfigurationItemValueType.Boolean, Value = false },
            new ConfigurationItem { Name = "Use SSL/TLS", ValueType = ConfigurationItemValueType.Boolean, Value = false },
            new ConfigurationItem { Name = "User Context", Value = "mail" },
        };
        var provider = await new OpenLdapSecurityProviderFactory().CreateAsync(settings, null);

        var token = await provider.GenerateTokenAsync("carol", "carol-pw");

        Assert.Equal(new[] { "Ring A", "Ring B" }, await provider.GetUserOrganizationsAsync(token));
    }
}
