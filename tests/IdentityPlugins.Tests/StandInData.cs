using CloudLoginApiStandIn;

namespace IdentityPlugins.Tests;

/// <summary>
/// One small organisation for both chat-platform stand-ins: Sales (2) with Sales East (4) below it
/// and Dev (3) under the company (1). The app sees Sales and, on its own, carol; dave stays hidden.
/// </summary>
internal static class StandInData
{
    public static StandInDirectory Directory() => new()
    {
        Key = "app-key",
        Secret = "app-secret",
        AgentId = 1001,
        Departments =
        {
            new StandInDepartment { Id = 1, Name = "Company", Order = 1 },
            new StandInDepartment { Id = 2, Name = "Sales", ParentId = 1, Order = 2 },
            new StandInDepartment { Id = 3, Name = "Dev", ParentId = 1, Order = 3 },
            new StandInDepartment { Id = 4, Name = "Sales East", ParentId = 2, Order = 4 },
        },
        Users =
        {
            new StandInUser { UserId = "alice", Name = "Alice", Email = "alice@example.test", Departments = { 2 }, Leads = { 2 } },
            new StandInUser { UserId = "bob", Name = "Bob", Email = "bob@example.test", Departments = { 4 } },
            new StandInUser { UserId = "carol", Name = "Carol", Email = "carol@example.test", Departments = { 3 } },
            new StandInUser { UserId = "dave", Name = "Dave", Email = "dave@example.test", Departments = { 3 } },
        },
        Roles =
        {
            new StandInRole { GroupId = 10, GroupName = "Job", Id = 100, Name = "Manager", Users = { "alice", "dave" } },
            new StandInRole { GroupId = 10, GroupName = "Job", Id = 101, Name = "Clerk", Users = { "bob" } },
        },
        VisibleDepartments = { 2 },
        VisibleUsers = { "carol" },
        VisibleRoles = { 100 },
        AuthCodes = { ["code-of-alice"] = "alice" },
    };
}
