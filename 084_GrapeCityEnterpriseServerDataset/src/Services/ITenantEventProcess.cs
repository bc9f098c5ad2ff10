/*
 * Declares handlers for tenant-added and tenant-deleted events, each taking an untyped payload,
 * plus the service provider they use.
 */
using System;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// 租户表事件的处理接口
    /// </summary>
    public interface ITenantEventProcess
    {
        IServiceProvider Services { get; }

        void OnTenantAdded(object arg);

        void OnTenantDeleted(object arg);
    }
}
