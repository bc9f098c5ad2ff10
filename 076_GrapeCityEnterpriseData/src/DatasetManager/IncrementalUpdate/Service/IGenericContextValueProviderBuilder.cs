using System;

namespace GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service
{
    /// <summary>
    /// Fluent builder for a typed context value provider: it sets how a value is read from a row,
    /// how values accumulate, and how the accumulated value encodes to and decodes from a string,
    /// with each setter returning the builder.
    /// </summary>
    public interface IGenericContextValueProviderBuilder<TValue, TAccumulated>
    {
        IGenericContextValueProviderBuilder<TValue, TAccumulated> SetValueExtractor(Func<object[], TValue> func);

        IGenericContextValueProviderBuilder<TValue, TAccumulated> SetAccumulator(Func<TAccumulated, TValue, TAccumulated> func);

        IGenericContextValueProviderBuilder<TValue, TAccumulated> SetEncoder(Func<TAccumulated, string> func);

        IGenericContextValueProviderBuilder<TValue, TAccumulated> SetDecoder(Func<string, TAccumulated> func);
    }
}
