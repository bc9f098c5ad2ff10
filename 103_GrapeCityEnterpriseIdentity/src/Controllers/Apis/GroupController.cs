/*
 * Serves admin-only HTTP endpoints for groups: listing them, building a group tree, and creating,
 * renaming, moving and deleting groups. It also reads and changes a group's members and lists a
 * user's group paths. Most actions validate route and body values first and return 400 on empty
 * ones; actions on a group's members also confirm the group exists through _groupService before
 * calling _userGroupService. After any membership change the action re-reads the group's users and
 * returns them converted with ToBizModel. Service exceptions are mostly returned as 400 with the
 * exception message; the tree endpoint uses 500.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    [Route("api/v1/groups")]
    [Authorize(Policy = "AdminOnly")]
    public class GroupController : NoCacheControllerBase
    {
        /// <summary>
        /// Used only by GetUserGroupPaths to confirm the user exists.
        /// </summary>
        private readonly IUserManagementService _userService;

        private readonly IGroupManagementService _groupService;

        /// <summary>
        /// Handles membership: adding, removing, replacing and listing a group's users, and listing
        /// a user's group paths.
        /// </summary>
        private readonly IUserGroupManagementService _userGroupService;

        public GroupController(IUserManagementService userService, IGroupManagementService groupService, IUserGroupManagementService userGroupService)
        {
            _userService = userService;
            _groupService = groupService;
            _userGroupService = userGroupService;
        }

        /// <summary>
        /// 获取所有群组列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> GetAllGroups()
        {
            // No filtering or paging here; ToList materializes the full set before it is
            // serialized.
            var groups = await _groupService.GetAllAsync();
            return Ok(groups.ToList());
        }

        /// <summary>
        /// 获取租户权限组树
        /// </summary>
        /// <returns></returns>
        [HttpGet("tree")]
        public async Task<IActionResult> GetRootGroupTree()
        {
            try
            {
                // The tree always starts from this fixed id string, so the response does not vary
                // with the caller or any route value.
                var tree = await _groupService.GenerateGroupTreeAsync("49AB81A6-A925-4597-9B66-7F045D079601");
                return Ok(tree);
            }
            catch (Exception ex)
            {
                // Unlike the other actions, a service failure here becomes status 500, not 400.
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// 获取群组详细信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet("{id}")]
        public async Task<IActionResult> GetGroup(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest("Invalid parameters.");
            }

            // A missing group returns 404 here, whereas the other actions report a missing group
            // as 400.
            var group = await _groupService.FindAsync(id);
            if (group == null)
            {
                return NotFound($"Group with id '{id}' does not exist.");
            }

            return Ok(group);
        }

        /// <summary>
        /// 新增群组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> AddGroup([FromBody] AddGroupBizModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return BadRequest("Group name can not be empty.");
            }

            // The creator id comes from the caller's 'userid' claim. First throws if the claim is
            // absent, and because this line sits outside the try block, that exception is not
            // turned into a 400.
            var userId = this.User.Claims.First(c => c.Type == "userid").Value;
            // ParentGroupId is passed as given and is not checked, so it may be null or empty;
            // SetParentGroup, by contrast, rejects an empty parent id.
            var group = new GroupModel(model.Name, model.ParentGroupId, userId);
            try
            {
                await _groupService.AddAsync(group);
                // Returns the same GroupModel instance passed to AddAsync, so any values the
                // service sets on it during the add appear in the response.
                return Ok(group);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 重命名群组
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("{id}/rename")]
        public async Task<IActionResult> RenameGroup(string id, [FromBody] RenameGroupBizModel model)
        {
            // The group is not looked up first; what happens for an unknown id is up to
            // RenameAsync, and any exception it throws becomes a 400.
            if (string.IsNullOrEmpty(id) || model == null || string.IsNullOrEmpty(model.NewName))
            {
                return BadRequest("Invalid parameter.");
            }
            try
            {
                await _groupService.RenameAsync(id, model.NewName);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 移动群组
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("{id}/move")]
        public async Task<IActionResult> SetParentGroup(string id, [FromBody] SetParentGroupBizModel model)
        {
            // A non-empty ParentGroupId is required, so this action cannot clear a group's parent.
            if (string.IsNullOrEmpty(id) || model == null || string.IsNullOrEmpty(model.ParentGroupId))
            {
                return BadRequest("Invalid parameter.");
            }
            try
            {
                await _groupService.ChangeParentAsync(id, model.ParentGroupId);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 删除群组
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteGroup(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest("Invalid group id.");
            }
            try
            {
                // The group is read before deletion so its last state can be returned. A missing
                // id returns 400 without DeleteAsync being called.
                var group = await _groupService.FindAsync(id);
                if (group == null)
                {
                    return BadRequest($"Group with id '{id}' does not exist.");
                }

                await _groupService.DeleteAsync(id);
                return Ok(group);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 获取群组用户列表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet("{id}/users")]
        public async Task<IActionResult> GetGroupUsers(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return BadRequest("Invalid group id.");
            }

            // Confirms the group exists so that an unknown id gets its own 400 message rather than
            // whatever GetGroupUsersAsync would return for it.
            var group = await _groupService.FindAsync(id);
            if (group == null)
            {
                return BadRequest($"Group with id '{id}' does not exist.");
            }

            try
            {
                var users = await _userGroupService.GetGroupUsersAsync(id);
                // ToBizModel maps each stored user to the shape sent to clients; every membership
                // action returns its list through this same projection.
                var userBizModels = users.Select(u => u.ToBizModel()).ToList();
                return Ok(userBizModels);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 新增群组用户
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("{id}/users")]
        public async Task<IActionResult> AddUserToGroup(string id, [FromBody] OperateGroupUsersBizModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
            {
                return BadRequest("Invalid parameters.");
            }

            var group = await _groupService.FindAsync(id);
            if (group == null)
            {
                return BadRequest($"Group with id '{id}' does not exist.");
            }

            try
            {
                // POST adds the listed users through AddUsersToGroupAsync, while the PUT action
                // below passes its list to UpdateGroupUsersAsync. Both then re-read and return the
                // group's full member list.
                await _userGroupService.AddUsersToGroupAsync(id, model.UserIds);
                var users = await _userGroupService.GetGroupUsersAsync(id);
                var userBizModels = users.Select(u => u.ToBizModel()).ToList();
                return Ok(userBizModels);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 删除群组用户
        /// </summary>
        /// <param name="id"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        [HttpDelete("{id}/users/{userId}")]
        public async Task<IActionResult> RemoveUserFromGroup(string id, string userId)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(userId))
            {
                return BadRequest("Invalid parameters.");
            }

            var group = await _groupService.FindAsync(id);
            if (group == null)
            {
                return BadRequest($"Group with id '{id}' does not exist.");
            }

            try
            {
                // The single user id from the route is wrapped in a one-element array so the batch
                // removal call can be reused.
                await _userGroupService.RemoveUsersFromGroupAsync(id, new string[1] { userId });
                var users = await _userGroupService.GetGroupUsersAsync(id);
                var userBizModels = users.Select(u => u.ToBizModel()).ToList();
                return Ok(userBizModels);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 更新群组用户
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}/users")]
        public async Task<IActionResult> UpdateGroupUsers(string id, [FromBody] OperateGroupUsersBizModel model)
        {
            if (string.IsNullOrEmpty(id) || model == null)
            {
                return BadRequest("Invalid parameters.");
            }

            var group = await _groupService.FindAsync(id);
            if (group == null)
            {
                return BadRequest($"Group with id '{id}' does not exist.");
            }

            try
            {
                // Same body type as AddUserToGroup; the response is the member list read back
                // after the update, not the submitted ids.
                await _userGroupService.UpdateGroupUsersAsync(id, model.UserIds);
                var users = await _userGroupService.GetGroupUsersAsync(id);
                var userBizModels = users.Select(u => u.ToBizModel()).ToList();
                return Ok(userBizModels);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// 获取用户权限组列表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        [HttpGet("{userId}/paths")]
        public async Task<IActionResult> GetUserGroupPaths(string userId)
        {
            // Although the action sits under /groups, this route segment is a user id. The action
            // checks that user through _userService, returns a 400 naming the user if it is
            // missing, and then lists that user's group paths from _userGroupService.
            var user = await _userService.FindAsync(userId);
            if (user == null)
            {
                return BadRequest($"User with id '{userId}' does not exist.");
            }

            try
            {
                var groupsPath = await _userGroupService.GetUserGroupPathsAsync(userId);
                return Ok(groupsPath.ToList());
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
