/*
 * Extension methods over the semantic model and its parts. They read and write custom properties
 * (a command timeout on the model, a collapse flag on entities), resolve a role's relation
 * binding, list entities by security filter, and serialize a model to bytes. They also map CLR
 * types to semantic data types and build slash-separated attribute paths. The Format family walks
 * expression nodes recursively, dispatching on node type, so EqualTo([Region],
 * GetUserValue('Region')) renders as "[Region] = UserContext.Region".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Migration;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticModelExtensions.cs")]
    public static class SemanticModelExtensions
    {
        /// <summary>
        /// Custom property key shared by GetCommandTimeout and SetCommandTimeout.
        /// </summary>
        private const string CommandTimeoutPropertyName = "CommandTimeout";

        public static int? GetCommandTimeout(this SemanticModel model)
        {
            int? r = null;

            CustomProperty property = model.CustomProperties.Find(CommandTimeoutPropertyName);
            // A property holding anything other than a boxed int, such as a long or a string, is
            // treated as absent and yields null.
            if (property != null &&
                property.Value is int)
            {
                r = (int) property.Value;
            }

            return r;
        }

        public static void SetCommandTimeout(this SemanticModel model, int? value)
        {
            CustomProperty property = model.CustomProperties.Find(CommandTimeoutPropertyName);
            // A null value removes the property; a non-null value creates it or overwrites it.
            // Null with no existing property changes nothing.
            if (property == null && value == null)
            {
                return;
            }

            if (value == null)
            {
                model.CustomProperties.Remove(property);
                return;
            }

            if (property == null)
            {
                property = new CustomProperty(CommandTimeoutPropertyName, value.Value);
                model.CustomProperties.Add(property);
            }
            else
            {
                property.Value = value.Value;
            }
        }

        public static string GetConnectionString(this SemanticModel model)
        {
            // Only the first data source is consulted.
            DataSource dataSource = model.DataSourceView.DataSources[0];
            // The provider check ignores case, so "sqlite" also yields "N/A" instead of the
            // connection string.
            return string.Equals(dataSource.Provider, "SQLITE", StringComparison.OrdinalIgnoreCase) ? "N/A" : dataSource.ConnectionString;
        }

        public static IEnumerable<Guid> GetEntitiesBySecurityFilter(this SemanticModel model, GrapeCity.DataModel.SemanticModeling.Definition.Attribute securityFilter)
        {
            // Entities without a default security filter are skipped. The filter's attribute is
            // compared with ==, and the query runs lazily each time the result is enumerated.
            return model.Entities.Where(x => x.DefaultSecurityFilter != null && x.DefaultSecurityFilter.Attribute == securityFilter)
                                 .Select(x => x.Id);
        }

        public static byte[] Serialize(this SemanticModel semanticModel)
        {
            using (var stream = new MemoryStream())
            {
                new SemanticModelDefinition(semanticModel).Save(stream);
                // ToArray copies the buffer before the using block disposes the stream.
                return stream.ToArray();
            }
        }
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticModelExtensions.cs")]
    public static class EntityExtension
    {
        private const string CollapseInRolesPropertyName = "CollapseInRoles";

        public static void SetCollapseInRelations(this Entity entity, bool value)
        {
            CustomProperty property = entity.CustomProperties.Find(CollapseInRolesPropertyName);
            // True stores the property with value true, creating it if missing; false removes it
            // if present.
            if (!value && property != null)
            {
                entity.CustomProperties.Remove(property);
            }
            else if (value && property == null)
            {
                property = new CustomProperty(CollapseInRolesPropertyName, true);
                entity.CustomProperties.Add(property);
            }
            else if (property != null)
            {
                property.Value = true;
            }
        }
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticModelExtensions.cs")]
    public static class RoleExtensions
    {
        public static Relation GetRelation(this Role role)
        {
            // Returns null for a null role, a role not bound through a RelationBinding, or a
            // binding whose name matches no relation.
            if (role == null)
            {
                return null;
            }

            var binding = role.Binding as RelationBinding;
            if (binding == null)
            {
                return null;
            }

            // The cast requires a relational data source view; any other view type throws
            // InvalidCastException.
            var dataSourceView = (RelationalDataSourceView)role.SemanticModel.DataSourceView;
            return dataSourceView.Relations.FirstOrDefault(x => x.Name == binding.Name);
        }
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticModelExtensions.cs")]
    public static class FormatExtension
    {
        public static string Format(this GrapeCity.DataModel.SemanticModeling.Definition.Binding binding)
        {
            ThrowIfNull(binding, "binding");
            return FormatBinding(binding.Name);
        }

        public static string FormatBinding(this string bindingName)
        {
            var tableName = DbTableName.ParseFromBinding(bindingName);
            // A parsed binding with schema dbo and table Orders gives "dbo_Orders"; without a
            // schema only the table name is returned.
            return string.IsNullOrEmpty(tableName.SchemaName) ? tableName.TableName : $"{tableName.SchemaName}_{tableName.TableName}";
        }

        public static string Format(this GrapeCity.DataModel.SemanticModeling.Definition.Expression expression)
        {
            ThrowIfNull(expression, "expression");
            // Expressions without a node render as their name.
            return expression.Node == null ? expression.Name : Format(expression.Node);
        }

        private static string Format(this ExpressionNode node)
        {
            if (node is FunctionNode) return Format((FunctionNode)node);
            if (node is AttributeReferenceNode) return Format((AttributeReferenceNode)node);
            if (node is LiteralNode) return Format((LiteralNode)node);
            // Node types other than function, attribute reference and literal fall back to
            // ToString.
            return node.ToString();
        }

        private static string Format(this FunctionNode node)
        {
            // EqualTo and NotEqualTo render infix from their first two arguments; any further
            // arguments are not shown.
            if (node.FunctionName == "EqualTo")
            {
                return $"{Format(node.Arguments[0])} = {Format(node.Arguments[1])}";
            }
            else if (node.FunctionName == "NotEqualTo")
            {
                return $"{Format(node.Arguments[0])} <> {Format(node.Arguments[1])}";
            }
            else if (node.FunctionName == "GetUserValue" || node.FunctionName == "GetUserValues")
            {
                var programStringValueNode = node.Arguments[0];
                // The key is the first argument's formatted text with all single quotes stripped.
                // Substring(7) drops the "tenant$" prefix, so 'tenant$Region' renders as
                // OrganizationContext.Region and 'Region' as UserContext.Region.
                var key = Format(programStringValueNode.Node).Replace("'", "");
                if (key.StartsWith("tenant$"))
                {
                    return $"OrganizationContext.{key.Substring(7)}";
                }
                return $"UserContext.{key}";
            }
            else if (node.FunctionName == "In" || node.FunctionName == "NotIn")
            {
                // The first argument is the tested value and the rest form the list, e.g. "[Color]
                // In ('Red', 'Blue')".
                return $"{Format(node.Arguments[0])} {node.FunctionName} ({string.Join(", ", node.Arguments.Skip(1).Select(Format).ToArray())})";
            }
            else
                return $"{node.FunctionName}({string.Join(", ", node.Arguments.Select(Format).ToArray())})";
        }

        private static string Format(this AttributeReferenceNode node)
        {
            return $"[{node.Attribute.Name}]";
        }

        private static string Format(this LiteralNode node)
        {
            string format;
            // Numbers, dates and booleans render unquoted, strings in single quotes, and
            // Unspecified always renders NULL whatever the value. Any other data type throws
            // ArgumentOutOfRangeException.
            switch (node.DataType)
            {
                case DataType.DateTime:
                case DataType.Float:
                case DataType.Decimal:
                case DataType.Integer:
                case DataType.Boolean:
                    format = "{0}";
                    break;
                case DataType.Unspecified:
                    format = "NULL";
                    break;
                case DataType.String:
                    format = "'{0}'";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Values are formatted with the current UI culture, so decimal separators and date
            // layout vary by culture.
            return string.Format(CultureInfo.CurrentUICulture, format, node.Value);
        }

        private static void ThrowIfNull(Object arg, string argName)
        {
            if (arg == null)
                throw new ArgumentNullException(argName);
        }
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticModelExtensions.cs")]
    public static class TypeConversionsExtension
    {
        public static DataType ToSemanticType(this Type type)
        {
            // Every signed and unsigned integer width maps to Integer, and Char maps to String.
            // Any other type code, such as Object or Empty, falls through to
            // NotSupportedException.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return DataType.Boolean;

                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return DataType.Integer;

                case TypeCode.Char:
                case TypeCode.String:
                    return DataType.String;

                case TypeCode.DateTime:
                    return DataType.DateTime;

                case TypeCode.Decimal:
                    return DataType.Decimal;

                case TypeCode.Single:
                case TypeCode.Double:
                    return DataType.Float;
            }

            throw new NotSupportedException("Procedure parameter type is not supported.");
        }
    }

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticModelExtensions.cs")]
    public static class AttributeExtension
    {
        public static string CreatePath(this AttributeReference attributeReference)
        {
            // Role ids along the path are joined by "/" and the attribute id comes last. For roles
            // r1, r2 and attribute a the result is "r1/r2/a"; a null or empty path gives just the
            // attribute id.
            string pathPart = attributeReference.Path != null
                ? string.Join("/", attributeReference.Path.Select(x => x.RoleId.ToString()).ToArray())
                : null;

            if (!string.IsNullOrEmpty(pathPart))
                pathPart += "/";

            return pathPart + attributeReference.Attribute.Id.ToString();
        }
    }
}
