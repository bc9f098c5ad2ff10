using Newtonsoft.Json;
using ServiceMonitor.Entities;

namespace ServiceMonitor.Services;

/// <summary>
/// Keeps the nodes in conf/nodes.json; every change rewrites the whole file under one lock.
/// </summary>
public class DefaultNodeDao_JsonImpl : INodeDao
{
    public static string FilePath { get; set; } = Path.Combine("conf", "nodes.json");

    private readonly object _locker = new object();

    private List<Node> Load()
    {
        if (!File.Exists(FilePath)) return new List<Node>();
        return JsonConvert.DeserializeObject<List<Node>>(File.ReadAllText(FilePath)) ?? new List<Node>();
    }

    private void Save(List<Node> nodes)
    {
        var dir = Path.GetDirectoryName(FilePath);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(nodes, Formatting.Indented));
    }

    public Node Add(Node agent)
    {
        lock (_locker)
        {
            var nodes = Load();
            if (string.IsNullOrEmpty(agent.Id)) agent.Id = Guid.NewGuid().ToString();
            agent.CreateDate = agent.LastModifyDate = DateTime.Now;
            nodes.Add(agent);
            Save(nodes);
            return agent;
        }
    }

    public bool Remove(string id)
    {
        lock (_locker)
        {
            var nodes = Load();
            var removed = nodes.RemoveAll(n => n.Id == id) > 0;
            if (removed) Save(nodes);
            return removed;
        }
    }

    public Node Update(Node agent)
    {
        lock (_locker)
        {
            var nodes = Load();
            var index = nodes.FindIndex(n => n.Id == agent.Id);
            if (index < 0) return null;
            agent.CreateDate = nodes[index].CreateDate;
            agent.LastModifyDate = DateTime.Now;
            nodes[index] = agent;
            Save(nodes);
            return agent;
        }
    }

    private IList<Node> Where(Func<Node, bool> predicate)
    {
        lock (_locker) return Load().Where(predicate).ToList();
    }

    public Node GetById(string id) => Where(n => n.Id == id).FirstOrDefault();

    public Node GetBySecret(string secret) => string.IsNullOrEmpty(secret) ? null : Where(n => n.Secret == secret).FirstOrDefault();

    public IList<Node> GetByIds(IList<string> ids) => Where(n => ids.Contains(n.Id));

    public Node GetByName(string name) => Where(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

    public IList<Node> GetByNames(IList<string> names) => Where(n => names.Contains(n.Name, StringComparer.OrdinalIgnoreCase));

    public IList<Node> FlexSerach(IList<string> key) => Where(n => key.Any(k => n.Id == k || string.Equals(n.Name, k, StringComparison.OrdinalIgnoreCase) || n.Host == k));

    public IList<Node> GetAll() => Where(n => true);

    public Node GetClientNode() => GetByRole("client").FirstOrDefault();

    public Node GetPrimaryNode() => GetByRole("primary").FirstOrDefault();

    public IList<Node> GetByRole(string role) => Where(n => string.Equals(n.Role, role, StringComparison.OrdinalIgnoreCase));

    public IList<Node> GetByRoles(string[] roles) => Where(n => roles.Contains(n.Role, StringComparer.OrdinalIgnoreCase));
}
