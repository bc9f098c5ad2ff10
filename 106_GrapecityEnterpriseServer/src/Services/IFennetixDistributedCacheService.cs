using Microsoft.Extensions.Caching.Distributed;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// 分布式缓存服务接口定义添加了2个方法: 
    /// 1.以流的形式存储缓存，因为内置的方法以字节数组的形式存储，在部分场景下性能不如流式存储的高效。示例场景如存储打印结果文件缓存。随之添加了2个对应的扩展方法。
    /// 2.判断缓存存在的方法Exist， 用以高效检测而不是获取缓存并判断是否为Null
    /// </summary>
    public interface IFennetixDistributedCacheService : IDistributedCache
    {
        /// <summary>
        /// This interface extends IDistributedCache, so the byte-array Get, Set, Refresh and Remove
        /// members are still present. The stream, Exist and option-taking Refresh members are added
        /// alongside them. EnableAutoSliding is read-only here and cannot be changed through this
        /// interface. The Refresh overloads that take options differ from
        /// IDistributedCache.Refresh(key), which takes only a key. All async members default their
        /// token to none. Stream reads return null when there is no entry. Passing a null stream to
        /// SetStream or SetStreamAsync clears the value, so it is not an error.
        /// </summary>
        bool EnableAutoSliding { get; }

        /// <summary>
        /// 获取对应的缓存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        Stream? GetStream(string key);

        /// <summary>
        /// 异步获取对应的缓存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<Stream?> GetStreamAsync(string key, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// 设置缓存, 注意DistributedCacheEntryOptions中的每个个性化设置会影响所有其它缓存对象，所以建议设置为null采用缺省设置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="stream">设置null可以清除对应的缓存值</param>
        /// <param name="options"></param>
        void SetStream(string key, Stream? stream, DistributedCacheEntryOptions options);

        /// <summary>
        /// 异步设置缓存, 注意DistributedCacheEntryOptions中的每个个性化设置会影响所有其它缓存对象，所以建议设置为null采用缺省设置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="stream">设置null可以清除对应的缓存值</param>
        /// <param name="options"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task SetStreamAsync(string key, Stream? stream, DistributedCacheEntryOptions options, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// 高效判断是否存在对应的缓存，免去获取缓存并判断是否为Null的大开销
        /// </summary>
        /// <param name="key"></param>
        /// <returns>如果存在则为True， 否会会反会False</returns>
        bool Exist(string key);

        /// <summary>
        /// 异步高效判断是否存在对应的缓存，免去获取缓存并判断是否为Null的大开销
        /// </summary>
        /// <param name="key"></param>
        /// <param name="token"></param>
        /// <returns>如果存在则为True， 否会会反会False</returns>
        Task<bool> ExistAsync(string key, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// 刷新滑动时间。设置缓存时可以设置缓存存在的最长时间，以及滑动时间。滑动时间意味着如果在这个时间内没有任何人使用过这个缓存，则失效。每使用一次则滑动时间会被刷新回最大
        /// 使用此方法可以更新滑动时间而不需要重复传某个key的内容
        /// 注意DistributedCacheEntryOptions中的每个个性化设置会影响所有其它缓存对象，所以建议设置为null采用缺省设置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="options"></param>
        void Refresh(string key, DistributedCacheEntryOptions options);

        /// <summary>
        /// 异步刷新滑动时间。设置缓存时可以设置缓存存在的最长时间，以及滑动时间。滑动时间意味着如果在这个时间内没有任何人使用过这个缓存，则失效。每使用一次则滑动时间会被刷新回最大
        /// 使用此方法可以更新滑动时间而不需要重复传某个key的内容
        /// 注意DistributedCacheEntryOptions中的每个个性化设置会影响所有其它缓存对象，所以建议设置为null采用缺省设置</summary><param name="key"></param>
        /// <param name="options"></param>
        /// <param name="token"></param>
        Task RefreshAsync(string key, DistributedCacheEntryOptions options, CancellationToken token = default(CancellationToken));
    }
}
