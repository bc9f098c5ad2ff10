/*
 * Answers questions about the plugin data model: plugin names and model structures; each plugin's
 * identity, collection ACL and attachment types; which plugin owns an entity type; and whether a
 * type is an entity with row ACLs, collection ACLs or versioning. Apart from the two listing
 * methods, every query comes in a name- or Type-based form and a generic form.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IDataModelProvider
    {
        IList<string> GetPluginNames();
        IEnumerable<PluginModelStructure> GetPluginModels();
        PluginModelStructure GetPluginModel(string pluginName);
        PluginModelStructure GetPluginModel<TEntity>();

        Type GetPluginIdentityType(string pluginName);
        Type GetPluginIdentityType<TEntity>();

        Type GetPluginCollectionAclType(string pluginName);
        Type GetPluginCollectionAclType<TEntity>();

        Type GetPluginAttachmentType(string pluginName);
        Type GetPluginAttachmentType<TEntity>();

        string GetOwnerPluginName(Type entityType);
        string GetOwnerPluginName<TEntity>();

        bool IsEntityType(Type type);
        bool IsEntityType<TEntity>();

        bool IsRowAclEnabled(Type entityType);
        bool IsRowAclEnabled<TEntity>();

        bool IsCollectionAclEnabled(Type entityType);
        bool IsCollectionAclEnabled<TEntity>();

        bool IsVersioned(Type entityType);
        bool IsVersioned<TEntity>();
    }
}
