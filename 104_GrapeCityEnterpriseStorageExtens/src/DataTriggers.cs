using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// 定义分发插入事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface IInsertingEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象
        /// </summary>
        public Envelope<T> Envelope { get; }
    }

    /// <summary>
    /// 定义分发插入后事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface IInsertedEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象快照
        /// </summary>
        public Envelope<T> EnvelopeSnapshot { get; }
    }

    /// <summary>
    /// 定义分发更新事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface IUpdatingEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象
        /// </summary>
        public Envelope<T> Envelope { get; }
    }

    /// <summary>
    /// 定义分发更新后事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface IUpdatedEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象
        /// </summary>
        public Envelope<T> EnvelopeSnapshot { get; }
    }

    /// <summary>
    /// 定义分发删除事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface IDeletingEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象
        /// </summary>
        public Envelope<T> Envelope { get; }
    }

    /// <summary>
    /// 定义分发删除后事件的参数
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    public interface IDeletedEnvelopeEventArg<T>
    {
        /// <summary>
        /// 存储Session
        /// </summary>
        public IStorageSession Session { get; }
        /// <summary>
        /// 存储封装对象快照
        /// </summary>
        public Envelope<T> EnvelopeSnapshot { get; }
    }
}
