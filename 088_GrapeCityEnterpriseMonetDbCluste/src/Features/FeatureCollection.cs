/*
 * Stores pipeline features in a thread-safe map keyed by type, with a revision counter that moves
 * on each change. IDataStatisticsFeature is one such feature: it works per entity to compute and
 * encode difference values and to build the remote query filter for incremental updates.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features
{
    internal interface IDataStatisticsFeature
    {
        //获取上一次计算的差分值
        void DecodePreviousValues(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity, string content);

        //获取本次计算的差分值字符串，供写入数据库
        string EncodeCurrentValues(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity);

        //增量计算差分值
        void WalkThrough(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity, object[] values);

        //表初始化
        void StartStatistics(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity, Type[] dataTypes);

        //返回 查询条件
        //      > 23
        string GenerateRemoteQueryWhereClause(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity,
            GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IDataSourceUtility dsUtil,
            out ValueTuple<string, object>[] parameters);

        bool SupportIncrementalUpdate(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity);

        //是否有增量设定 ： 统计数据 && 有基源差分
        bool ExistIncrementalUpdateSetting(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity);

        void SetPreviousRowNo(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity, long rowNo);

        long? GetCurrentRowNo(GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity);
    }

    public interface IFeatureCollection : IEnumerable<KeyValuePair<Type, object>>
    {
        bool IsReadOnly { get; }

        int Revision { get; }

        object this[Type key] { get; set; }

        TFeature Get<TFeature>();

        void Set<TFeature>(TFeature instance);
    }

    /// <summary>
    /// Features keyed by their type; setting null removes one.
    /// </summary>
    public class FeatureCollection : IFeatureCollection
    {
        private readonly ConcurrentDictionary<Type, object> _features = new ConcurrentDictionary<Type, object>();
        /// <summary>
        /// Bumped once per stored value and once per removal that actually found a key; removing a
        /// missing key leaves it unchanged. Example: set A (1), set A again (2), set A to null (3),
        /// set A to null again (still 3).
        /// </summary>
        private volatile int _revision;

        public bool IsReadOnly => false;

        public int Revision => _revision;

        public object this[Type key]
        {
            // A missing key reads as null rather than throwing.
            get => _features.TryGetValue(key, out var value) ? value : null;
            set
            {
                if (value == null)
                {
                    if (_features.TryRemove(key, out _))
                    {
                        _revision++;
                    }
                    return;
                }

                _features[key] = value;
                _revision++;
            }
        }

        /// <summary>
        /// When nothing is stored, the null is cast to TFeature, which gives null for reference
        /// types but throws for value types.
        /// </summary>
        public TFeature Get<TFeature>() => (TFeature)this[typeof(TFeature)];

        public void Set<TFeature>(TFeature instance) => this[typeof(TFeature)] = instance;

        /// <summary>
        /// Enumerates the ConcurrentDictionary directly, without a lock, so changes made during
        /// enumeration may or may not appear.
        /// </summary>
        public IEnumerator<KeyValuePair<Type, object>> GetEnumerator() => _features.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
