/*
 * Declares lookups of context values grouped by a type string: list the keys, read one or many
 * values as strings or as value types, and read property details.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public interface IContextService
    {
        string[] GetContextkeys(string type);

        string GetContextValue(string key, string type);

        T GetContextValue<T>(string key, string type) where T : struct;

        string[] GetContextValues(string key, string type);

        T[] GetContextValues<T>(string key, string type) where T : struct;

        ContextDetail[] GetContextsPropertyInfo(string type);

        ContextDetail GetContextPropertyInfo(string type, string keyId);
    }
}
