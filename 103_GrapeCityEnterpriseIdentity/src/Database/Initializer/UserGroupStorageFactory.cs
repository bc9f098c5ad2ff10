/*
 * Supplies the seed user-group memberships. Every environment uses the same producer, which yields
 * one entry linking the admin user's Id to a fixed group identifier.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class UserGroupStorageFactory : BaseStorageFactory<UserGroupModel>
{
    public UserGroupStorageFactory(IHostEnvironment environment) : base(environment)
    {
    }

    protected override IStorageProducer<UserGroupModel> DevelopmentProducer => new DefaultUserGroupProducer();

    protected override IStorageProducer<UserGroupModel> AzureDevProducer => new DefaultUserGroupProducer();

    protected override IStorageProducer<UserGroupModel> ProductionProducer => new DefaultUserGroupProducer();
}

public class DefaultUserGroupProducer : IStorageProducer<UserGroupModel>
{
    public IEnumerable<UserGroupModel> Produce()
    {
        // The admin Id comes from UserStorageConsts.UserAdmin, so building this touches that
        // class's static initializer.
        return new[]
        {
            new UserGroupModel("49AB81A6-A925-4597-9B66-7F045D079601", UserStorageConsts.UserAdmin.Id)
        };
    }
}
