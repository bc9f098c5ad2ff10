/*
 * A recursive tree for a hierarchy, where each node holds a connection key and value and may have
 * children; HierarchyModel pairs a type string with the root node.
 */
using System.Collections.Generic;

namespace Belrovan.SharedResources.Plugin.Models;

public class HierarchyNode
{
    public string NodeId { get; set; }

    public string GeoJsonId { get; set; }

    public string Title { get; set; }

    public string ConnectionKey { get; set; }

    public string ConnectionValue { get; set; }

    /// <summary>
    /// Never initialized here, so a leaf may hold null instead of an empty list.
    /// </summary>
    public List<HierarchyNode> Children { get; set; }
}

public class HierarchyModel
{
    public string Type { get; set; }

    public HierarchyNode Content { get; set; }
}
