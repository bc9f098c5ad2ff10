/*
 * String names for plug-in property value types; as const fields, their text is compiled into
 * every caller that uses them.
 */
namespace Grapecity.Enterprise.Server.Plugins
{
    public static class PropertyType
    {
        public const string Int = "int";
        public const string Float = "float";
        public const string Bool = "bool";
        public const string String = "string";
        public const string Enum = "enum";
        public const string List = "list";
        public const string Email = "email";
        public const string Password = "password";
    }
}
