namespace Grapecity.Enterprise.Server.Account.Services
{
    public interface IRolesColumnImportModel
    {
        IRoleBizModel[] Roles { get; }
    }
}
