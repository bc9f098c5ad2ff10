/*
 * Turns a list of per-item extractor delegates into one delegate that applies every extractor to
 * an input and collects the results, in list order, into an object array. Counts 0 to 14 and 20
 * get a dedicated lambda with an array initializer, and 734 gets a plain loop. Every other count
 * falls through to a general path that fills the array two slots at a time. The returned delegates
 * keep a reference to the list and index into it on each call.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object[]> GetTupleItemsToArrayFunc<Tin>(List<Func<Tin, object>> args)
        {
            // A null list throws here. The chosen case fixes how many entries each call reads,
            // whatever later happens to the list's length.
            switch (args.Count)
            {
                // Empty input yields the shared empty array, so every call returns the same
                // instance rather than a new one.
                case 0: return r => Array.Empty<object>();
                case 1: return r => new object[] { args[0](r) };
                case 2: return r => new object[] { args[0](r), args[1](r) };
                case 3: return r => new object[] { args[0](r), args[1](r), args[2](r) };
                case 4: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r) };
                case 5: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r) };
                case 6: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r) };
                case 7: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r) };
                case 8: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r) };
                case 9: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r), args[8](r) };
                case 10: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r), args[8](r), args[9](r) };
                case 11: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r), args[8](r), args[9](r), args[10](r) };
                case 12: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r), args[8](r), args[9](r), args[10](r), args[11](r) };
                case 13: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r), args[8](r), args[9](r), args[10](r), args[11](r), args[12](r) };
                case 14: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r), args[8](r), args[9](r), args[10](r), args[11](r), args[12](r), args[13](r) };

                case 20: return r => new object[] { args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r), args[8](r), args[9](r), args[10](r), args[11](r), args[12](r), args[13](r), args[14](r), args[15](r), args[16](r), args[17](r), args[18](r), args[19](r), };

                case 734: return r => { var items = new object[734]; for (var i = 0; i < items.Length; i++) items[i] = args[i](r); return items; };
            }

            {
                // Number of full pairs. For 15 extractors this is 7, covering slots 0 to 13.
                var count = args.Count / 2;

                void assignToTuple(Tin source, object[] target)
                {
                    const int GroupSize = 2;

                    {
                        // The odd leftover of 0 or 1 slot sits at the end. For 15 extractors,
                        // indexStart is 14 and slot 14 is filled here, before the pairs, so that
                        // extractor runs first.
                        var combinedPartLength = args.Count % GroupSize;
                        var indexStart = args.Count - combinedPartLength;
                        for (int i = 0; i < combinedPartLength; i++)
                        {
                            var index = indexStart + i;
                            target[index] = args[index](source);
                        }
                    }

                    for (int iCombined = 0; iCombined < count; iCombined++)
                    {
                        var offset = iCombined * GroupSize;

                        target[offset + 0] = args[offset + 0](source);
                        target[offset + 1] = args[offset + 1](source);
                    }
                }

                // Each call allocates a new array of the list's current length and lets
                // assignToTuple fill it.
                return r => { var targetItems = new object[args.Count]; assignToTuple(r, targetItems); return targetItems; };
            }
        }
    }
}
