/*
 * Stores one avatar image per user, keyed by user ID. Lookups go straight to the context by key.
 * AddOrUpdateAsync either replaces the image and timestamp of an existing row or inserts a new
 * one, and saves at once in both cases.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// 用户头像管理服务类
    /// </summary>
    public class UserAvatarManagementService : ModelManagementServiceBase<string, UserAvatarModel, UserAvatarModel>,
        IUserAvatarManagementService
    {
        /// <summary>
        /// 用户头像管理服务类
        /// </summary>
        /// <param name="dbContext">数据库上下文</param>
        public UserAvatarManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// 根据用户ID查找头像
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>头像模型</returns>
        public Task<UserAvatarModel?> FindByUserIdAsync(string userId)
        {
            // FindAsync first checks entities already tracked by the context, then queries by
            // primary key. It yields null when the user has no avatar.
            return DbContext.UserAvatar.FindAsync(userId).AsTask();
        }

        /// <summary>
        /// 添加或更新头像
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="image">头像图像</param>
        /// <returns></returns>
        public async Task AddOrUpdateAsync(string userId, byte[] image)
        {
            var userAvatar = await DbContext.UserAvatar.FindAsync(userId);
            if (userAvatar != null)
            {
                userAvatar.Image = image;
                // The timestamp is the server's local time from DateTime.Now, not UTC.
                userAvatar.LastModified = DateTime.Now;
                DbContext.UserAvatar.Update(userAvatar);
                await DbContext.SaveChangesAsync();
            }
            else
            {
                // A new row gets the same local-time stamp as an update, so LastModified always
                // holds the time of the latest write.
                await DbContext.UserAvatar.AddAsync(new UserAvatarModel(userId, image, DateTime.Now));
                await DbContext.SaveChangesAsync();
            }
        }
    }
}
