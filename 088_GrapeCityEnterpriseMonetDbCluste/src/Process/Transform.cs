/*
 * Checks each entity's declared CLR type names and converts row values whose column type differs
 * from the type the model expects. ProcessAsync wraps the previous stage's RowBasedData sequence
 * with the lazy TransformDatas iterator and sets it as state for the next stage. No check or
 * conversion runs until a later stage enumerates that sequence. Entities with missing or
 * unsupported type names are reported as failures on the ambient context and left out of the
 * sequence. The others go through TransformSingleData, which returns the input unchanged when
 * every type already matches; otherwise TransformRows converts values cell by cell and logs the
 * start and end of the work.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using GrapeCity.Enterprise.MonetDb.Cluster.FunctionalitiesExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process
{
    /// <summary>
    /// 数据转换的处理流水线
    /// </summary>
    internal class Transform : IPipelineStage
    {
        private readonly StageCallDelegate _next;

        public Transform(StageCallDelegate next)
        {
            _next = next;
        }

        public async Task ProcessAsync(GetDataContext getDataContext)
        {
            var rowBasedDatas = getDataContext.GetPrevState<IEnumerable<RowBasedData>>();
            var transformedDatas = TransformDatas(rowBasedDatas);

            getDataContext.SetState(transformedDatas);
            await _next.Invoke(getDataContext).ConfigureAwait(false);
        }

        /// <summary>
        /// 支持的数据类型
        /// </summary>
        static readonly HashSet<TypeCode> SupportedTypes = new HashSet<TypeCode>
        {
            TypeCode.Boolean,
            TypeCode.Char,
            TypeCode.String,
            TypeCode.Int16,
            TypeCode.UInt16,
            TypeCode.Int32,
            TypeCode.UInt32,
            TypeCode.Int64,
            TypeCode.UInt64,
            TypeCode.Single,
            TypeCode.Double,
            TypeCode.Decimal,
            TypeCode.Byte,
            TypeCode.SByte,
            TypeCode.DateTime
        };

        /// <summary>
        /// 支持的 Object 子类型
        /// </summary>
        static readonly Dictionary<TypeCode, HashSet<Type>> SupportedSubTypes = new Dictionary<TypeCode, HashSet<Type>>
        {
            { TypeCode.Object, new HashSet<Type> { typeof(TimeSpan), typeof(DateTimeOffset), typeof(Guid) } },
        };

        /// <summary>
        /// An attribute is valid when its type code is in SupportedTypes, or when its code has a
        /// subtype set (only Object has one) that contains the exact type. A missing name takes
        /// precedence: if any attribute lacks a type name, only that failure is recorded, even when
        /// other attributes are also invalid.
        /// </summary>
        private IEnumerable<RowBasedData> TransformDatas(IEnumerable<RowBasedData> rowBasedDatas)
        {
            foreach (var rowBasedData in rowBasedDatas)
            {
                var missClrTypeAttributes = new List<IAttribute>();
                var invalidTypeAttributes = new List<IAttribute>();

                foreach (var attr in rowBasedData.Entity.Attributes)
                {
                    if (string.IsNullOrEmpty(attr.CLRDataTypeName))
                    {
                        missClrTypeAttributes.Add(attr);
                        continue;
                    }

                    // Type.GetType returns null for a name it cannot resolve, and
                    // GetTypeCode(null) gives TypeCode.Empty, which neither table holds, so such
                    // names end up invalid. "System.Guid" has code Object and passes through the
                    // subtype set, while another Object type such as "System.Uri" fails.
                    var clrType = Type.GetType(attr.CLRDataTypeName);
                    var typeCode = Type.GetTypeCode(clrType);
                    if (SupportedTypes.Contains(typeCode))
                    {
                        continue;
                    }
                    var subTypeCodeExist = SupportedSubTypes.TryGetValue(typeCode, out var subTypes);
                    if (subTypeCodeExist && subTypes.Contains(clrType))
                    {
                        continue;
                    }

                    invalidTypeAttributes.Add(attr);
                }

                if (missClrTypeAttributes.Count > 0)
                {
                    var ex = Exceptions.MissClrTypeName()
                        .AddInfo("attributes", missClrTypeAttributes.Select(p => p.Name).ToArray());
                    // The failure is recorded on GetDataContext.Current. Nothing is yielded for
                    // this entity, and enumeration continues with the next one.
                    GetDataContext.Current.AddFailResult(rowBasedData.Entity, ex, typeof(Transform));
                }
                else if (invalidTypeAttributes.Count > 0)
                {
                    var ex = Exceptions.UnsupportedClrTypeName()
                        .AddInfo("attributes", invalidTypeAttributes.Select(p => p.Name).ToArray())
                        .AddInfo("typeNames", invalidTypeAttributes.Select(p => p.CLRDataTypeName).ToArray());
                    GetDataContext.Current.AddFailResult(rowBasedData.Entity, ex, typeof(Transform));
                }
                else
                {
                    yield return TransformSingleData(rowBasedData);
                }
            }
        }

        /// <summary>
        /// Target types come from each attribute's modelled DataType and source types from each
        /// column's CsharpType. The two are paired by index, so the attribute and column lists are
        /// expected to have the same length and order. When every pair matches, the original object
        /// is returned and no row is copied.
        /// </summary>
        private RowBasedData TransformSingleData(RowBasedData rowBasedData)
        {
            var transformedTypes = rowBasedData.Entity.Attributes.Select(p => p.DataType.GetCLRType()).ToArray();
            var originalTypes = rowBasedData.Columns.Select(p => p.CsharpType).ToArray();
            if (transformedTypes.Select((type, index) => (type, index)).All(tuple => tuple.type == originalTypes[tuple.index]))
            {
                return rowBasedData;
            }

            var entity = rowBasedData.Entity;
            var attributes = entity.Attributes;
            // The new columns take the target type. Rows is lazy, so values are converted only
            // when a consumer enumerates them.
            return new RowBasedData
            {
                Entity = entity,
                Columns = rowBasedData.Columns.Select((col, index) => (col.ColumnName, transformedTypes[index], transformedTypes[index].GetDataType())).ToList(),
                Rows = TransformRows(entity, rowBasedData.Rows, transformedTypes, originalTypes),
            };
        }

        /// <summary>
        /// Per-column flags are computed once, so unchanged columns are copied as they are. The
        /// (name, from, to) list records only the columns that differ and is used solely for the
        /// begin log.
        /// </summary>
        private IEnumerable<object[]> TransformRows(IEntity entity, IEnumerable<object[]> rows, Type[] transformedTypes, Type[] originalTypes)
        {
            var conversions = new List<(string, Type, Type)>();
            var needTransformed = new bool[transformedTypes.Length];
            for (var i = 0; i < transformedTypes.Length; ++i)
            {
                if (transformedTypes[i] == originalTypes[i])
                {
                    needTransformed[i] = false;
                    continue;
                }
                needTransformed[i] = true;
                conversions.Add((entity.Attributes[i].Name, originalTypes[i], transformedTypes[i]));
            }
            
            var rowCount = 0L;
            foreach (var row in rows)
            {
                // The begin log is written on the first row only, so an empty row set logs neither
                // a begin nor an end.
                if (rowCount == 0)
                {
                    GetDataContext.Current?.LogBeginTransform(entity, conversions);
                }

                // Each row gets a new array; the input row is not modified.
                var transformedRow = new object[row.Length];
                for (var i = 0; i < row.Length; ++i)
                {
                    var value = row[i];
                    var transformedType = transformedTypes[i];
                    var originalType = originalTypes[i];

                    if (!needTransformed[i])
                    {
                        transformedRow[i] = value;
                        continue;
                    }

                    object transformedValue = value;
                    // Null and DBNull values are kept as they are rather than converted.
                    if (value != null && value != DBNull.Value)
                    {
                        try
                        {
                            transformedValue = ConvertUtil.ChangeType(value, transformedType);
                        }
                        catch (Exception ex)
                        {
                            // Row and column are 1-based in the error: a failure in the third cell
                            // of the first row reports Row 1, Col 3. The exception ends
                            // enumeration for the consumer.
                            throw Exceptions.InvalidConversion(ex)
                                .AddInfo("Row", rowCount + 1)
                                .AddInfo("Col", i + 1)
                                .AddInfo("Value", value)
                                .AddInfo("OriginalType", originalType)
                                .AddInfo("ConversionType", transformedType)
                                .AddInfo("EntityName", entity.Name);
                        }
                    }
                    transformedRow[i] = transformedValue;
                }
                yield return transformedRow;
                // The count rises only after the consumer takes the row. If the consumer stops
                // early, the code after the loop never runs and no end log is written.
                rowCount++;
            }

            if (rowCount > 0)
            {
                GetDataContext.Current?.LogEndTransform(entity, rowCount);
            }
        }
    }
}
