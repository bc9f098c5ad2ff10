/*
 * Hands an envelope trigger register to a callback that adds triggers; the call is chainable.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageTriggerConfigurator
    {
        IStorageTriggerConfigurator AddEnvelopeTrigger(Action<IStorageEnvelopeTriggerRegister> trigger);
    }
}
