/*
 * Builds, from a list of per-column getter functions, one function that turns a single input value
 * into an object array holding every getter's result in list order. The builder switches on the
 * list's count and has cases only for exactly 502 and 503 getters; any other count makes it return
 * null, so callers must test the result before invoking it. The returned lambda keeps a reference
 * to the same list object and indexes into it on every call rather than copying the getters out.
 * That list must therefore keep its length and contents after the builder returns. The list is the
 * only state the builder and the lambda share.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 生成一个组数字数组。该方法由内部方法调用，不应由用户显示调用。
        /// </summary>
        private static System.Func<Tin, object[]> GenArrayGetter<Tin>(List<System.Func<Tin, object>> getters)
        {
            // The count is read only here, once, when the delegate is built. A null list throws
            // NullReferenceException at this point, and an empty list falls to the default branch.
            // The lambdas never recheck the length. Suppose a 502-case delegate was returned and
            // the list is later cut to 500 items: the next call throws ArgumentOutOfRangeException
            // when it reaches getters[500]. If the list instead grows to 510, the extra getters
            // are never called and the array stays 502 long. Replacing an element in place changes
            // what later calls produce, because the lambda reads the list each time.
            switch (getters.Count)
            {
                // Handles exactly 502 getters. Each call allocates a fresh array of length 502,
                // where element i is getters[i](r) for i from 0 to 501. C# evaluates array
                // initializer elements left to right, so the getters run in list order, each
                // exactly once per call, and all receive the same r. If a getter throws, the
                // exception propagates and no array is returned, but the getters before it have
                // already run. A null entry in the list is not caught when the delegate is built.
                // It only surfaces as a NullReferenceException when the delegate is invoked and
                // reaches that index.
                case 502: return r => new object[]
                    {
getters[0](r), getters[1](r), getters[2](r), getters[3](r), getters[4](r), getters[5](r), getters[6](r), getters[7](r), getters[8](r), getters[9](r),
getters[10](r), getters[11](r), getters[12](r), getters[13](r), getters[14](r), getters[15](r), getters[16](r), getters[17](r), getters[18](r), getters[19](r),
getters[20](r), getters[21](r), getters[22](r), getters[23](r), getters[24](r), getters[25](r), getters[26](r), getters[27](r), getters[28](r), getters[29](r),
getters[30](r), getters[31](r), getters[32](r), getters[33](r), getters[34](r), getters[35](r), getters[36](r), getters[37](r), getters[38](r), getters[39](r),
getters[40](r), getters[41](r), getters[42](r), getters[43](r), getters[44](r), getters[45](r), getters[46](r), getters[47](r), getters[48](r), getters[49](r),
getters[50](r), getters[51](r), getters[52](r), getters[53](r), getters[54](r), getters[55](r), getters[56](r), getters[57](r), getters[58](r), getters[59](r),
getters[60](r), getters[61](r), getters[62](r), getters[63](r), getters[64](r), getters[65](r), getters[66](r), getters[67](r), getters[68](r), getters[69](r),
getters[70](r), getters[71](r), getters[72](r), getters[73](r), getters[74](r), getters[75](r), getters[76](r), getters[77](r), getters[78](r), getters[79](r),
getters[80](r), getters[81](r), getters[82](r), getters[83](r), getters[84](r), getters[85](r), getters[86](r), getters[87](r), getters[88](r), getters[89](r),
getters[90](r), getters[91](r), getters[92](r), getters[93](r), getters[94](r), getters[95](r), getters[96](r), getters[97](r), getters[98](r), getters[99](r),
getters[100](r), getters[101](r), getters[102](r), getters[103](r), getters[104](r), getters[105](r), getters[106](r), getters[107](r), getters[108](r), getters[109](r),
getters[110](r), getters[111](r), getters[112](r), getters[113](r), getters[114](r), getters[115](r), getters[116](r), getters[117](r), getters[118](r), getters[119](r),
getters[120](r), getters[121](r), getters[122](r), getters[123](r), getters[124](r), getters[125](r), getters[126](r), getters[127](r), getters[128](r), getters[129](r),
getters[130](r), getters[131](r), getters[132](r), getters[133](r), getters[134](r), getters[135](r), getters[136](r), getters[137](r), getters[138](r), getters[139](r),
getters[140](r), getters[141](r), getters[142](r), getters[143](r), getters[144](r), getters[145](r), getters[146](r), getters[147](r), getters[148](r), getters[149](r),
getters[150](r), getters[151](r), getters[152](r), getters[153](r), getters[154](r), getters[155](r), getters[156](r), getters[157](r), getters[158](r), getters[159](r),
getters[160](r), getters[161](r), getters[162](r), getters[163](r), getters[164](r), getters[165](r), getters[166](r), getters[167](r), getters[168](r), getters[169](r),
getters[170](r), getters[171](r), getters[172](r), getters[173](r), getters[174](r), getters[175](r), getters[176](r), getters[177](r), getters[178](r), getters[179](r),
getters[180](r), getters[181](r), getters[182](r), getters[183](r), getters[184](r), getters[185](r), getters[186](r), getters[187](r), getters[188](r), getters[189](r),
getters[190](r), getters[191](r), getters[192](r), getters[193](r), getters[194](r), getters[195](r), getters[196](r), getters[197](r), getters[198](r), getters[199](r),
getters[200](r), getters[201](r), getters[202](r), getters[203](r), getters[204](r), getters[205](r), getters[206](r), getters[207](r), getters[208](r), getters[209](r),
getters[210](r), getters[211](r), getters[212](r), getters[213](r), getters[214](r), getters[215](r), getters[216](r), getters[217](r), getters[218](r), getters[219](r),
getters[220](r), getters[221](r), getters[222](r), getters[223](r), getters[224](r), getters[225](r), getters[226](r), getters[227](r), getters[228](r), getters[229](r),
getters[230](r), getters[231](r), getters[232](r), getters[233](r), getters[234](r), getters[235](r), getters[236](r), getters[237](r), getters[238](r), getters[239](r),
getters[240](r), getters[241](r), getters[242](r), getters[243](r), getters[244](r), getters[245](r), getters[246](r), getters[247](r), getters[248](r), getters[249](r),
getters[250](r), getters[251](r), getters[252](r), getters[253](r), getters[254](r), getters[255](r), getters[256](r), getters[257](r), getters[258](r), getters[259](r),
getters[260](r), getters[261](r), getters[262](r), getters[263](r), getters[264](r), getters[265](r), getters[266](r), getters[267](r), getters[268](r), getters[269](r),
getters[270](r), getters[271](r), getters[272](r), getters[273](r), getters[274](r), getters[275](r), getters[276](r), getters[277](r), getters[278](r), getters[279](r),
getters[280](r), getters[281](r), getters[282](r), getters[283](r), getters[284](r), getters[285](r), getters[286](r), getters[287](r), getters[288](r), getters[289](r),
getters[290](r), getters[291](r), getters[292](r), getters[293](r), getters[294](r), getters[295](r), getters[296](r), getters[297](r), getters[298](r), getters[299](r),
getters[300](r), getters[301](r), getters[302](r), getters[303](r), getters[304](r), getters[305](r), getters[306](r), getters[307](r), getters[308](r), getters[309](r),
getters[310](r), getters[311](r), getters[312](r), getters[313](r), getters[314](r), getters[315](r), getters[316](r), getters[317](r), getters[318](r), getters[319](r),
getters[320](r), getters[321](r), getters[322](r), getters[323](r), getters[324](r), getters[325](r), getters[326](r), getters[327](r), getters[328](r), getters[329](r),
getters[330](r), getters[331](r), getters[332](r), getters[333](r), getters[334](r), getters[335](r), getters[336](r), getters[337](r), getters[338](r), getters[339](r),
getters[340](r), getters[341](r), getters[342](r), getters[343](r), getters[344](r), getters[345](r), getters[346](r), getters[347](r), getters[348](r), getters[349](r),
getters[350](r), getters[351](r), getters[352](r), getters[353](r), getters[354](r), getters[355](r), getters[356](r), getters[357](r), getters[358](r), getters[359](r),
getters[360](r), getters[361](r), getters[362](r), getters[363](r), getters[364](r), getters[365](r), getters[366](r), getters[367](r), getters[368](r), getters[369](r),
getters[370](r), getters[371](r), getters[372](r), getters[373](r), getters[374](r), getters[375](r), getters[376](r), getters[377](r), getters[378](r), getters[379](r),
getters[380](r), getters[381](r), getters[382](r), getters[383](r), getters[384](r), getters[385](r), getters[386](r), getters[387](r), getters[388](r), getters[389](r),
getters[390](r), getters[391](r), getters[392](r), getters[393](r), getters[394](r), getters[395](r), getters[396](r), getters[397](r), getters[398](r), getters[399](r),
getters[400](r), getters[401](r), getters[402](r), getters[403](r), getters[404](r), getters[405](r), getters[406](r), getters[407](r), getters[408](r), getters[409](r),
getters[410](r), getters[411](r), getters[412](r), getters[413](r), getters[414](r), getters[415](r), getters[416](r), getters[417](r), getters[418](r), getters[419](r),
getters[420](r), getters[421](r), getters[422](r), getters[423](r), getters[424](r), getters[425](r), getters[426](r), getters[427](r), getters[428](r), getters[429](r),
getters[430](r), getters[431](r), getters[432](r), getters[433](r), getters[434](r), getters[435](r), getters[436](r), getters[437](r), getters[438](r), getters[439](r),
getters[440](r), getters[441](r), getters[442](r), getters[443](r), getters[444](r), getters[445](r), getters[446](r), getters[447](r), getters[448](r), getters[449](r),
getters[450](r), getters[451](r), getters[452](r), getters[453](r), getters[454](r), getters[455](r), getters[456](r), getters[457](r), getters[458](r), getters[459](r),
getters[460](r), getters[461](r), getters[462](r), getters[463](r), getters[464](r), getters[465](r), getters[466](r), getters[467](r), getters[468](r), getters[469](r),
getters[470](r), getters[471](r), getters[472](r), getters[473](r), getters[474](r), getters[475](r), getters[476](r), getters[477](r), getters[478](r), getters[479](r),
getters[480](r), getters[481](r), getters[482](r), getters[483](r), getters[484](r), getters[485](r), getters[486](r), getters[487](r), getters[488](r), getters[489](r),
getters[490](r), getters[491](r), getters[492](r), getters[493](r), getters[494](r), getters[495](r), getters[496](r), getters[497](r), getters[498](r), getters[499](r),
getters[500](r), getters[501](r)
                    };
                // Handles exactly 503 getters, in the same way as the 502 case, with one more
                // element. For example, a 503-item list gives a delegate whose result has length
                // 503, with result[0] = getters[0](r) and result[502] = getters[502](r). Each case
                // label must match the number of initializer entries beneath it. The entries must
                // run 0 through count−1 with none skipped or repeated; otherwise values land at
                // shifted positions or an index goes out of range at call time. To support another
                // count, add a new case written out the same way.
                case 503: return r => new object[]
                    {
getters[0](r), getters[1](r), getters[2](r), getters[3](r), getters[4](r), getters[5](r), getters[6](r), getters[7](r), getters[8](r), getters[9](r),
getters[10](r), getters[11](r), getters[12](r), getters[13](r), getters[14](r), getters[15](r), getters[16](r), getters[17](r), getters[18](r), getters[19](r),
getters[20](r), getters[21](r), getters[22](r), getters[23](r), getters[24](r), getters[25](r), getters[26](r), getters[27](r), getters[28](r), getters[29](r),
getters[30](r), getters[31](r), getters[32](r), getters[33](r), getters[34](r), getters[35](r), getters[36](r), getters[37](r), getters[38](r), getters[39](r),
getters[40](r), getters[41](r), getters[42](r), getters[43](r), getters[44](r), getters[45](r), getters[46](r), getters[47](r), getters[48](r), getters[49](r),
getters[50](r), getters[51](r), getters[52](r), getters[53](r), getters[54](r), getters[55](r), getters[56](r), getters[57](r), getters[58](r), getters[59](r),
getters[60](r), getters[61](r), getters[62](r), getters[63](r), getters[64](r), getters[65](r), getters[66](r), getters[67](r), getters[68](r), getters[69](r),
getters[70](r), getters[71](r), getters[72](r), getters[73](r), getters[74](r), getters[75](r), getters[76](r), getters[77](r), getters[78](r), getters[79](r),
getters[80](r), getters[81](r), getters[82](r), getters[83](r), getters[84](r), getters[85](r), getters[86](r), getters[87](r), getters[88](r), getters[89](r),
getters[90](r), getters[91](r), getters[92](r), getters[93](r), getters[94](r), getters[95](r), getters[96](r), getters[97](r), getters[98](r), getters[99](r),
getters[100](r), getters[101](r), getters[102](r), getters[103](r), getters[104](r), getters[105](r), getters[106](r), getters[107](r), getters[108](r), getters[109](r),
getters[110](r), getters[111](r), getters[112](r), getters[113](r), getters[114](r), getters[115](r), getters[116](r), getters[117](r), getters[118](r), getters[119](r),
getters[120](r), getters[121](r), getters[122](r), getters[123](r), getters[124](r), getters[125](r), getters[126](r), getters[127](r), getters[128](r), getters[129](r),
getters[130](r), getters[131](r), getters[132](r), getters[133](r), getters[134](r), getters[135](r), getters[136](r), getters[137](r), getters[138](r), getters[139](r),
getters[140](r), getters[141](r), getters[142](r), getters[143](r), getters[144](r), getters[145](r), getters[146](r), getters[147](r), getters[148](r), getters[149](r),
getters[150](r), getters[151](r), getters[152](r), getters[153](r), getters[154](r), getters[155](r), getters[156](r), getters[157](r), getters[158](r), getters[159](r),
getters[160](r), getters[161](r), getters[162](r), getters[163](r), getters[164](r), getters[165](r), getters[166](r), getters[167](r), getters[168](r), getters[169](r),
getters[170](r), getters[171](r), getters[172](r), getters[173](r), getters[174](r), getters[175](r), getters[176](r), getters[177](r), getters[178](r), getters[179](r),
getters[180](r), getters[181](r), getters[182](r), getters[183](r), getters[184](r), getters[185](r), getters[186](r), getters[187](r), getters[188](r), getters[189](r),
getters[190](r), getters[191](r), getters[192](r), getters[193](r), getters[194](r), getters[195](r), getters[196](r), getters[197](r), getters[198](r), getters[199](r),
getters[200](r), getters[201](r), getters[202](r), getters[203](r), getters[204](r), getters[205](r), getters[206](r), getters[207](r), getters[208](r), getters[209](r),
getters[210](r), getters[211](r), getters[212](r), getters[213](r), getters[214](r), getters[215](r), getters[216](r), getters[217](r), getters[218](r), getters[219](r),
getters[220](r), getters[221](r), getters[222](r), getters[223](r), getters[224](r), getters[225](r), getters[226](r), getters[227](r), getters[228](r), getters[229](r),
getters[230](r), getters[231](r), getters[232](r), getters[233](r), getters[234](r), getters[235](r), getters[236](r), getters[237](r), getters[238](r), getters[239](r),
getters[240](r), getters[241](r), getters[242](r), getters[243](r), getters[244](r), getters[245](r), getters[246](r), getters[247](r), getters[248](r), getters[249](r),
getters[250](r), getters[251](r), getters[252](r), getters[253](r), getters[254](r), getters[255](r), getters[256](r), getters[257](r), getters[258](r), getters[259](r),
getters[260](r), getters[261](r), getters[262](r), getters[263](r), getters[264](r), getters[265](r), getters[266](r), getters[267](r), getters[268](r), getters[269](r),
getters[270](r), getters[271](r), getters[272](r), getters[273](r), getters[274](r), getters[275](r), getters[276](r), getters[277](r), getters[278](r), getters[279](r),
getters[280](r), getters[281](r), getters[282](r), getters[283](r), getters[284](r), getters[285](r), getters[286](r), getters[287](r), getters[288](r), getters[289](r),
getters[290](r), getters[291](r), getters[292](r), getters[293](r), getters[294](r), getters[295](r), getters[296](r), getters[297](r), getters[298](r), getters[299](r),
getters[300](r), getters[301](r), getters[302](r), getters[303](r), getters[304](r), getters[305](r), getters[306](r), getters[307](r), getters[308](r), getters[309](r),
getters[310](r), getters[311](r), getters[312](r), getters[313](r), getters[314](r), getters[315](r), getters[316](r), getters[317](r), getters[318](r), getters[319](r),
getters[320](r), getters[321](r), getters[322](r), getters[323](r), getters[324](r), getters[325](r), getters[326](r), getters[327](r), getters[328](r), getters[329](r),
getters[330](r), getters[331](r), getters[332](r), getters[333](r), getters[334](r), getters[335](r), getters[336](r), getters[337](r), getters[338](r), getters[339](r),
getters[340](r), getters[341](r), getters[342](r), getters[343](r), getters[344](r), getters[345](r), getters[346](r), getters[347](r), getters[348](r), getters[349](r),
getters[350](r), getters[351](r), getters[352](r), getters[353](r), getters[354](r), getters[355](r), getters[356](r), getters[357](r), getters[358](r), getters[359](r),
getters[360](r), getters[361](r), getters[362](r), getters[363](r), getters[364](r), getters[365](r), getters[366](r), getters[367](r), getters[368](r), getters[369](r),
getters[370](r), getters[371](r), getters[372](r), getters[373](r), getters[374](r), getters[375](r), getters[376](r), getters[377](r), getters[378](r), getters[379](r),
getters[380](r), getters[381](r), getters[382](r), getters[383](r), getters[384](r), getters[385](r), getters[386](r), getters[387](r), getters[388](r), getters[389](r),
getters[390](r), getters[391](r), getters[392](r), getters[393](r), getters[394](r), getters[395](r), getters[396](r), getters[397](r), getters[398](r), getters[399](r),
getters[400](r), getters[401](r), getters[402](r), getters[403](r), getters[404](r), getters[405](r), getters[406](r), getters[407](r), getters[408](r), getters[409](r),
getters[410](r), getters[411](r), getters[412](r), getters[413](r), getters[414](r), getters[415](r), getters[416](r), getters[417](r), getters[418](r), getters[419](r),
getters[420](r), getters[421](r), getters[422](r), getters[423](r), getters[424](r), getters[425](r), getters[426](r), getters[427](r), getters[428](r), getters[429](r),
getters[430](r), getters[431](r), getters[432](r), getters[433](r), getters[434](r), getters[435](r), getters[436](r), getters[437](r), getters[438](r), getters[439](r),
getters[440](r), getters[441](r), getters[442](r), getters[443](r), getters[444](r), getters[445](r), getters[446](r), getters[447](r), getters[448](r), getters[449](r),
getters[450](r), getters[451](r), getters[452](r), getters[453](r), getters[454](r), getters[455](r), getters[456](r), getters[457](r), getters[458](r), getters[459](r),
getters[460](r), getters[461](r), getters[462](r), getters[463](r), getters[464](r), getters[465](r), getters[466](r), getters[467](r), getters[468](r), getters[469](r),
getters[470](r), getters[471](r), getters[472](r), getters[473](r), getters[474](r), getters[475](r), getters[476](r), getters[477](r), getters[478](r), getters[479](r),
getters[480](r), getters[481](r), getters[482](r), getters[483](r), getters[484](r), getters[485](r), getters[486](r), getters[487](r), getters[488](r), getters[489](r),
getters[490](r), getters[491](r), getters[492](r), getters[493](r), getters[494](r), getters[495](r), getters[496](r), getters[497](r), getters[498](r), getters[499](r),
getters[500](r), getters[501](r), getters[502](r)
                    };
                // Every count without a matching case lands here, for example 0, 1, 501 or 504.
                // The break leaves the switch without creating any delegate, so execution falls
                // through to the null return below. No exception is raised for an unsupported
                // count.
                default: break;
            }
            // Null means no array getter exists for this list's count, and the caller decides what
            // to do. Invoking the result without a null check throws NullReferenceException at the
            // call site, not here. That makes a failure harder to trace back to the getter count.
            return null;
        }
    }
}
