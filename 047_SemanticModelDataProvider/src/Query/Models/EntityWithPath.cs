/*
 * Holds a semantic model entity together with the roles that give its context path, and a flag for
 * whether it appears directly as a role.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace SemanticModelDataProvider.Query.Models
{
    /// <summary>
    /// 实体及其上下文路径
    /// </summary>
    internal sealed class EntityWithPath
    {
        /// <summary>
        /// 实体
        /// </summary>
        internal Entity Entity { get; private set; }

        /// <summary>
        /// 实体相关的角色
        /// </summary>
        internal List<Role> Roles { get; private set; }

        /// <summary>
        /// 此实体是否直接作为角色（而非表达式中的实体）存在
        /// </summary>
        internal bool IsRole { get; set; }

        internal EntityWithPath(Entity entity, IEnumerable<Role> roles, bool isRole = false)
        {
            if (entity is null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            Entity = entity;
            // Copying into a new list keeps later changes to the caller's sequence out of Roles,
            // and a null sequence yields an empty list, so Roles is never null.
            Roles = roles != null ?
                new List<Role>(roles) :
                new List<Role>();
            IsRole = isRole;
        }
    }
}
