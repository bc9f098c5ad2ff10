/*
 * Chooses the seed user-role links by environment. Development links the admin user to the admin
 * role and the tester user to the tester role. AzureDev and Production link only the admin.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;
public class UserRoleStorageFactory : BaseStorageFactory<UserRoleModel>
{
    public UserRoleStorageFactory(Microsoft.Extensions.Hosting.IHostEnvironment environment) : base(environment)
    {
    }

    protected override IStorageProducer<UserRoleModel> DevelopmentProducer => new DevelopmentUserRoleProducer();

    /// <summary>
    /// AzureDev shares the production producer, so the tester gets no role there.
    /// </summary>
    protected override IStorageProducer<UserRoleModel> AzureDevProducer => new ProductionUserRoleProducer();

    protected override IStorageProducer<UserRoleModel> ProductionProducer => new ProductionUserRoleProducer();
}

/// <summary>
/// Each link pairs a user Id from UserStorageConsts with a role Id from RoleStorageConsts.
/// </summary>
public class DevelopmentUserRoleProducer : IStorageProducer<Identity.Database.Models.UserRoleModel>
{
    public IEnumerable<UserRoleModel> Produce()
    {
        return new[]
        {
            new UserRoleModel(UserStorageConsts.UserAdmin.Id, RoleStorageConsts.RoleAdmin.Id),
            new UserRoleModel(UserStorageConsts.UserTester.Id, RoleStorageConsts.RoleTester.Id)
        };
    }
}

public class ProductionUserRoleProducer : IStorageProducer<Identity.Database.Models.UserRoleModel>
{
    public IEnumerable<UserRoleModel> Produce()
    {
        return new[]
        {
            new UserRoleModel(UserStorageConsts.UserAdmin.Id, RoleStorageConsts.RoleAdmin.Id)
        };
    }
}
