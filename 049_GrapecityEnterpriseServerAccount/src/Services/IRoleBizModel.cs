namespace Grapecity.Enterprise.Server.Account.Services
{
    public interface IRoleBizModel
    {
        string Id { get; }
        string Name { get; }
        string TenantId { get; }
        string[] Columns { get; }
    }
}
