/*
 * Defines the built-in admin and tester users and seeds them by environment. Development seeds
 * both users, while AzureDev and Production seed only the admin. When the static UserAdmin is
 * initialized, the admin password is read once from a "credential" file.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Services;
using Microsoft.Extensions.Hosting;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public static class UserStorageConsts
{
    public const string UserAdminId = "user_id_for_admin";
    public const string UserAdminName = "admin";
    /// <summary>
    /// Reads "credential" relative to the current directory, deletes it and decodes its base64
    /// content as UTF-8. A missing file or any exception returns null.
    /// </summary>
    private static string? AdminPassword
    {
        get
        {
            var credentialFile = "credential";
            try
            {
                if (System.IO.File.Exists(credentialFile))
                {
                    var c = System.IO.File.ReadAllText(credentialFile); 
                    // Deletion comes before decoding, so a file with invalid base64 is still
                    // removed before the swallowed exception leads to null.
                    System.IO.File.Delete(credentialFile);
                    return Encoding.UTF8.GetString(Convert.FromBase64String(c));
                }
            }
            catch
            {
            }
            return null;
        }
    }

    /// <summary>
    /// AdminPassword is evaluated only once, here in the static initializer. Without a readable
    /// credential file, the password falls back to the user name "admin".
    /// </summary>
    public static UserModel UserAdmin = new UserModel(UserAdminId, UserAdminName, AdminPassword ?? UserAdminName, "example@example.com")
    {
        FullName = "administrator"
    };

    public const string UserTesterId = "user_id_for_testuser";
    public const string UserTesterName = "testuser";
    public static UserModel UserTester = new UserModel(UserTesterId, UserTesterName, SecretGenerator.ConstSecret, "testuser@sample.example")
    {
        FullName = "test user",
    };
}

public class UserStorageFactory : BaseStorageFactory<UserModel>
{
    public UserStorageFactory(IHostEnvironment environment) : base(environment)
    {
    }

    protected override IStorageProducer<UserModel> DevelopmentProducer => new DevelopmentUserProducer();

    /// <summary>
    /// AzureDev uses the production producer, so the tester user is not seeded there.
    /// </summary>
    protected override IStorageProducer<UserModel> AzureDevProducer => new ProductionUserProducer();

    protected override IStorageProducer<UserModel> ProductionProducer => new ProductionUserProducer();
}

public class DevelopmentUserProducer : IStorageProducer<UserModel>
{
    public IEnumerable<UserModel> Produce()
    {
        return new[] { UserStorageConsts.UserAdmin, UserStorageConsts.UserTester };
    }
}

public class ProductionUserProducer : IStorageProducer<UserModel>
{
    public IEnumerable<UserModel> Produce()
    {
        return new[] { UserStorageConsts.UserAdmin };
    }
}
