/*
 * Four role name constants; const values are compiled into each referencing assembly.
 */
namespace SharedMessages.Actors.Consts;

public static class RoleConst
{
    public const string Primary = "primary";
    public const string Secondary = "secondary";
    public const string Client = "client";
    public const string Other = "other";
}
