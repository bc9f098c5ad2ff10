/*
 * Event hub where Subscribe returns the id that Unsubscribe takes, and Trigger sends an event name
 * with an object argument.
 */
using System;

namespace GrapeCity.Enterprise.Identity.Services
{
    public interface IIdentityNotifyCenter
    {
        string Subscribe(string eventName, Action<object> action);
        void Unsubscribe(string subscriptionId);
        void Trigger(string eventName, object arg);
    }
}
