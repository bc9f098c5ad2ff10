/*
 * Holds the key registrations used when caching is off, keyed by entity type and then key name.
 * For hands its dictionary to a new EnvelopeCacheRegister for the type.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// 不缓存卡片时指定的缓存选项。
    /// </summary>
    internal class FakeEnvelopeCacheOption
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public FakeEnvelopeCacheOption()
        {
        }

        /// <summary>
        /// Each key name maps to an ordered builder array, and builder i handles the i-th value of
        /// a composite key.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> _registrations =
            new Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>>();
        /// <summary>
        /// 注册实体类型后的卡片类型集合。
        /// </summary>
        public IReadOnlyDictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> Registrations => _registrations;

        /// <summary>
        /// 注册指定类型的卡片键名构造器。
        /// </summary>
        public IEnvelopeCacheRegister<TEntity> For<TEntity>()
        {
            // No replicator is recorded, since nothing is ever copied into a cache.
            return new EnvelopeCacheRegister<TEntity>(_registrations);
        }
    }
}
