using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// The members take the implicit values 0, 1 and 2, so reordering them changes their numbers.
    /// </summary>
    public enum ResourceType
    {
        //System.Drawing.Image
        Image,
        // JavaScript and CSS are other names the server uses for Js and Css; each comes before
        // its member so that ToString keeps writing Js and Css.
        JavaScript,
        //文本类型资源
        Js = JavaScript,
        CSS,
        Css = CSS,
        // Document attachments (thumbnails), resources stored with an export package, and
        // other binary data.
        Attachment,
        Local,
        Binary
    }

    

    /// <summary>
    /// Members that change data take a storage session from the caller, while GetResource does not
    /// and may return null. The two AddResource overloads differ only in having one owner id or
    /// many. Links to owners can also be added or removed later through AddResourceReferences and
    /// DeleteResourceReferences.
    /// </summary>
    public interface IResourceService
    {
        /// <summary>
        /// 添加资源
        /// </summary>
        /// <param name="resourceType">资源类型</param>
        /// <param name="moudle">资源所属模块</param>
        /// <param name="data">资源数据</param>
        /// <param name="ownerEntityId">资源关联的对象id</param>
        /// <returns>资源唯一id</returns>
        string AddResource(ResourceType resourceType, string moudle, byte[] data,
            string ownerEntityId, IStorageSession storageSession);

        /// <summary>
        /// 添加资源
        /// </summary>
        /// <param name="resourceType">资源类型</param>
        /// <param name="moudle">资源所属模块</param>
        /// <param name="data">资源数据</param>
        /// <param name="ownerEntityIds">资源关联的对象ids</param>
        /// <returns>资源唯一id</returns>
        string AddResource(ResourceType resourceType, string moudle, byte[] data,
            string[] ownerEntityIds, IStorageSession storageSession);

        /// <summary>
        /// 删除资源
        /// </summary>
        /// <param name="resourceIds">需要删除的资源ids</param>
        /// <returns></returns>
        bool DeleteResources(string[] resourceIds, IStorageSession storageSession);

        /// <summary>
        /// 更改资源data
        /// </summary>
        /// <param name="resourceId">资源id</param>
        /// <param name="data">资源数据</param>
        /// <returns></returns>
        bool UpdateResourceData(string resourceId, byte[] data, IStorageSession storageSession);

        /// <summary>
        /// 添加资源与所属对象之间的关系
        /// </summary>
        /// <param name="resourceReferenceViewModels"></param>
        /// <param name="storageSession"></param>
        bool AddResourceReferences(ResourceReferenceViewModel[] resourceReferenceViewModels, IStorageSession storageSession);

        /// <summary>
        /// 删除资源与所属对象之间的关系
        /// </summary>
        /// <param name="resourceReferenceViewModels"></param>
        /// <param name="storageSession"></param>
        bool DeleteResourceReferences(ResourceReferenceViewModel[] resourceReferenceViewModels, IStorageSession storageSession);

        /// <summary>
        /// 获取资源数据
        /// </summary>
        /// <param name="resourceId">资源id</param>
        /// <returns></returns>
        ResourceViewModel? GetResource(string resourceId);
    }
}
