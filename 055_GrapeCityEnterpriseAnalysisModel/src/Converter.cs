/*
 * Extension methods that map analysis-model enums and attributes to the query layer's types.
 * Relation types become source/target cardinality pairs or their reverse, and an attribute's
 * logical type plus its CLR type name become a query DataType paired with the CLR type. The
 * relation helpers find the entity at each end of a relation from its first attribute.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System.Linq;
using IAttribute = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IAttribute;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
	internal static class Converter
    {
        /// <summary>
        /// Returns (source, target) cardinalities; Optional maps to Cardinality.Zero, e.g.
        /// MultiToOptional gives (Multi, Zero), and any unlisted value falls back to (One, One).
        /// </summary>
        internal static System.ValueTuple<Cardinality, Cardinality> Convert(this RelationType relType)
        {
            switch (relType)
            {
                case RelationType.OneToOne:
                    return (Cardinality.One, Cardinality.One);
                case RelationType.OneToMulti:
                    return (Cardinality.One, Cardinality.Multi);
                case RelationType.OptionalToMulti:
                    return (Cardinality.Zero, Cardinality.Multi);
                case RelationType.MultiToOne:
                    return (Cardinality.Multi, Cardinality.One);
                case RelationType.MultiToOptional:
                    return (Cardinality.Multi, Cardinality.Zero);
                default:
                    return (Cardinality.One, Cardinality.One);
            }
        }


        // OneToMulti -> MultiToOne -> OneToMulti
        internal static RelationType Reverse(this RelationType relType)
        {
            switch (relType)
            {
                case RelationType.OneToOne:
                    return RelationType.OneToOne;
                case RelationType.OneToMulti:
                    return RelationType.MultiToOne;
                case RelationType.MultiToOne:
                    return RelationType.OneToMulti;
                case RelationType.MultiToOptional:
                    return RelationType.OptionalToMulti;
                case RelationType.OptionalToMulti:
                    return RelationType.MultiToOptional;
                default:
                    return RelationType.OneToOne;
            }
        }

        internal static System.ValueTuple<DataType,Type> GetDataType(this IAttribute attr)
        {
            // Without a CLR type name the type stays object and the code stays Empty, so only the
            // logical type decides. Type.GetType returns null for a name it cannot resolve, and
            // Type.GetTypeCode(null) is Empty, so an unresolved name also leaves the logical type
            // in charge, with a null type returned.
            System.Type type = typeof(object);
            TypeCode typeCode = TypeCode.Empty;
            if (!string.IsNullOrEmpty(attr.CLRDataTypeName))
            {
                type = System.Type.GetType(attr.CLRDataTypeName);
                typeCode= Type.GetTypeCode(type);
            }

            // A Date attribute held as System.TimeSpan is reported as a string, ahead of every
            // other rule.
            if (attr.DataType == AttributeLogicalDataType.Date && "System.TimeSpan" == attr.CLRDataTypeName)
                return (DataType.String, type);

            //根据底层数据库类型和当前逻辑类型计算期望的数据类型
            if (attr.DataType == AttributeLogicalDataType.Unknown && typeCode != TypeCode.Empty)
            {
                // E.g. Unknown with System.Int32 gives (Int64, typeof(int)); a non-numeric code
                // such as String gives Decimal and replaces the CLR type with decimal.
                switch (typeCode)
                {
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        return (DataType.Int64, type);
                    case TypeCode.Single:
                    case TypeCode.Double:
                        return (DataType.Double, type);
                    case TypeCode.Decimal:
                        return (DataType.Decimal, type);
                    default:
                        return (DataType.Decimal, typeof(decimal));
                }
            }
            return (attr.DataType.Convert(), type);
        }

        internal static DataType Convert(this AttributeLogicalDataType t)
        {
            switch (t)
            {
                // Unknown and every unlisted value get fixed fallbacks here (Decimal and
                // DateTime), and Guid is carried as a string.
                case AttributeLogicalDataType.Unknown: return DataType.Decimal;
                case AttributeLogicalDataType.Date: return DataType.DateTime;
                case AttributeLogicalDataType.Boolean: return DataType.Boolean;
                case AttributeLogicalDataType.Blob: return DataType.Binary;
                case AttributeLogicalDataType.Numeric: return DataType.Number;
                case AttributeLogicalDataType.Text: return DataType.String;
                case AttributeLogicalDataType.Guid: return DataType.String;
                default: return DataType.DateTime;
            }
        }

        internal static GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity SourceEntity(this GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IRelation relation)
        {
            // Expects at least one source attribute: with none, FirstOrDefault yields null and
            // reading OwnerEntity throws.
            var attr = relation.Sources.FirstOrDefault();
            return attr.OwnerEntity;
        }

        internal static GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity TargetEntity(this GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IRelation relation)
        {
            // Same rule for the targets: the first target attribute's owner is taken as the target
            // entity.
            var attr = relation.Targets.FirstOrDefault();
            return attr.OwnerEntity;
        }
    }
}
