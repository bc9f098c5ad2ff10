/*
 * Named event hub: Subscribe returns an id, which Unsubscribe takes.
 */
using System;

namespace Grapecity.Enterprise.Server.Services;

public interface INotifyCenter
{
    string Subscribe(string eventName,Action<object?> action);

    void Unsubscribe(string subscriptionId);


    void Trigger(string eventName, object? arg);
}
