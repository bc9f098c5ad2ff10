/*
 * Presents a semantic model reader through the extensibility IDataReader, taking the field list
 * from an IFieldInfoProvider rather than from the wrapped reader. Field indexes from callers are
 * turned into names through that provider, then into the wrapped reader's own ordinals, so the two
 * column orders need not match. GetValue returns one of three things: a plain value, the values of
 * a field's related fields joined into one string, or an Aggregate built from those raw values
 * when the provider maps the field to an aggregate function. Read and Dispose pass straight
 * through to the wrapped reader.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using SemanticModelDataProvider.Aggregates;
using SemanticModelDataProvider.Query.Interfaces;

namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// 适配器类，用于将 GrapeCity.DataModel.SemanticModeling.Data.IDataReader
    /// 适配到 GrapeCity.SemanticModelDataProvider.Extensibility.Data.IDataReader
    /// </summary>
    public sealed class NewSemanticModelDataReaderAdapter : IDataReader
    {
        /// <summary>
        /// Joins related field values in GetValues; for example, values 1 and null give "1|".
        /// </summary>
        private const string ValuesSeparator = "|";
        private readonly GrapeCity.DataModel.SemanticModeling.Data.IDataReader _semanticReader;
        /// <summary>
        /// Supplies the field count, names, ordinals, related fields and aggregate functions, and
        /// is shared unchanged with nested readers created by GetData.
        /// </summary>
        private readonly IFieldInfoProvider _fieldInfoProvider;
        
        internal NewSemanticModelDataReaderAdapter(GrapeCity.DataModel.SemanticModeling.Data.IDataReader semanticReader, IFieldInfoProvider fieldInfoProvider)
        {
            if (semanticReader == null)
            {
                throw new ArgumentNullException("semanticReader");
            }
            if (fieldInfoProvider == null)
            {
                throw new ArgumentNullException("fieldInfoProvider");
            }
            _semanticReader = semanticReader;
            _fieldInfoProvider = fieldInfoProvider;
        }

        /// <summary>
        /// 获取字段数量
        /// </summary>
        public int FieldCount
        {
            get { return _fieldInfoProvider.FieldCount; }
        }

        /// <summary>
        /// 读取下一条记录
        /// </summary>
        /// <returns>是否成功读取</returns>
        public bool Read()
        {
            return _semanticReader.Read();
        }

        /// <summary>
        /// 获取指定字段的类型
        /// </summary>
        /// <param name="fieldIndex">字段序号</param>
        /// <returns>字段类型</returns>
        public Type GetFieldType(int fieldIndex)
        {
            var fieldName = GetName(fieldIndex);
            var ordinal = _semanticReader.GetOrdinal(fieldName);
            // Falls back to object when the wrapped reader reports a negative ordinal for the
            // name.
            if (ordinal >= 0)
            {
                return _semanticReader.GetFieldType(ordinal);
            }
            return typeof(object);
        }

        /// <summary>
        /// 获取指定字段的名称
        /// </summary>
        /// <param name="fieldIndex">字段序号</param>
        /// <returns>字段名称</returns>
        public string GetName(int fieldIndex)
        {
            return _fieldInfoProvider.GetName(fieldIndex);
        }

        /// <summary>
        /// 获取字段序号
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <returns>字段序号</returns>
        public int GetOrdinal(string fieldName)
        {
            return _fieldInfoProvider.GetOrdinal(fieldName);
        }

        /// <summary>
        /// 获取指定字段的值
        /// </summary>
        /// <param name="fieldIndex">字段序号</param>
        /// <returns>字段值</returns>
        public object GetValue(int fieldIndex)
        {
            var fieldName = GetName(fieldIndex);
            var aggregateFunction = _fieldInfoProvider.GetAggregateFunction(fieldName);
            // Aggregated fields return an Aggregate built from raw states, not a string. The same
            // column can therefore yield different types depending on the provider's mapping.
            if (aggregateFunction != AggregateFunction.None)
            {
                // 只在 AggregateFunction 类型不为None时，才进行聚合。
                var aggregate = AggregateFactory.CreateAggregate(
                    function: aggregateFunction,
                    states: GetStates(fieldName));
                return aggregate;
            }
            
            var value = GetValues(fieldName);
            
            return value;
        }

        /// <summary>
        /// 获取指定字段的数据读取器
        /// </summary>
        /// <param name="fieldIndex">字段序号</param>
        /// <returns>数据读取器</returns>
        public IDataReader GetData(int fieldIndex)
        {
            // The nested reader reuses this reader's field info provider, so its field names and
            // aggregate mapping are resolved against the parent's fields.
            return new NewSemanticModelDataReaderAdapter(_semanticReader.GetData(fieldIndex), _fieldInfoProvider);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Null-conditional even though the constructor already rejects a null reader.
            // Disposing the adapter disposes the wrapped reader.
            _semanticReader?.Dispose();
        }

        /// <summary>
        /// 获取指定字段的值列表
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <returns>值列表</returns>
        private object GetValues(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException(nameof(fieldName));
            }
            var relatedFields = _fieldInfoProvider.GetRelatedFields(fieldName);
            if (relatedFields.Length == 0)
            {
                // With no related fields, the wrapped value is returned unchanged and keeps its
                // type; only the related-field branch produces a string.
                return _semanticReader.GetValue(_semanticReader.GetOrdinal(fieldName));
            }

            var values = new string[relatedFields.Length];
            for (var i = 0; i < relatedFields.Length; i++)
            {
                var ordinal = _semanticReader.GetOrdinal(relatedFields[i]);
                var value = _semanticReader.GetValue(ordinal);
                // A null value becomes an empty string, so each related field still keeps its slot
                // between separators.
                values[i] = value?.ToString() ?? string.Empty;
            }
            
            return string.Join(ValuesSeparator, values);
        }

        /// <summary>
        /// 获取指定字段的聚合状态
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <returns>聚合状态列表</returns>
        private object[] GetStates(string fieldName)
        {
            var states = new System.Collections.Generic.List<object>();
            var relatedFields = _fieldInfoProvider.GetRelatedFields(fieldName);
            // Uses the same source columns as GetValues but keeps the values as raw objects, nulls
            // included, for Variant conversion in AggregateFactory.
            if (relatedFields.Length == 0)
            {
                states.Add(_semanticReader.GetValue(_semanticReader.GetOrdinal(fieldName)));
            }
            else
            {
                var relatedStates = relatedFields.Select(relatedField => _semanticReader.GetValue(_semanticReader.GetOrdinal(relatedField)));
                states.AddRange(relatedStates);
            }

            return states.ToArray();
        }
    }
}
