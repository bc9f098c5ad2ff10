/*
 * Turns the configured data plugins into parsed model structures by reflecting over each entity
 * type's attributes, properties and fields, then answers lookups about plugins and entity types.
 * Three lazily built dictionaries share the work. The parsed models by plugin name come first, and
 * the per-plugin generic helper types and the per-entity-type flags are both derived from them. As
 * a result, the first call to any public method triggers parsing and validation. Configuration
 * errors such as duplicate plugin names, models without columns, or foreign keys to types outside
 * their plugin surface as StorageInitializationException at that first call.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Data Model的解析和分析相关功能.
    /// </summary>
    internal class DataModelProvider : IDataModelProvider
    {
        private readonly ILogger _logger;
        private readonly StorageDataPluginConfig _config;
        /// <summary>
        /// Maps each plugin name to its generic identity, attachment and collection ACL types.
        /// Unlike _modelDict, it is keyed with the default case-sensitive string comparer.
        /// </summary>
        private readonly Lazy<Dictionary<string, PluginDetail>> _pluginTypes;
        /// <summary>
        /// Maps each entity CLR type to its owning plugin and its versioning and ACL flags, built
        /// from _modelDict.
        /// </summary>
        private readonly Lazy<Dictionary<Type, EntityTypeDetail>> _entityTypes;
        /// <summary>
        /// Holds the parsed and validated models keyed case-insensitively by plugin name; it is the
        /// root that both other lazy values read.
        /// </summary>
        private readonly Lazy<IReadOnlyDictionary<string, PluginModelStructure>> _modelDict;
            
        public DataModelProvider(StorageDataPluginConfig config, ILogger<DataModelProvider> logger)
        {
            _logger = logger;
            _config = config;
            // A Lazy with a factory and the default mode runs each factory once even under
            // concurrent access. If the factory throws, the same exception is rethrown on every
            // later read.
            _modelDict = new Lazy<IReadOnlyDictionary<string, PluginModelStructure>>(() => ParsePlugins());
            _pluginTypes = new Lazy<Dictionary<string, PluginDetail>>(() => CreatePluginTypes());
            _entityTypes = new Lazy<Dictionary<Type, EntityTypeDetail>>(() => CreateEntityTypes());
        }
        /// <summary>
        /// Flattens every plugin's models into one map. Dictionary.Add throws ArgumentException if
        /// the same entity type is listed twice, whether within one plugin or across plugins.
        /// </summary>
        private Dictionary<Type, EntityTypeDetail> CreateEntityTypes()
        {
            var results = new Dictionary<Type, EntityTypeDetail>();
            foreach (var plugin in _modelDict.Value)
            {
                var pluginName = plugin.Key;
                foreach (var entityTypes in plugin.Value.Models)
                {
                    var pluginDetail = new EntityTypeDetail
                    {
                        OwnerPlugin = pluginName,
                        IsVersioned = entityTypes.IsVersioned,
                        HasRowAcl = entityTypes.IsRowAclEnabled,
                        HasCollectionAcl = entityTypes.IsCollectionAclEnabled,
                    };
                    results.Add(entityTypes.EntityType, pluginDetail);
                }
            }
            return results;
        }

        /// <summary>
        /// Chooses an identity type per plugin and closes AttachmentStore&lt;&gt; and
        /// CollectionAcl&lt;&gt; over it, so those two types vary with the plugin's identity type.
        /// </summary>
        private Dictionary<string, PluginDetail> CreatePluginTypes()
        {
            var results = new Dictionary<string, PluginDetail>();
            // Counts only plugins that have no models. For example, plugins A [X, Y], B [] and C
            // [] enumerated in that order get PluginIdentity<X>, Get(0) and Get(1).
            int initializeVirtualPluginIdentity = 0;
            foreach (var model in _modelDict.Value)
            {
                var pluginName = model.Key;
                var structure = model.Value;
                Type pluginIdentityType;
                if (structure.Models.Any())
                {
                    // The entity type of the plugin's first declared model closes
                    // PluginIdentity<>.
                    pluginIdentityType = typeof(PluginIdentity<>).MakeGenericType(structure.Models.First().EntityType);
                }
                else
                {
                    pluginIdentityType = PluginIdentityTypeBuilder.Get(initializeVirtualPluginIdentity++);
                }
                 
                var pluginAttachmentType = typeof(AttachmentStore<>).MakeGenericType(pluginIdentityType);
                var pluginCollectionAclType = typeof(CollectionAcl<>).MakeGenericType(pluginIdentityType);
                var pluginDetail = new PluginDetail
                {
                    AttachmentType = pluginAttachmentType,
                    CollectionAclType = pluginCollectionAclType,
                    IdentityType = pluginIdentityType,
                };
                results.Add(pluginName, pluginDetail);
            }
            return results;
        }

        private IReadOnlyDictionary<string, PluginModelStructure> ParsePlugins()
        {
            // Ignore-case keys make "Sales" and "sales" collide, so both the duplicate check and
            // later GetPluginModel lookups ignore case.
            var plugins = new Dictionary<string, PluginModelStructure>(StringComparer.OrdinalIgnoreCase);
            foreach (var configItem in _config.DataPlugins)
            {
                if (plugins.ContainsKey(configItem.PluginName))
                    throw new StorageInitializationException("Duplicated plugin names found.");
                var plugin = ParsePlugin(configItem);
                plugins.Add(configItem.PluginName, plugin);
            }
            // Logs one debug line per plugin only after all plugins have parsed; _logger may be
            // null.
            plugins.Values.ToList().ForEach(v => _logger?.LogDebug("Plugin {@pluginName} models resolved.", v.PluginName));
            // Validation runs before the dictionary is returned, so a failing model set never
            // becomes the lazy value.
            Validate(plugins);
            return plugins;
        }

        /// <summary>
        /// 验证数据模型定义有效性
        /// </summary>
        private void Validate(IReadOnlyDictionary<string, PluginModelStructure> model)
        {
            // Iterates the configuration rather than the dictionary so that each plugin's own
            // DataModels list is at hand for the foreign-key check.
            foreach (var pluginConfig in _config.DataPlugins)
            {
                foreach (var modelDef in model[pluginConfig.PluginName].Models)
                {
                    // Properties include NotMapped entries, so this throws only when the type has
                    // no instance properties and no [Mapped] fields at all.
                    if (modelDef.Properties.Length == 0)
                    {
                        _logger?.LogError("Model {@modelName} has no columns.", modelDef.EntityTypeName);
                        throw new StorageInitializationException("Model " + modelDef.EntityTypeName + " has no columns.");
                    }

                    foreach (var property in modelDef.Properties)
                    {
                        if (property.ForeignKey.HasValue)
                        {
                            // A foreign key must target a type in the same plugin's DataModels.
                            // Pointing at another plugin's entity, or at an unlisted type, fails
                            // initialization.
                            if (!pluginConfig.DataModels.Contains(property.ForeignKey.Value.ToEntityType))
                            {
                                _logger?.LogError("Foreign key on column {@propertyName} of model {@modelName} is invalid.", property.PropertyName, modelDef.EntityTypeName);
                                throw new StorageInitializationException(
                                    $"Foreign key on column {property.PropertyName} of model {modelDef.EntityTypeName} is invalid.");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses models in configuration order, and Models keeps that order.
        /// </summary>
        private PluginModelStructure ParsePlugin(StorageDataPluginConfigItem configItem)
        {
            var plugin = new PluginModelStructure()
            {
                PluginName = configItem.PluginName,
                Models = configItem.DataModels.Select(m => ParseModel(m)).ToArray()
            };

            return plugin;
        }

        /// <summary>
        /// Builds one model's structure from its attributes. The table name falls back to the
        /// simple type name, without the namespace, and each CompositeIndexAttribute becomes one
        /// CompositeIndexStructure.
        /// </summary>
        private ModelStructure ParseModel(Type modelType)
        {
            ModelStructure result = new ModelStructure
            {
                EntityType = modelType,
                EntityTypeName = modelType.Name,
                IsVersioned = modelType.GetCustomAttribute<VersioningAttribute>() != null,
                IsCollectionAclEnabled = modelType.GetCustomAttribute<CollectionAccessControlAttribute>() != null,
                IsRowAclEnabled = modelType.GetCustomAttribute<RowAccessControlAttribute>() != null,
                MapToTable = modelType.GetCustomAttribute<TableNameAttribute>()?.Name ?? modelType.Name,
                CompositeIndexes = modelType.GetCustomAttributes<CompositeIndexAttribute>().Select(att => new CompositeIndexStructure()
                {
                    IsUnique = att.IsUnique,
                    IndexColumns = att.IndexColumns
                }).ToArray(),
            };

            var modelProperties = new List<ModelPropertyStructure>();
            // Both public and non-public instance properties are considered, and every one of them
            // yields an entry, whether mapped or not.
            var propertyInfos = modelType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var propInfo in propertyInfos)
            {
                var modelProperty = new ModelPropertyStructure
                {
                    PropertyName = propInfo.Name,
                    PropertyDataType = propInfo.PropertyType,
                    PropertyDataTypeName = propInfo.PropertyType.Name
                };
                // A property is unmapped when marked [NotMapped] or when its type is a reference
                // type other than string and byte[]. For example, int, int? and DateTime map,
                // while a List<int> or a nested entity does not.
                if (propInfo.GetCustomAttribute<NotMappedAttribute>() != null || (
                        !propInfo.PropertyType.IsValueType
                        && propInfo.PropertyType != typeof(string)
                        && propInfo.PropertyType != typeof(byte[])))
                {
                    modelProperty.NotMapped = true;
                }
                else
                {
                    // Index, required and foreign-key attributes are read only for mapped
                    // properties.
                    var indexAttribute = propInfo.GetCustomAttribute<IndexAttribute>();
                    var requiredAttribute = propInfo.GetCustomAttribute<RequiredAttribute>();
                    var foreignAttribute = propInfo.GetCustomAttribute<ForeignKeyAttribute>();

                    modelProperty.IsIndexed = indexAttribute != null;
                    modelProperty.IsUnique = indexAttribute?.IsUnique;
                    modelProperty.IsRequired = requiredAttribute != null;
                    if (foreignAttribute != null)
                        modelProperty.ForeignKey = new ForeignKeyStructure
                        {
                            ToEntityType = foreignAttribute.ToEntityType,
                            ToEntityTypeName = foreignAttribute.ToEntityType.Name,
                            NoCascadeDelete = foreignAttribute.NoCascadeDelete,
                        };

                }
                // The column name is resolved even for unmapped properties, but only mapped ones
                // pass through the mapper below.
                var columnNameAttr = propInfo.GetCustomAttribute<ColumnNameAttribute>();
                modelProperty.MapToColumn = columnNameAttr?.Name ?? modelProperty.PropertyName;
                modelProperties.Add(modelProperty);
            }

            // Fields are opt-in: only those marked [Mapped] are added, with no type check, and
            // they are never flagged NotMapped.
            var fieldInfos = modelType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var fieldInfo in fieldInfos)
            {
                if (fieldInfo.GetCustomAttribute<MappedAttribute>() != null)
                {
                    var modelProperty = new ModelPropertyStructure
                    {
                        PropertyName = fieldInfo.Name,
                        PropertyDataType = fieldInfo.FieldType,
                        PropertyDataTypeName = fieldInfo.FieldType.Name
                    };

                    var indexAttribute = fieldInfo.GetCustomAttribute<IndexAttribute>();
                    var requiredAttribute = fieldInfo.GetCustomAttribute<RequiredAttribute>();
                    var foreignAttribute = fieldInfo.GetCustomAttribute<ForeignKeyAttribute>();
                    var columnNameAttribute = fieldInfo.GetCustomAttribute<ColumnNameAttribute>();

                    modelProperty.IsIndexed = indexAttribute != null;
                    modelProperty.IsUnique = indexAttribute?.IsUnique;
                    modelProperty.IsRequired = requiredAttribute != null;

                    modelProperty.MapToColumn = columnNameAttribute?.Name ?? modelProperty.PropertyName;
                    if (foreignAttribute != null)
                        modelProperty.ForeignKey = new ForeignKeyStructure
                        {
                            NoCascadeDelete = foreignAttribute.NoCascadeDelete,
                            ToEntityType = foreignAttribute.ToEntityType,
                            ToEntityTypeName = foreignAttribute.ToEntityType.Name
                        };
                    modelProperties.Add(modelProperty);
                }
            }

            // Properties holds all entries, unmapped ones included.
            result.Properties = modelProperties.ToArray();
            var columnNameMapper = new ColumnNameMapper();
            // Only mapped entries with a non-empty column name go to the mapper.
            var mappedProperties = modelProperties.Where(p => !p.NotMapped && !string.IsNullOrEmpty(p.MapToColumn)).ToList();
            // Init must see every column name before any lookup. Afterwards each entry's
            // MapToColumn is replaced by the mapper's result for its original name.
            columnNameMapper.Init(mappedProperties.Select(p => p.MapToColumn));
            mappedProperties.ForEach(p => p.MapToColumn = columnNameMapper[p.MapToColumn]);
            return result;
        }

        /// <summary>
        /// The names come from _pluginTypes, so this call also builds the identity types. It
        /// returns a new list on each call.
        /// </summary>
        public IList<string> GetPluginNames()
        {
            return _pluginTypes.Value.Keys.ToList();
        }

        public IEnumerable<PluginModelStructure> GetPluginModels()
        {
            return _modelDict.Value.Values;
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException; matching ignores case here.
        /// </summary>
        public PluginModelStructure GetPluginModel(string pluginName)
        {
            return _modelDict.Value[pluginName];
        }

        /// <summary>
        /// The generic overloads resolve the owning plugin through _entityTypes first, so an entity
        /// type that belongs to no plugin throws KeyNotFoundException.
        /// </summary>
        public PluginModelStructure GetPluginModel<TEntity>()
        {
            return GetPluginModel(this.GetOwnerPluginName<TEntity>());
        }

        /// <summary>
        /// _pluginTypes uses exact-case keys, so the name must match the configured casing.
        /// </summary>
        public Type GetPluginIdentityType(string pluginName)
        {
            return _pluginTypes.Value[pluginName].IdentityType;
        }

        public Type GetPluginIdentityType<TEntity>()
        {
            return GetPluginIdentityType(this.GetOwnerPluginName<TEntity>());
        }

        public Type GetPluginCollectionAclType(string pluginName)
        {
            return _pluginTypes.Value[pluginName].CollectionAclType;
        }

        public Type GetPluginCollectionAclType<TEntity>()
        {
            return GetPluginCollectionAclType(this.GetOwnerPluginName<TEntity>());
        }

        public Type GetPluginAttachmentType(string pluginName)
        {
            return _pluginTypes.Value[pluginName].AttachmentType;
        }

        public Type GetPluginAttachmentType<TEntity>()
        {
            return GetPluginAttachmentType(this.GetOwnerPluginName<TEntity>());
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type not registered in any plugin.
        /// </summary>
        public string GetOwnerPluginName(Type entityType)
        {
            return _entityTypes.Value[entityType].OwnerPlugin;
        }

        public string GetOwnerPluginName<TEntity>()
        {
            return GetOwnerPluginName(typeof(TEntity));
        }

        /// <summary>
        /// The only entity query that does not throw for unknown types; call it first when a type
        /// may not be registered.
        /// </summary>
        public bool IsEntityType(Type type)
        {
            return _entityTypes.Value.ContainsKey(type);
        }

        public bool IsEntityType<TEntity>()
        {
            return IsEntityType(typeof(TEntity));
        }

        public bool IsRowAclEnabled(Type entityType)
        {
            return _entityTypes.Value[entityType].HasRowAcl;
        }

        public bool IsRowAclEnabled<TEntity>()
        {
            return IsRowAclEnabled(typeof(TEntity));
        }

        public bool IsCollectionAclEnabled(Type entityType)
        {
            return _entityTypes.Value[entityType].HasCollectionAcl;
        }

        public bool IsCollectionAclEnabled<TEntity>()
        {
            return IsCollectionAclEnabled(typeof(TEntity));
        }

        public bool IsVersioned(Type entityType)
        {
            return _entityTypes.Value[entityType].IsVersioned;
        }

        public bool IsVersioned<TEntity>()
        {
            return IsVersioned(typeof(TEntity));
        }

        /// <summary>
        /// Per-entity flags, copied from ModelStructure when the map is built.
        /// </summary>
        private class EntityTypeDetail
        {
            public string OwnerPlugin;
            public bool IsVersioned;
            public bool HasRowAcl;
            public bool HasCollectionAcl;
        }

        /// <summary>
        /// Closed generic types for one plugin, all sharing its identity type argument.
        /// </summary>
        private class PluginDetail
        {
            public Type AttachmentType;
            public Type CollectionAclType;
            public Type IdentityType;
        }
    }
}
