/*
 * Builds, from a list of per-row accessor functions, one function that takes a row value of type
 * Tin, calls every accessor on it in list order and returns the results as a new object array.
 * Counts above 595 get an uncached delegate that loops over the list with ConvertAll. A count of
 * zero gets an uncached delegate that returns a fresh empty array. Other counts first check a
 * static dictionary keyed by Tin and count, under a lock on that dictionary. On a miss, the switch
 * builds a hand-unrolled array initializer for exactly that count and stores it for later calls
 * with the same pair.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Static holder for the generator cache and the builder method. It has no instance state, so
    /// every caller in the program shares one cache, and an entry stored by one caller is returned
    /// to all later callers with the same row type and accessor count.
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// 缓存机制，注意查询参数Expression中名字完全相同，但是内容完全不一样的case！！！
        /// </summary>
        private static Dictionary<(Type type, int length), Delegate> cache =
            new Dictionary<(Type type, int length), Delegate>(); // 继续抄: 使用Type做缓存字典的key！

        /// <summary>
        /// 显式指定Type，构造array生成函数
        /// </summary>
        public static Func<Tin, object[]> Expression2ParameterArray<Tin>(List<Func<Tin, object>> args)
        {
            // fast path
            if (args.Count > 595) return r => args.ConvertAll(arg => arg(r)).ToArray();
            // Counts above 595 take the line before this one. That delegate runs ConvertAll over
            // args on each call, invoking every accessor on r in index order, and copies the list
            // to an array. It is neither cached nor limited by the switch, so 600 accessors give a
            // 600-element array per call, and items later added to or removed from the captured
            // list change its output. An empty list gets a delegate that allocates a new
            // zero-length array per call. This return comes before the cache lookup, so the cache
            // never holds an entry for count zero.
            if (args.Count == 0) return r => new object[0];

            // fast path with cache
            lock (cache) if (cache.TryGetValue((typeof(Tin), args.Count), out var del)) return (Func<Tin, object[]>) del;

            // 构造array generator
            Func<Tin, object[]> gen;

            // Reaching the switch means the cache lookup under the lock missed, so a generator is
            // built for this count. The key is only the pair (typeof(Tin), args.Count); the list's
            // contents are not part of it. A hit returns the delegate built by whichever earlier
            // call stored it, and that delegate reads the list captured by that earlier call, not
            // the args passed now. The cast on a hit succeeds because entries are written only
            // from gen, typed Func<Tin, object[]>. The lock is released before building, so two
            // threads missing together both build here.
            switch (args.Count)
            {
                // Each case captures the args list by reference and indexes it at fixed positions,
                // so the built delegate runs no loop and no count check per call. For one
                // accessor, calling the result on row r yields a one-element array holding
                // args[0](r). The element type is inferred from the elements, which are all
                // object, so the array is object[] and matches the declared Func type. If the list
                // later shrinks below the count, indexing throws ArgumentOutOfRangeException when
                // the delegate runs, not when it is built.
                case 1: gen = r => new[] {args[0](r),}; break;
                // Array initializer elements are evaluated left to right, so for the same r
                // args[0] runs before args[1], and accessors with side effects see that order. For
                // two accessors returning 7 and "x", the result is {7, "x"}, with the 7 arriving
                // already boxed because each accessor returns object.
                case 2: gen = r => new[] {args[0](r), args[1](r),}; break;
                // The delegate looks up args[0] to args[2] when it runs, so it invokes whatever
                // accessors sit at those indexes at call time, not at build time. A null entry at
                // any index surfaces as a NullReferenceException when the delegate is invoked. An
                // accessor that returns null simply leaves a null element in the array.
                case 3: gen = r => new[] {args[0](r), args[1](r), args[2](r),}; break;
                // Case n builds an array of exactly n elements, args[0] through args[n-1] in that
                // order, so the result length equals the count used as the cache key. For four
                // accessors, the result has indexes 0 to 3, matching positions 0 to 3 of the list.
                case 4: gen = r => new[] {args[0](r), args[1](r), args[2](r), args[3](r),}; break;
                // An exception thrown by any accessor propagates out of the delegate, and no
                // partial array is returned. Accessors before the failing one have already run on
                // r; those after it have not.
                case 5: gen = r => new[] {args[0](r), args[1](r), args[2](r), args[3](r), args[4](r),}; break;
                // Each call allocates a new array. Callers can therefore keep or modify the
                // returned array without affecting later calls or other callers that share this
                // cached delegate.
                case 6: gen = r => new[] {args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r),}; break;
                // Seven accessors give a seven-element array. From the next case on, the
                // initializer is split across lines of eight accessors each, which changes only
                // the layout, not the order or the count of calls.
                case 7: gen = r => new[] {args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r),}; break;
                // Eight accessors fill exactly one line of the initializer, args[0] to args[7]. In
                // this layout, case n has n/8 full lines plus a final line with the remaining n
                // mod 8 accessors; for nine, that is one full line and then args[8] alone.
                case 8: gen = r => new[]
                    {
                      args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r),  args[6](r), args[7](r),
                    }; break;
                // Nine accessors: one full line of eight plus args[8]. After the switch, this
                // delegate is stored under (typeof(Tin), 9). A later request with a different list
                // of nine accessors for the same Tin gets this delegate back, which still reads
                // this call's list.
                case 9: gen = r => new[]
                    {
                      args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r),  args[6](r), args[7](r),
                      args[8](r),
                    }; break;
                // Ten accessors, args[0] through args[9]. A count with no matching case label
                // falls to default below and throws, so the caller gets no generator and nothing
                // is cached for that count.
                case 10: gen = r => new[]
                    {
                      args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r),  args[6](r), args[7](r),
                      args[8](r), args[9](r),
                    }; break;
  // For 591 accessors, the initializer is 73 full lines of eight (args[0] to args[583]) plus a
  // final line args[584] to args[590]: 73*8+7 = 591. The delegate body is large, but each call
  // does only one array allocation and 591 direct indexed invocations.
  case 591: gen = r => new[]
                    {
                      args[0](r), args[1](r), args[2](r), args[3](r), args[4](r),   args[5](r),   args[6](r),   args[7](r),
                      args[8](r), args[9](r), args[10](r), args[11](r), args[12](r), args[13](r), args[14](r), args[15](r),
                      args[16](r), args[17](r), args[18](r), args[19](r), args[20](r), args[21](r), args[22](r), args[23](r),
                      args[24](r), args[25](r), args[26](r), args[27](r), args[28](r), args[29](r), args[30](r), args[31](r),
                      args[32](r), args[33](r), args[34](r), args[35](r), args[36](r), args[37](r), args[38](r), args[39](r),
                      args[40](r), args[41](r), args[42](r), args[43](r), args[44](r), args[45](r), args[46](r), args[47](r),
                      args[48](r), args[49](r), args[50](r), args[51](r), args[52](r), args[53](r), args[54](r), args[55](r),
                      args[56](r), args[57](r), args[58](r), args[59](r), args[60](r), args[61](r), args[62](r), args[63](r),
                      args[64](r), args[65](r), args[66](r), args[67](r), args[68](r), args[69](r), args[70](r), args[71](r),
                      args[72](r), args[73](r), args[74](r), args[75](r), args[76](r), args[77](r), args[78](r), args[79](r),
                      args[80](r), args[81](r), args[82](r), args[83](r), args[84](r), args[85](r), args[86](r), args[87](r),
                      args[88](r), args[89](r), args[90](r), args[91](r), args[92](r), args[93](r), args[94](r), args[95](r),
                      args[96](r), args[97](r), args[98](r), args[99](r), args[100](r), args[101](r), args[102](r), args[103](r),
                      args[104](r), args[105](r), args[106](r), args[107](r), args[108](r), args[109](r), args[110](r), args[111](r),
                      args[112](r), args[113](r), args[114](r), args[115](r), args[116](r), args[117](r), args[118](r), args[119](r),
                      args[120](r), args[121](r), args[122](r), args[123](r), args[124](r), args[125](r), args[126](r), args[127](r),
                      args[128](r), args[129](r), args[130](r), args[131](r), args[132](r), args[133](r), args[134](r), args[135](r),
                      args[136](r), args[137](r), args[138](r), args[139](r), args[140](r), args[141](r), args[142](r), args[143](r),
                      args[144](r), args[145](r), args[146](r), args[147](r), args[148](r), args[149](r), args[150](r), args[151](r),
                      args[152](r), args[153](r), args[154](r), args[155](r), args[156](r), args[157](r), args[158](r), args[159](r),
                      args[160](r), args[161](r), args[162](r), args[163](r), args[164](r), args[165](r), args[166](r), args[167](r),
                      args[168](r), args[169](r), args[170](r), args[171](r), args[172](r), args[173](r), args[174](r), args[175](r),
                      args[176](r), args[177](r), args[178](r), args[179](r), args[180](r), args[181](r), args[182](r), args[183](r),
                      args[184](r), args[185](r), args[186](r), args[187](r), args[188](r), args[189](r), args[190](r), args[191](r),
                      args[192](r), args[193](r), args[194](r), args[195](r), args[196](r), args[197](r), args[198](r), args[199](r),
                      args[200](r), args[201](r), args[202](r), args[203](r), args[204](r), args[205](r), args[206](r), args[207](r),
                      args[208](r), args[209](r), args[210](r), args[211](r), args[212](r), args[213](r), args[214](r), args[215](r),
                      args[216](r), args[217](r), args[218](r), args[219](r), args[220](r), args[221](r), args[222](r), args[223](r),
                      args[224](r), args[225](r), args[226](r), args[227](r), args[228](r), args[229](r), args[230](r), args[231](r),
                      args[232](r), args[233](r), args[234](r), args[235](r), args[236](r), args[237](r), args[238](r), args[239](r),
                      args[240](r), args[241](r), args[242](r), args[243](r), args[244](r), args[245](r), args[246](r), args[247](r),
                      args[248](r), args[249](r), args[250](r), args[251](r), args[252](r), args[253](r), args[254](r), args[255](r),
                      args[256](r), args[257](r), args[258](r), args[259](r), args[260](r), args[261](r), args[262](r), args[263](r),
                      args[264](r), args[265](r), args[266](r), args[267](r), args[268](r), args[269](r), args[270](r), args[271](r),
                      args[272](r), args[273](r), args[274](r), args[275](r), args[276](r), args[277](r), args[278](r), args[279](r),
                      args[280](r), args[281](r), args[282](r), args[283](r), args[284](r), args[285](r), args[286](r), args[287](r),
                      args[288](r), args[289](r), args[290](r), args[291](r), args[292](r), args[293](r), args[294](r), args[295](r),
                      args[296](r), args[297](r), args[298](r), args[299](r), args[300](r), args[301](r), args[302](r), args[303](r),
                      args[304](r), args[305](r), args[306](r), args[307](r), args[308](r), args[309](r), args[310](r), args[311](r),
                      args[312](r), args[313](r), args[314](r), args[315](r), args[316](r), args[317](r), args[318](r), args[319](r),
                      args[320](r), args[321](r), args[322](r), args[323](r), args[324](r), args[325](r), args[326](r), args[327](r),
                      args[328](r), args[329](r), args[330](r), args[331](r), args[332](r), args[333](r), args[334](r), args[335](r),
                      args[336](r), args[337](r), args[338](r), args[339](r), args[340](r), args[341](r), args[342](r), args[343](r),
                      args[344](r), args[345](r), args[346](r), args[347](r), args[348](r), args[349](r), args[350](r), args[351](r),
                      args[352](r), args[353](r), args[354](r), args[355](r), args[356](r), args[357](r), args[358](r), args[359](r),
                      args[360](r), args[361](r), args[362](r), args[363](r), args[364](r), args[365](r), args[366](r), args[367](r),
                      args[368](r), args[369](r), args[370](r), args[371](r), args[372](r), args[373](r), args[374](r), args[375](r),
                      args[376](r), args[377](r), args[378](r), args[379](r), args[380](r), args[381](r), args[382](r), args[383](r),
                      args[384](r), args[385](r), args[386](r), args[387](r), args[388](r), args[389](r), args[390](r), args[391](r),
                      args[392](r), args[393](r), args[394](r), args[395](r), args[396](r), args[397](r), args[398](r), args[399](r),
                      args[400](r), args[401](r), args[402](r), args[403](r), args[404](r), args[405](r), args[406](r), args[407](r),
                      args[408](r), args[409](r), args[410](r), args[411](r), args[412](r), args[413](r), args[414](r), args[415](r),
                      args[416](r), args[417](r), args[418](r), args[419](r), args[420](r), args[421](r), args[422](r), args[423](r),
                      args[424](r), args[425](r), args[426](r), args[427](r), args[428](r), args[429](r), args[430](r), args[431](r),
                      args[432](r), args[433](r), args[434](r), args[435](r), args[436](r), args[437](r), args[438](r), args[439](r),
                      args[440](r), args[441](r), args[442](r), args[443](r), args[444](r), args[445](r), args[446](r), args[447](r),
                      args[448](r), args[449](r), args[450](r), args[451](r), args[452](r), args[453](r), args[454](r), args[455](r),
                      args[456](r), args[457](r), args[458](r), args[459](r), args[460](r), args[461](r), args[462](r), args[463](r),
                      args[464](r), args[465](r), args[466](r), args[467](r), args[468](r), args[469](r), args[470](r), args[471](r),
                      args[472](r), args[473](r), args[474](r), args[475](r), args[476](r), args[477](r), args[478](r), args[479](r),
                      args[480](r), args[481](r), args[482](r), args[483](r), args[484](r), args[485](r), args[486](r), args[487](r),
                      args[488](r), args[489](r), args[490](r), args[491](r), args[492](r), args[493](r), args[494](r), args[495](r),
                      args[496](r), args[497](r), args[498](r), args[499](r), args[500](r), args[501](r), args[502](r), args[503](r),
                      args[504](r), args[505](r), args[506](r), args[507](r), args[508](r), args[509](r), args[510](r), args[511](r),
                      args[512](r), args[513](r), args[514](r), args[515](r), args[516](r), args[517](r), args[518](r), args[519](r),
                      args[520](r), args[521](r), args[522](r), args[523](r), args[524](r), args[525](r), args[526](r), args[527](r),
                      args[528](r), args[529](r), args[530](r), args[531](r), args[532](r), args[533](r), args[534](r), args[535](r),
                      args[536](r), args[537](r), args[538](r), args[539](r), args[540](r), args[541](r), args[542](r), args[543](r),
                      args[544](r), args[545](r), args[546](r), args[547](r), args[548](r), args[549](r), args[550](r), args[551](r),
                      args[552](r), args[553](r), args[554](r), args[555](r), args[556](r), args[557](r), args[558](r), args[559](r),
                      args[560](r), args[561](r), args[562](r), args[563](r), args[564](r), args[565](r), args[566](r), args[567](r),
                      args[568](r), args[569](r), args[570](r), args[571](r), args[572](r), args[573](r), args[574](r), args[575](r),
                      args[576](r), args[577](r), args[578](r), args[579](r), args[580](r), args[581](r), args[582](r), args[583](r),
                      args[584](r), args[585](r), args[586](r), args[587](r), args[588](r), args[589](r), args[590](r),
                    }; break;
// For 592 accessors, the first line of eight shares the line with the case label. The last line,
// args[584] to args[591], is a full eighth, so 74*8 = 592. Invoking the result on a row makes 592
// accessor calls in index order.
case 592: gen = r => new[] {args[0](r), args[1](r), args[2](r), args[3](r), args[4](r),   args[5](r),   args[6](r),   args[7](r),
                      args[8](r), args[9](r), args[10](r), args[11](r), args[12](r), args[13](r), args[14](r), args[15](r),
                      args[16](r), args[17](r), args[18](r), args[19](r), args[20](r), args[21](r), args[22](r), args[23](r),
                      args[24](r), args[25](r), args[26](r), args[27](r), args[28](r), args[29](r), args[30](r), args[31](r),
                      args[32](r), args[33](r), args[34](r), args[35](r), args[36](r), args[37](r), args[38](r), args[39](r),
                      args[40](r), args[41](r), args[42](r), args[43](r), args[44](r), args[45](r), args[46](r), args[47](r),
                      args[48](r), args[49](r), args[50](r), args[51](r), args[52](r), args[53](r), args[54](r), args[55](r),
                      args[56](r), args[57](r), args[58](r), args[59](r), args[60](r), args[61](r), args[62](r), args[63](r),
                      args[64](r), args[65](r), args[66](r), args[67](r), args[68](r), args[69](r), args[70](r), args[71](r),
                      args[72](r), args[73](r), args[74](r), args[75](r), args[76](r), args[77](r), args[78](r), args[79](r),
                      args[80](r), args[81](r), args[82](r), args[83](r), args[84](r), args[85](r), args[86](r), args[87](r),
                      args[88](r), args[89](r), args[90](r), args[91](r), args[92](r), args[93](r), args[94](r), args[95](r),
                      args[96](r), args[97](r), args[98](r), args[99](r), args[100](r), args[101](r), args[102](r), args[103](r),
                      args[104](r), args[105](r), args[106](r), args[107](r), args[108](r), args[109](r), args[110](r), args[111](r),
                      args[112](r), args[113](r), args[114](r), args[115](r), args[116](r), args[117](r), args[118](r), args[119](r),
                      args[120](r), args[121](r), args[122](r), args[123](r), args[124](r), args[125](r), args[126](r), args[127](r),
                      args[128](r), args[129](r), args[130](r), args[131](r), args[132](r), args[133](r), args[134](r), args[135](r),
                      args[136](r), args[137](r), args[138](r), args[139](r), args[140](r), args[141](r), args[142](r), args[143](r),
                      args[144](r), args[145](r), args[146](r), args[147](r), args[148](r), args[149](r), args[150](r), args[151](r),
                      args[152](r), args[153](r), args[154](r), args[155](r), args[156](r), args[157](r), args[158](r), args[159](r),
                      args[160](r), args[161](r), args[162](r), args[163](r), args[164](r), args[165](r), args[166](r), args[167](r),
                      args[168](r), args[169](r), args[170](r), args[171](r), args[172](r), args[173](r), args[174](r), args[175](r),
                      args[176](r), args[177](r), args[178](r), args[179](r), args[180](r), args[181](r), args[182](r), args[183](r),
                      args[184](r), args[185](r), args[186](r), args[187](r), args[188](r), args[189](r), args[190](r), args[191](r),
                      args[192](r), args[193](r), args[194](r), args[195](r), args[196](r), args[197](r), args[198](r), args[199](r),
                      args[200](r), args[201](r), args[202](r), args[203](r), args[204](r), args[205](r), args[206](r), args[207](r),
                      args[208](r), args[209](r), args[210](r), args[211](r), args[212](r), args[213](r), args[214](r), args[215](r),
                      args[216](r), args[217](r), args[218](r), args[219](r), args[220](r), args[221](r), args[222](r), args[223](r),
                      args[224](r), args[225](r), args[226](r), args[227](r), args[228](r), args[229](r), args[230](r), args[231](r),
                      args[232](r), args[233](r), args[234](r), args[235](r), args[236](r), args[237](r), args[238](r), args[239](r),
                      args[240](r), args[241](r), args[242](r), args[243](r), args[244](r), args[245](r), args[246](r), args[247](r),
                      args[248](r), args[249](r), args[250](r), args[251](r), args[252](r), args[253](r), args[254](r), args[255](r),
                      args[256](r), args[257](r), args[258](r), args[259](r), args[260](r), args[261](r), args[262](r), args[263](r),
                      args[264](r), args[265](r), args[266](r), args[267](r), args[268](r), args[269](r), args[270](r), args[271](r),
                      args[272](r), args[273](r), args[274](r), args[275](r), args[276](r), args[277](r), args[278](r), args[279](r),
                      args[280](r), args[281](r), args[282](r), args[283](r), args[284](r), args[285](r), args[286](r), args[287](r),
                      args[288](r), args[289](r), args[290](r), args[291](r), args[292](r), args[293](r), args[294](r), args[295](r),
                      args[296](r), args[297](r), args[298](r), args[299](r), args[300](r), args[301](r), args[302](r), args[303](r),
                      args[304](r), args[305](r), args[306](r), args[307](r), args[308](r), args[309](r), args[310](r), args[311](r),
                      args[312](r), args[313](r), args[314](r), args[315](r), args[316](r), args[317](r), args[318](r), args[319](r),
                      args[320](r), args[321](r), args[322](r), args[323](r), args[324](r), args[325](r), args[326](r), args[327](r),
                      args[328](r), args[329](r), args[330](r), args[331](r), args[332](r), args[333](r), args[334](r), args[335](r),
                      args[336](r), args[337](r), args[338](r), args[339](r), args[340](r), args[341](r), args[342](r), args[343](r),
                      args[344](r), args[345](r), args[346](r), args[347](r), args[348](r), args[349](r), args[350](r), args[351](r),
                      args[352](r), args[353](r), args[354](r), args[355](r), args[356](r), args[357](r), args[358](r), args[359](r),
                      args[360](r), args[361](r), args[362](r), args[363](r), args[364](r), args[365](r), args[366](r), args[367](r),
                      args[368](r), args[369](r), args[370](r), args[371](r), args[372](r), args[373](r), args[374](r), args[375](r),
                      args[376](r), args[377](r), args[378](r), args[379](r), args[380](r), args[381](r), args[382](r), args[383](r),
                      args[384](r), args[385](r), args[386](r), args[387](r), args[388](r), args[389](r), args[390](r), args[391](r),
                      args[392](r), args[393](r), args[394](r), args[395](r), args[396](r), args[397](r), args[398](r), args[399](r),
                      args[400](r), args[401](r), args[402](r), args[403](r), args[404](r), args[405](r), args[406](r), args[407](r),
                      args[408](r), args[409](r), args[410](r), args[411](r), args[412](r), args[413](r), args[414](r), args[415](r),
                      args[416](r), args[417](r), args[418](r), args[419](r), args[420](r), args[421](r), args[422](r), args[423](r),
                      args[424](r), args[425](r), args[426](r), args[427](r), args[428](r), args[429](r), args[430](r), args[431](r),
                      args[432](r), args[433](r), args[434](r), args[435](r), args[436](r), args[437](r), args[438](r), args[439](r),
                      args[440](r), args[441](r), args[442](r), args[443](r), args[444](r), args[445](r), args[446](r), args[447](r),
                      args[448](r), args[449](r), args[450](r), args[451](r), args[452](r), args[453](r), args[454](r), args[455](r),
                      args[456](r), args[457](r), args[458](r), args[459](r), args[460](r), args[461](r), args[462](r), args[463](r),
                      args[464](r), args[465](r), args[466](r), args[467](r), args[468](r), args[469](r), args[470](r), args[471](r),
                      args[472](r), args[473](r), args[474](r), args[475](r), args[476](r), args[477](r), args[478](r), args[479](r),
                      args[480](r), args[481](r), args[482](r), args[483](r), args[484](r), args[485](r), args[486](r), args[487](r),
                      args[488](r), args[489](r), args[490](r), args[491](r), args[492](r), args[493](r), args[494](r), args[495](r),
                      args[496](r), args[497](r), args[498](r), args[499](r), args[500](r), args[501](r), args[502](r), args[503](r),
                      args[504](r), args[505](r), args[506](r), args[507](r), args[508](r), args[509](r), args[510](r), args[511](r),
                      args[512](r), args[513](r), args[514](r), args[515](r), args[516](r), args[517](r), args[518](r), args[519](r),
                      args[520](r), args[521](r), args[522](r), args[523](r), args[524](r), args[525](r), args[526](r), args[527](r),
                      args[528](r), args[529](r), args[530](r), args[531](r), args[532](r), args[533](r), args[534](r), args[535](r),
                      args[536](r), args[537](r), args[538](r), args[539](r), args[540](r), args[541](r), args[542](r), args[543](r),
                      args[544](r), args[545](r), args[546](r), args[547](r), args[548](r), args[549](r), args[550](r), args[551](r),
                      args[552](r), args[553](r), args[554](r), args[555](r), args[556](r), args[557](r), args[558](r), args[559](r),
                      args[560](r), args[561](r), args[562](r), args[563](r), args[564](r), args[565](r), args[566](r), args[567](r),
                      args[568](r), args[569](r), args[570](r), args[571](r), args[572](r), args[573](r), args[574](r), args[575](r),
                      args[576](r), args[577](r), args[578](r), args[579](r), args[580](r), args[581](r), args[582](r), args[583](r),
                      args[584](r), args[585](r), args[586](r), args[587](r), args[588](r), args[589](r), args[590](r), args[591](r),
                    }; break;
// For 593 accessors, 74 full lines end at args[591], then a final line holds args[592] alone:
// 74*8+1 = 593. In every case shown, the last index equals the label minus one, so result length
// and cache key count agree.
case 593: gen = r => new[] {args[0](r), args[1](r), args[2](r), args[3](r), args[4](r),   args[5](r),   args[6](r),   args[7](r),
                      args[8](r), args[9](r), args[10](r), args[11](r), args[12](r), args[13](r), args[14](r), args[15](r),
                      args[16](r), args[17](r), args[18](r), args[19](r), args[20](r), args[21](r), args[22](r), args[23](r),
                      args[24](r), args[25](r), args[26](r), args[27](r), args[28](r), args[29](r), args[30](r), args[31](r),
                      args[32](r), args[33](r), args[34](r), args[35](r), args[36](r), args[37](r), args[38](r), args[39](r),
                      args[40](r), args[41](r), args[42](r), args[43](r), args[44](r), args[45](r), args[46](r), args[47](r),
                      args[48](r), args[49](r), args[50](r), args[51](r), args[52](r), args[53](r), args[54](r), args[55](r),
                      args[56](r), args[57](r), args[58](r), args[59](r), args[60](r), args[61](r), args[62](r), args[63](r),
                      args[64](r), args[65](r), args[66](r), args[67](r), args[68](r), args[69](r), args[70](r), args[71](r),
                      args[72](r), args[73](r), args[74](r), args[75](r), args[76](r), args[77](r), args[78](r), args[79](r),
                      args[80](r), args[81](r), args[82](r), args[83](r), args[84](r), args[85](r), args[86](r), args[87](r),
                      args[88](r), args[89](r), args[90](r), args[91](r), args[92](r), args[93](r), args[94](r), args[95](r),
                      args[96](r), args[97](r), args[98](r), args[99](r), args[100](r), args[101](r), args[102](r), args[103](r),
                      args[104](r), args[105](r), args[106](r), args[107](r), args[108](r), args[109](r), args[110](r), args[111](r),
                      args[112](r), args[113](r), args[114](r), args[115](r), args[116](r), args[117](r), args[118](r), args[119](r),
                      args[120](r), args[121](r), args[122](r), args[123](r), args[124](r), args[125](r), args[126](r), args[127](r),
                      args[128](r), args[129](r), args[130](r), args[131](r), args[132](r), args[133](r), args[134](r), args[135](r),
                      args[136](r), args[137](r), args[138](r), args[139](r), args[140](r), args[141](r), args[142](r), args[143](r),
                      args[144](r), args[145](r), args[146](r), args[147](r), args[148](r), args[149](r), args[150](r), args[151](r),
                      args[152](r), args[153](r), args[154](r), args[155](r), args[156](r), args[157](r), args[158](r), args[159](r),
                      args[160](r), args[161](r), args[162](r), args[163](r), args[164](r), args[165](r), args[166](r), args[167](r),
                      args[168](r), args[169](r), args[170](r), args[171](r), args[172](r), args[173](r), args[174](r), args[175](r),
                      args[176](r), args[177](r), args[178](r), args[179](r), args[180](r), args[181](r), args[182](r), args[183](r),
                      args[184](r), args[185](r), args[186](r), args[187](r), args[188](r), args[189](r), args[190](r), args[191](r),
                      args[192](r), args[193](r), args[194](r), args[195](r), args[196](r), args[197](r), args[198](r), args[199](r),
                      args[200](r), args[201](r), args[202](r), args[203](r), args[204](r), args[205](r), args[206](r), args[207](r),
                      args[208](r), args[209](r), args[210](r), args[211](r), args[212](r), args[213](r), args[214](r), args[215](r),
                      args[216](r), args[217](r), args[218](r), args[219](r), args[220](r), args[221](r), args[222](r), args[223](r),
                      args[224](r), args[225](r), args[226](r), args[227](r), args[228](r), args[229](r), args[230](r), args[231](r),
                      args[232](r), args[233](r), args[234](r), args[235](r), args[236](r), args[237](r), args[238](r), args[239](r),
                      args[240](r), args[241](r), args[242](r), args[243](r), args[244](r), args[245](r), args[246](r), args[247](r),
                      args[248](r), args[249](r), args[250](r), args[251](r), args[252](r), args[253](r), args[254](r), args[255](r),
                      args[256](r), args[257](r), args[258](r), args[259](r), args[260](r), args[261](r), args[262](r), args[263](r),
                      args[264](r), args[265](r), args[266](r), args[267](r), args[268](r), args[269](r), args[270](r), args[271](r),
                      args[272](r), args[273](r), args[274](r), args[275](r), args[276](r), args[277](r), args[278](r), args[279](r),
                      args[280](r), args[281](r), args[282](r), args[283](r), args[284](r), args[285](r), args[286](r), args[287](r),
                      args[288](r), args[289](r), args[290](r), args[291](r), args[292](r), args[293](r), args[294](r), args[295](r),
                      args[296](r), args[297](r), args[298](r), args[299](r), args[300](r), args[301](r), args[302](r), args[303](r),
                      args[304](r), args[305](r), args[306](r), args[307](r), args[308](r), args[309](r), args[310](r), args[311](r),
                      args[312](r), args[313](r), args[314](r), args[315](r), args[316](r), args[317](r), args[318](r), args[319](r),
                      args[320](r), args[321](r), args[322](r), args[323](r), args[324](r), args[325](r), args[326](r), args[327](r),
                      args[328](r), args[329](r), args[330](r), args[331](r), args[332](r), args[333](r), args[334](r), args[335](r),
                      args[336](r), args[337](r), args[338](r), args[339](r), args[340](r), args[341](r), args[342](r), args[343](r),
                      args[344](r), args[345](r), args[346](r), args[347](r), args[348](r), args[349](r), args[350](r), args[351](r),
                      args[352](r), args[353](r), args[354](r), args[355](r), args[356](r), args[357](r), args[358](r), args[359](r),
                      args[360](r), args[361](r), args[362](r), args[363](r), args[364](r), args[365](r), args[366](r), args[367](r),
                      args[368](r), args[369](r), args[370](r), args[371](r), args[372](r), args[373](r), args[374](r), args[375](r),
                      args[376](r), args[377](r), args[378](r), args[379](r), args[380](r), args[381](r), args[382](r), args[383](r),
                      args[384](r), args[385](r), args[386](r), args[387](r), args[388](r), args[389](r), args[390](r), args[391](r),
                      args[392](r), args[393](r), args[394](r), args[395](r), args[396](r), args[397](r), args[398](r), args[399](r),
                      args[400](r), args[401](r), args[402](r), args[403](r), args[404](r), args[405](r), args[406](r), args[407](r),
                      args[408](r), args[409](r), args[410](r), args[411](r), args[412](r), args[413](r), args[414](r), args[415](r),
                      args[416](r), args[417](r), args[418](r), args[419](r), args[420](r), args[421](r), args[422](r), args[423](r),
                      args[424](r), args[425](r), args[426](r), args[427](r), args[428](r), args[429](r), args[430](r), args[431](r),
                      args[432](r), args[433](r), args[434](r), args[435](r), args[436](r), args[437](r), args[438](r), args[439](r),
                      args[440](r), args[441](r), args[442](r), args[443](r), args[444](r), args[445](r), args[446](r), args[447](r),
                      args[448](r), args[449](r), args[450](r), args[451](r), args[452](r), args[453](r), args[454](r), args[455](r),
                      args[456](r), args[457](r), args[458](r), args[459](r), args[460](r), args[461](r), args[462](r), args[463](r),
                      args[464](r), args[465](r), args[466](r), args[467](r), args[468](r), args[469](r), args[470](r), args[471](r),
                      args[472](r), args[473](r), args[474](r), args[475](r), args[476](r), args[477](r), args[478](r), args[479](r),
                      args[480](r), args[481](r), args[482](r), args[483](r), args[484](r), args[485](r), args[486](r), args[487](r),
                      args[488](r), args[489](r), args[490](r), args[491](r), args[492](r), args[493](r), args[494](r), args[495](r),
                      args[496](r), args[497](r), args[498](r), args[499](r), args[500](r), args[501](r), args[502](r), args[503](r),
                      args[504](r), args[505](r), args[506](r), args[507](r), args[508](r), args[509](r), args[510](r), args[511](r),
                      args[512](r), args[513](r), args[514](r), args[515](r), args[516](r), args[517](r), args[518](r), args[519](r),
                      args[520](r), args[521](r), args[522](r), args[523](r), args[524](r), args[525](r), args[526](r), args[527](r),
                      args[528](r), args[529](r), args[530](r), args[531](r), args[532](r), args[533](r), args[534](r), args[535](r),
                      args[536](r), args[537](r), args[538](r), args[539](r), args[540](r), args[541](r), args[542](r), args[543](r),
                      args[544](r), args[545](r), args[546](r), args[547](r), args[548](r), args[549](r), args[550](r), args[551](r),
                      args[552](r), args[553](r), args[554](r), args[555](r), args[556](r), args[557](r), args[558](r), args[559](r),
                      args[560](r), args[561](r), args[562](r), args[563](r), args[564](r), args[565](r), args[566](r), args[567](r),
                      args[568](r), args[569](r), args[570](r), args[571](r), args[572](r), args[573](r), args[574](r), args[575](r),
                      args[576](r), args[577](r), args[578](r), args[579](r), args[580](r), args[581](r), args[582](r), args[583](r),
                      args[584](r), args[585](r), args[586](r), args[587](r), args[588](r), args[589](r), args[590](r), args[591](r),
                      args[592](r),
                    }; break;
                // For 594 accessors, 74 full lines run through args[591], plus args[592] and
                // args[593]: 592+2 = 594 elements. Both the cache key and the switch match exact
                // counts, so a list of 594 accessors never reuses the generator built for 595.
                case 594: gen = r => new[]
                    {
                      args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r),
                      args[8](r), args[9](r), args[10](r), args[11](r), args[12](r), args[13](r), args[14](r), args[15](r),
                      args[16](r), args[17](r), args[18](r), args[19](r), args[20](r), args[21](r), args[22](r), args[23](r),
                      args[24](r), args[25](r), args[26](r), args[27](r), args[28](r), args[29](r), args[30](r), args[31](r),
                      args[32](r), args[33](r), args[34](r), args[35](r), args[36](r), args[37](r), args[38](r), args[39](r),
                      args[40](r), args[41](r), args[42](r), args[43](r), args[44](r), args[45](r), args[46](r), args[47](r),
                      args[48](r), args[49](r), args[50](r), args[51](r), args[52](r), args[53](r), args[54](r), args[55](r),
                      args[56](r), args[57](r), args[58](r), args[59](r), args[60](r), args[61](r), args[62](r), args[63](r),
                      args[64](r), args[65](r), args[66](r), args[67](r), args[68](r), args[69](r), args[70](r), args[71](r),
                      args[72](r), args[73](r), args[74](r), args[75](r), args[76](r), args[77](r), args[78](r), args[79](r),
                      args[80](r), args[81](r), args[82](r), args[83](r), args[84](r), args[85](r), args[86](r), args[87](r),
                      args[88](r), args[89](r), args[90](r), args[91](r), args[92](r), args[93](r), args[94](r), args[95](r),
                      args[96](r), args[97](r), args[98](r), args[99](r), args[100](r), args[101](r), args[102](r), args[103](r),
                      args[104](r), args[105](r), args[106](r), args[107](r), args[108](r), args[109](r), args[110](r), args[111](r),
                      args[112](r), args[113](r), args[114](r), args[115](r), args[116](r), args[117](r), args[118](r), args[119](r),
                      args[120](r), args[121](r), args[122](r), args[123](r), args[124](r), args[125](r), args[126](r), args[127](r),
                      args[128](r), args[129](r), args[130](r), args[131](r), args[132](r), args[133](r), args[134](r), args[135](r),
                      args[136](r), args[137](r), args[138](r), args[139](r), args[140](r), args[141](r), args[142](r), args[143](r),
                      args[144](r), args[145](r), args[146](r), args[147](r), args[148](r), args[149](r), args[150](r), args[151](r),
                      args[152](r), args[153](r), args[154](r), args[155](r), args[156](r), args[157](r), args[158](r), args[159](r),
                      args[160](r), args[161](r), args[162](r), args[163](r), args[164](r), args[165](r), args[166](r), args[167](r),
                      args[168](r), args[169](r), args[170](r), args[171](r), args[172](r), args[173](r), args[174](r), args[175](r),
                      args[176](r), args[177](r), args[178](r), args[179](r), args[180](r), args[181](r), args[182](r), args[183](r),
                      args[184](r), args[185](r), args[186](r), args[187](r), args[188](r), args[189](r), args[190](r), args[191](r),
                      args[192](r), args[193](r), args[194](r), args[195](r), args[196](r), args[197](r), args[198](r), args[199](r),
                      args[200](r), args[201](r), args[202](r), args[203](r), args[204](r), args[205](r), args[206](r), args[207](r),
                      args[208](r), args[209](r), args[210](r), args[211](r), args[212](r), args[213](r), args[214](r), args[215](r),
                      args[216](r), args[217](r), args[218](r), args[219](r), args[220](r), args[221](r), args[222](r), args[223](r),
                      args[224](r), args[225](r), args[226](r), args[227](r), args[228](r), args[229](r), args[230](r), args[231](r),
                      args[232](r), args[233](r), args[234](r), args[235](r), args[236](r), args[237](r), args[238](r), args[239](r),
                      args[240](r), args[241](r), args[242](r), args[243](r), args[244](r), args[245](r), args[246](r), args[247](r),
                      args[248](r), args[249](r), args[250](r), args[251](r), args[252](r), args[253](r), args[254](r), args[255](r),
                      args[256](r), args[257](r), args[258](r), args[259](r), args[260](r), args[261](r), args[262](r), args[263](r),
                      args[264](r), args[265](r), args[266](r), args[267](r), args[268](r), args[269](r), args[270](r), args[271](r),
                      args[272](r), args[273](r), args[274](r), args[275](r), args[276](r), args[277](r), args[278](r), args[279](r),
                      args[280](r), args[281](r), args[282](r), args[283](r), args[284](r), args[285](r), args[286](r), args[287](r),
                      args[288](r), args[289](r), args[290](r), args[291](r), args[292](r), args[293](r), args[294](r), args[295](r),
                      args[296](r), args[297](r), args[298](r), args[299](r), args[300](r), args[301](r), args[302](r), args[303](r),
                      args[304](r), args[305](r), args[306](r), args[307](r), args[308](r), args[309](r), args[310](r), args[311](r),
                      args[312](r), args[313](r), args[314](r), args[315](r), args[316](r), args[317](r), args[318](r), args[319](r),
                      args[320](r), args[321](r), args[322](r), args[323](r), args[324](r), args[325](r), args[326](r), args[327](r),
                      args[328](r), args[329](r), args[330](r), args[331](r), args[332](r), args[333](r), args[334](r), args[335](r),
                      args[336](r), args[337](r), args[338](r), args[339](r), args[340](r), args[341](r), args[342](r), args[343](r),
                      args[344](r), args[345](r), args[346](r), args[347](r), args[348](r), args[349](r), args[350](r), args[351](r),
                      args[352](r), args[353](r), args[354](r), args[355](r), args[356](r), args[357](r), args[358](r), args[359](r),
                      args[360](r), args[361](r), args[362](r), args[363](r), args[364](r), args[365](r), args[366](r), args[367](r),
                      args[368](r), args[369](r), args[370](r), args[371](r), args[372](r), args[373](r), args[374](r), args[375](r),
                      args[376](r), args[377](r), args[378](r), args[379](r), args[380](r), args[381](r), args[382](r), args[383](r),
                      args[384](r), args[385](r), args[386](r), args[387](r), args[388](r), args[389](r), args[390](r), args[391](r),
                      args[392](r), args[393](r), args[394](r), args[395](r), args[396](r), args[397](r), args[398](r), args[399](r),
                      args[400](r), args[401](r), args[402](r), args[403](r), args[404](r), args[405](r), args[406](r), args[407](r),
                      args[408](r), args[409](r), args[410](r), args[411](r), args[412](r), args[413](r), args[414](r), args[415](r),
                      args[416](r), args[417](r), args[418](r), args[419](r), args[420](r), args[421](r), args[422](r), args[423](r),
                      args[424](r), args[425](r), args[426](r), args[427](r), args[428](r), args[429](r), args[430](r), args[431](r),
                      args[432](r), args[433](r), args[434](r), args[435](r), args[436](r), args[437](r), args[438](r), args[439](r),
                      args[440](r), args[441](r), args[442](r), args[443](r), args[444](r), args[445](r), args[446](r), args[447](r),
                      args[448](r), args[449](r), args[450](r), args[451](r), args[452](r), args[453](r), args[454](r), args[455](r),
                      args[456](r), args[457](r), args[458](r), args[459](r), args[460](r), args[461](r), args[462](r), args[463](r),
                      args[464](r), args[465](r), args[466](r), args[467](r), args[468](r), args[469](r), args[470](r), args[471](r),
                      args[472](r), args[473](r), args[474](r), args[475](r), args[476](r), args[477](r), args[478](r), args[479](r),
                      args[480](r), args[481](r), args[482](r), args[483](r), args[484](r), args[485](r), args[486](r), args[487](r),
                      args[488](r), args[489](r), args[490](r), args[491](r), args[492](r), args[493](r), args[494](r), args[495](r),
                      args[496](r), args[497](r), args[498](r), args[499](r), args[500](r), args[501](r), args[502](r), args[503](r),
                      args[504](r), args[505](r), args[506](r), args[507](r), args[508](r), args[509](r), args[510](r), args[511](r),
                      args[512](r), args[513](r), args[514](r), args[515](r), args[516](r), args[517](r), args[518](r), args[519](r),
                      args[520](r), args[521](r), args[522](r), args[523](r), args[524](r), args[525](r), args[526](r), args[527](r),
                      args[528](r), args[529](r), args[530](r), args[531](r), args[532](r), args[533](r), args[534](r), args[535](r),
                      args[536](r), args[537](r), args[538](r), args[539](r), args[540](r), args[541](r), args[542](r), args[543](r),
                      args[544](r), args[545](r), args[546](r), args[547](r), args[548](r), args[549](r), args[550](r), args[551](r),
                      args[552](r), args[553](r), args[554](r), args[555](r), args[556](r), args[557](r), args[558](r), args[559](r),
                      args[560](r), args[561](r), args[562](r), args[563](r), args[564](r), args[565](r), args[566](r), args[567](r),
                      args[568](r), args[569](r), args[570](r), args[571](r), args[572](r), args[573](r), args[574](r), args[575](r),
                      args[576](r), args[577](r), args[578](r), args[579](r), args[580](r), args[581](r), args[582](r), args[583](r),
                      args[584](r), args[585](r), args[586](r), args[587](r), args[588](r), args[589](r), args[590](r), args[591](r),
                      args[592](r), args[593](r),
                    }; break;
                // 595 is the largest count the switch handles and matches the earlier bound:
                // counts above 595 already returned via ConvertAll, so 595 is the highest count
                // that gets cached. The last line holds args[592] to args[594]: 592+3 = 595.
                case 595: gen = r => new[]
                    {
                      args[0](r), args[1](r), args[2](r), args[3](r), args[4](r), args[5](r), args[6](r), args[7](r),
                      args[8](r), args[9](r), args[10](r), args[11](r), args[12](r), args[13](r), args[14](r), args[15](r),
                      args[16](r), args[17](r), args[18](r), args[19](r), args[20](r), args[21](r), args[22](r), args[23](r),
                      args[24](r), args[25](r), args[26](r), args[27](r), args[28](r), args[29](r), args[30](r), args[31](r),
                      args[32](r), args[33](r), args[34](r), args[35](r), args[36](r), args[37](r), args[38](r), args[39](r),
                      args[40](r), args[41](r), args[42](r), args[43](r), args[44](r), args[45](r), args[46](r), args[47](r),
                      args[48](r), args[49](r), args[50](r), args[51](r), args[52](r), args[53](r), args[54](r), args[55](r),
                      args[56](r), args[57](r), args[58](r), args[59](r), args[60](r), args[61](r), args[62](r), args[63](r),
                      args[64](r), args[65](r), args[66](r), args[67](r), args[68](r), args[69](r), args[70](r), args[71](r),
                      args[72](r), args[73](r), args[74](r), args[75](r), args[76](r), args[77](r), args[78](r), args[79](r),
                      args[80](r), args[81](r), args[82](r), args[83](r), args[84](r), args[85](r), args[86](r), args[87](r),
                      args[88](r), args[89](r), args[90](r), args[91](r), args[92](r), args[93](r), args[94](r), args[95](r),
                      args[96](r), args[97](r), args[98](r), args[99](r), args[100](r), args[101](r), args[102](r), args[103](r),
                      args[104](r), args[105](r), args[106](r), args[107](r), args[108](r), args[109](r), args[110](r), args[111](r),
                      args[112](r), args[113](r), args[114](r), args[115](r), args[116](r), args[117](r), args[118](r), args[119](r),
                      args[120](r), args[121](r), args[122](r), args[123](r), args[124](r), args[125](r), args[126](r), args[127](r),
                      args[128](r), args[129](r), args[130](r), args[131](r), args[132](r), args[133](r), args[134](r), args[135](r),
                      args[136](r), args[137](r), args[138](r), args[139](r), args[140](r), args[141](r), args[142](r), args[143](r),
                      args[144](r), args[145](r), args[146](r), args[147](r), args[148](r), args[149](r), args[150](r), args[151](r),
                      args[152](r), args[153](r), args[154](r), args[155](r), args[156](r), args[157](r), args[158](r), args[159](r),
                      args[160](r), args[161](r), args[162](r), args[163](r), args[164](r), args[165](r), args[166](r), args[167](r),
                      args[168](r), args[169](r), args[170](r), args[171](r), args[172](r), args[173](r), args[174](r), args[175](r),
                      args[176](r), args[177](r), args[178](r), args[179](r), args[180](r), args[181](r), args[182](r), args[183](r),
                      args[184](r), args[185](r), args[186](r), args[187](r), args[188](r), args[189](r), args[190](r), args[191](r),
                      args[192](r), args[193](r), args[194](r), args[195](r), args[196](r), args[197](r), args[198](r), args[199](r),
                      args[200](r), args[201](r), args[202](r), args[203](r), args[204](r), args[205](r), args[206](r), args[207](r),
                      args[208](r), args[209](r), args[210](r), args[211](r), args[212](r), args[213](r), args[214](r), args[215](r),
                      args[216](r), args[217](r), args[218](r), args[219](r), args[220](r), args[221](r), args[222](r), args[223](r),
                      args[224](r), args[225](r), args[226](r), args[227](r), args[228](r), args[229](r), args[230](r), args[231](r),
                      args[232](r), args[233](r), args[234](r), args[235](r), args[236](r), args[237](r), args[238](r), args[239](r),
                      args[240](r), args[241](r), args[242](r), args[243](r), args[244](r), args[245](r), args[246](r), args[247](r),
                      args[248](r), args[249](r), args[250](r), args[251](r), args[252](r), args[253](r), args[254](r), args[255](r),
                      args[256](r), args[257](r), args[258](r), args[259](r), args[260](r), args[261](r), args[262](r), args[263](r),
                      args[264](r), args[265](r), args[266](r), args[267](r), args[268](r), args[269](r), args[270](r), args[271](r),
                      args[272](r), args[273](r), args[274](r), args[275](r), args[276](r), args[277](r), args[278](r), args[279](r),
                      args[280](r), args[281](r), args[282](r), args[283](r), args[284](r), args[285](r), args[286](r), args[287](r),
                      args[288](r), args[289](r), args[290](r), args[291](r), args[292](r), args[293](r), args[294](r), args[295](r),
                      args[296](r), args[297](r), args[298](r), args[299](r), args[300](r), args[301](r), args[302](r), args[303](r),
                      args[304](r), args[305](r), args[306](r), args[307](r), args[308](r), args[309](r), args[310](r), args[311](r),
                      args[312](r), args[313](r), args[314](r), args[315](r), args[316](r), args[317](r), args[318](r), args[319](r),
                      args[320](r), args[321](r), args[322](r), args[323](r), args[324](r), args[325](r), args[326](r), args[327](r),
                      args[328](r), args[329](r), args[330](r), args[331](r), args[332](r), args[333](r), args[334](r), args[335](r),
                      args[336](r), args[337](r), args[338](r), args[339](r), args[340](r), args[341](r), args[342](r), args[343](r),
                      args[344](r), args[345](r), args[346](r), args[347](r), args[348](r), args[349](r), args[350](r), args[351](r),
                      args[352](r), args[353](r), args[354](r), args[355](r), args[356](r), args[357](r), args[358](r), args[359](r),
                      args[360](r), args[361](r), args[362](r), args[363](r), args[364](r), args[365](r), args[366](r), args[367](r),
                      args[368](r), args[369](r), args[370](r), args[371](r), args[372](r), args[373](r), args[374](r), args[375](r),
                      args[376](r), args[377](r), args[378](r), args[379](r), args[380](r), args[381](r), args[382](r), args[383](r),
                      args[384](r), args[385](r), args[386](r), args[387](r), args[388](r), args[389](r), args[390](r), args[391](r),
                      args[392](r), args[393](r), args[394](r), args[395](r), args[396](r), args[397](r), args[398](r), args[399](r),
                      args[400](r), args[401](r), args[402](r), args[403](r), args[404](r), args[405](r), args[406](r), args[407](r),
                      args[408](r), args[409](r), args[410](r), args[411](r), args[412](r), args[413](r), args[414](r), args[415](r),
                      args[416](r), args[417](r), args[418](r), args[419](r), args[420](r), args[421](r), args[422](r), args[423](r),
                      args[424](r), args[425](r), args[426](r), args[427](r), args[428](r), args[429](r), args[430](r), args[431](r),
                      args[432](r), args[433](r), args[434](r), args[435](r), args[436](r), args[437](r), args[438](r), args[439](r),
                      args[440](r), args[441](r), args[442](r), args[443](r), args[444](r), args[445](r), args[446](r), args[447](r),
                      args[448](r), args[449](r), args[450](r), args[451](r), args[452](r), args[453](r), args[454](r), args[455](r),
                      args[456](r), args[457](r), args[458](r), args[459](r), args[460](r), args[461](r), args[462](r), args[463](r),
                      args[464](r), args[465](r), args[466](r), args[467](r), args[468](r), args[469](r), args[470](r), args[471](r),
                      args[472](r), args[473](r), args[474](r), args[475](r), args[476](r), args[477](r), args[478](r), args[479](r),
                      args[480](r), args[481](r), args[482](r), args[483](r), args[484](r), args[485](r), args[486](r), args[487](r),
                      args[488](r), args[489](r), args[490](r), args[491](r), args[492](r), args[493](r), args[494](r), args[495](r),
                      args[496](r), args[497](r), args[498](r), args[499](r), args[500](r), args[501](r), args[502](r), args[503](r),
                      args[504](r), args[505](r), args[506](r), args[507](r), args[508](r), args[509](r), args[510](r), args[511](r),
                      args[512](r), args[513](r), args[514](r), args[515](r), args[516](r), args[517](r), args[518](r), args[519](r),
                      args[520](r), args[521](r), args[522](r), args[523](r), args[524](r), args[525](r), args[526](r), args[527](r),
                      args[528](r), args[529](r), args[530](r), args[531](r), args[532](r), args[533](r), args[534](r), args[535](r),
                      args[536](r), args[537](r), args[538](r), args[539](r), args[540](r), args[541](r), args[542](r), args[543](r),
                      args[544](r), args[545](r), args[546](r), args[547](r), args[548](r), args[549](r), args[550](r), args[551](r),
                      args[552](r), args[553](r), args[554](r), args[555](r), args[556](r), args[557](r), args[558](r), args[559](r),
                      args[560](r), args[561](r), args[562](r), args[563](r), args[564](r), args[565](r), args[566](r), args[567](r),
                      args[568](r), args[569](r), args[570](r), args[571](r), args[572](r), args[573](r), args[574](r), args[575](r),
                      args[576](r), args[577](r), args[578](r), args[579](r), args[580](r), args[581](r), args[582](r), args[583](r),
                      args[584](r), args[585](r), args[586](r), args[587](r), args[588](r), args[589](r), args[590](r), args[591](r),
                      args[592](r), args[593](r), args[594](r),
                    }; break;
                // Zero and counts above 595 returned before the lock, so this branch sees only
                // counts from 1 to 595 that no case label matches.
                default:
                    // The message interpolates the count: for a count n with no label, it reads "n
                    // column is too much for array generation". Throwing skips the cache store, so
                    // the next call with the same count reaches the switch again and throws again.
                    throw new ArgumentException($"{args.Count} column is too much for array generation");
            }

            // try cache generator
            lock (cache) cache[(typeof(Tin), args.Count)] = gen;

            // Just before this, gen is stored under (typeof(Tin), args.Count) through the
            // dictionary indexer. That replaces any entry another thread stored after this call's
            // lookup missed, where Add would throw on the duplicate key. The value returned is the
            // delegate built by this call, even if a concurrent store has replaced it. Two callers
            // may therefore hold different delegates for the same key, each reading its own
            // captured list and producing an array of the requested length.
            return gen;
        }
    }
}
