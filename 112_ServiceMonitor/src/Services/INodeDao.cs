/*
 * Declares storage operations for Node records: add, update, remove by id, lookups by id, secret,
 * name or role, and getters for the client and primary nodes.
 */
using ServiceMonitor.Entities;

namespace ServiceMonitor.Services;

public interface INodeDao
{
    Node                     Add(Node                 agent);
    bool                     Remove(string            id);
    Node                     Update(Node              agent);
    Node                     GetById(string           id);
    Node                     GetBySecret(string       secret);
    /// <summary>
    /// The list lookups take a list of keys, so one call covers many ids or names.
    /// </summary>
    IList<Node>              GetByIds(IList<string>   ids);
    Node                     GetByName(string         name);
    IList<Node>              GetByNames(IList<string> names);
    IList<Node>              FlexSerach(IList<string> key);
    IList<Node>              GetAll();
    Node                     GetClientNode();
    Node                     GetPrimaryNode();
    IList<Node>              GetByRole(string role);
    IList<Node>              GetByRoles(string[] roles);
}
