/*
 * `Create` makes one object that is both the builder and the resulting `IContextValueProvider`.
 * The caller's action fills its four delegates through fluent setters. The same instance is then
 * returned as the provider. Its provider methods pass untyped values to those delegates after
 * casting them to the type parameters. Any setter the action skips leaves that delegate null, so
 * the matching provider method cannot be used.
 */
using System;

namespace GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service
{
	public static class GenericContextValueProviderFactory
	{
		private class GenericContextValueProviderBuilder<TValue, TAccumulated> : IGenericContextValueProviderBuilder<TValue, TAccumulated>, IContextValueProvider
		{
			public Func<object[], TValue> ValueExtractor;
			public Func<TAccumulated, TValue, TAccumulated> Accumulator;
			public Func<string, TAccumulated> Decoder;
			public Func<TAccumulated, string> Encoder;

			/// <summary>
			/// The untyped arguments are cast to the builder's type parameters; values of any other
			/// type throw InvalidCastException. A null previous value (nothing accumulated yet)
			/// becomes default(TAccumulated); a null current value passes only for reference or
			/// nullable types.
			/// </summary>
			public object Accumulate(object previous, object current) => Accumulator(previous == null ? default : (TAccumulated)previous, (TValue)current);

			/// <summary>
			/// The decoded value is returned boxed as `TAccumulated`. `Encode` below requires its
			/// argument to be castable to `TAccumulated`.
			/// </summary>
			public object Decode(string historicValue) => Decoder(historicValue);

			public string Encode(object accumulatedValue) => Encoder((TAccumulated)accumulatedValue);

			/// <summary>
			/// `ExtendedEnumerator` passes this boxed result straight to `Accumulate` as the
			/// current value.
			/// </summary>
			public object GetValue(object[] dataRow) => ValueExtractor(dataRow);

			/// <summary>
			/// Each setter returns the same instance so calls can be chained; calling a setter
			/// again replaces the earlier delegate.
			/// </summary>
			public IGenericContextValueProviderBuilder<TValue, TAccumulated> SetAccumulator(Func<TAccumulated, TValue, TAccumulated> func)
			{
				Accumulator = func;
				return this;
			}

			public IGenericContextValueProviderBuilder<TValue, TAccumulated> SetDecoder(Func<string, TAccumulated> func)
			{
				Decoder = func;
				return this;
			}

			public IGenericContextValueProviderBuilder<TValue, TAccumulated> SetEncoder(Func<TAccumulated, string> func)
			{
				Encoder = func;
				return this;
			}

			public IGenericContextValueProviderBuilder<TValue, TAccumulated> SetValueExtractor(Func<object[], TValue> func)
			{
				ValueExtractor = func;
				return this;
			}
		}

		public static IContextValueProvider Create<TValue, TAccumulated>(
			Action<IGenericContextValueProviderBuilder<TValue, TAccumulated>> builderAction)
		{
			var builder = new GenericContextValueProviderBuilder<TValue, TAccumulated>();
			// The action runs once before the return. Nothing is copied, so a builder reference
			// the action keeps still changes the delegates of the returned provider.
			builderAction(builder);
			return builder;
		}
	}
}
