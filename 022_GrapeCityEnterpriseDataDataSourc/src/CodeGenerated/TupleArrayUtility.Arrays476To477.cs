/*
 * Turns a list of per-field accessor delegates into one delegate that reads a whole input of type
 * Tin into an object array, but only when the list holds exactly 476 or 477 accessors.
 * ConvertToArray checks the list's Count once and returns the matching fixed-length builder
 * without calling any accessor yet. Each later call of that builder runs every accessor against
 * the same input and stores the results by position. Any other count gives null instead of a
 * delegate, so callers must check the result before invoking it. No state is kept between calls
 * except the list captured by each returned builder.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Holds no fields. The only state that outlives a call is the accessor list, which each
    /// returned lambda captures.
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// The accessors list must not be null, because reading Count on a null reference throws
        /// NullReferenceException. The returned lambda captures the list itself, not a copy. Count
        /// picks the array length only once, here, but the indexes are read again on every call.
        /// Removing items later makes the lambda throw ArgumentOutOfRangeException. Replacing an
        /// item changes what that slot returns. Items added past the chosen length are never read.
        /// For example, a list of 476 accessors yields a lambda whose result[i] is accessors[i](r)
        /// for i from 0 to 475.
        /// </summary>
        public static Func<Tin, object[]> ConvertToArray<Tin>(List<Func<Tin, object>> accessors)
        {
            // Each arm builds a new array on every call, so callers may keep or change a result
            // without affecting later ones. C# evaluates array initializer elements left to right,
            // so accessors run in index order. If one accessor throws, the later ones are skipped
            // and no array comes back. A null item in the list throws when its slot is reached.
            // With 477 accessors, the result has Length 477 and result[476] equals
            // accessors[476](r). Counts such as 0, 475 or 478 fall through to the discard arm and
            // return null.
            return accessors.Count switch
            {
                476 => r
                => new object[]
                   {
                       accessors[0](r), accessors[1](r), accessors[2](r), accessors[3](r), accessors[4](r), accessors[5](r), accessors[6](r), accessors[7](r), accessors[8](r), accessors[9](r),
                       accessors[10](r), accessors[11](r), accessors[12](r), accessors[13](r), accessors[14](r), accessors[15](r), accessors[16](r), accessors[17](r), accessors[18](r), accessors[19](r),
                       accessors[20](r), accessors[21](r), accessors[22](r), accessors[23](r), accessors[24](r), accessors[25](r), accessors[26](r), accessors[27](r), accessors[28](r), accessors[29](r),
                       accessors[30](r), accessors[31](r), accessors[32](r), accessors[33](r), accessors[34](r), accessors[35](r), accessors[36](r), accessors[37](r), accessors[38](r), accessors[39](r),
                       accessors[40](r), accessors[41](r), accessors[42](r), accessors[43](r), accessors[44](r), accessors[45](r), accessors[46](r), accessors[47](r), accessors[48](r), accessors[49](r),
                       accessors[50](r), accessors[51](r), accessors[52](r), accessors[53](r), accessors[54](r), accessors[55](r), accessors[56](r), accessors[57](r), accessors[58](r), accessors[59](r),
                       accessors[60](r), accessors[61](r), accessors[62](r), accessors[63](r), accessors[64](r), accessors[65](r), accessors[66](r), accessors[67](r), accessors[68](r), accessors[69](r),
                       accessors[70](r), accessors[71](r), accessors[72](r), accessors[73](r), accessors[74](r), accessors[75](r), accessors[76](r), accessors[77](r), accessors[78](r), accessors[79](r),
                       accessors[80](r), accessors[81](r), accessors[82](r), accessors[83](r), accessors[84](r), accessors[85](r), accessors[86](r), accessors[87](r), accessors[88](r), accessors[89](r),
                       accessors[90](r), accessors[91](r), accessors[92](r), accessors[93](r), accessors[94](r), accessors[95](r), accessors[96](r), accessors[97](r), accessors[98](r), accessors[99](r),

                       accessors[100](r), accessors[101](r), accessors[102](r), accessors[103](r), accessors[104](r), accessors[105](r), accessors[106](r), accessors[107](r), accessors[108](r), accessors[109](r),
                       accessors[110](r), accessors[111](r), accessors[112](r), accessors[113](r), accessors[114](r), accessors[115](r), accessors[116](r), accessors[117](r), accessors[118](r), accessors[119](r),
                       accessors[120](r), accessors[121](r), accessors[122](r), accessors[123](r), accessors[124](r), accessors[125](r), accessors[126](r), accessors[127](r), accessors[128](r), accessors[129](r),
                       accessors[130](r), accessors[131](r), accessors[132](r), accessors[133](r), accessors[134](r), accessors[135](r), accessors[136](r), accessors[137](r), accessors[138](r), accessors[139](r),
                       accessors[140](r), accessors[141](r), accessors[142](r), accessors[143](r), accessors[144](r), accessors[145](r), accessors[146](r), accessors[147](r), accessors[148](r), accessors[149](r),
                       accessors[150](r), accessors[151](r), accessors[152](r), accessors[153](r), accessors[154](r), accessors[155](r), accessors[156](r), accessors[157](r), accessors[158](r), accessors[159](r),
                       accessors[160](r), accessors[161](r), accessors[162](r), accessors[163](r), accessors[164](r), accessors[165](r), accessors[166](r), accessors[167](r), accessors[168](r), accessors[169](r),
                       accessors[170](r), accessors[171](r), accessors[172](r), accessors[173](r), accessors[174](r), accessors[175](r), accessors[176](r), accessors[177](r), accessors[178](r), accessors[179](r),
                       accessors[180](r), accessors[181](r), accessors[182](r), accessors[183](r), accessors[184](r), accessors[185](r), accessors[186](r), accessors[187](r), accessors[188](r), accessors[189](r),
                       accessors[190](r), accessors[191](r), accessors[192](r), accessors[193](r), accessors[194](r), accessors[195](r), accessors[196](r), accessors[197](r), accessors[198](r), accessors[199](r),

                       accessors[200](r), accessors[201](r), accessors[202](r), accessors[203](r), accessors[204](r), accessors[205](r), accessors[206](r), accessors[207](r), accessors[208](r), accessors[209](r),
                       accessors[210](r), accessors[211](r), accessors[212](r), accessors[213](r), accessors[214](r), accessors[215](r), accessors[216](r), accessors[217](r), accessors[218](r), accessors[219](r),
                       accessors[220](r), accessors[221](r), accessors[222](r), accessors[223](r), accessors[224](r), accessors[225](r), accessors[226](r), accessors[227](r), accessors[228](r), accessors[229](r),
                       accessors[230](r), accessors[231](r), accessors[232](r), accessors[233](r), accessors[234](r), accessors[235](r), accessors[236](r), accessors[237](r), accessors[238](r), accessors[239](r),
                       accessors[240](r), accessors[241](r), accessors[242](r), accessors[243](r), accessors[244](r), accessors[245](r), accessors[246](r), accessors[247](r), accessors[248](r), accessors[249](r),
                       accessors[250](r), accessors[251](r), accessors[252](r), accessors[253](r), accessors[254](r), accessors[255](r), accessors[256](r), accessors[257](r), accessors[258](r), accessors[259](r),
                       accessors[260](r), accessors[261](r), accessors[262](r), accessors[263](r), accessors[264](r), accessors[265](r), accessors[266](r), accessors[267](r), accessors[268](r), accessors[269](r),
                       accessors[270](r), accessors[271](r), accessors[272](r), accessors[273](r), accessors[274](r), accessors[275](r), accessors[276](r), accessors[277](r), accessors[278](r), accessors[279](r),
                       accessors[280](r), accessors[281](r), accessors[282](r), accessors[283](r), accessors[284](r), accessors[285](r), accessors[286](r), accessors[287](r), accessors[288](r), accessors[289](r),
                       accessors[290](r), accessors[291](r), accessors[292](r), accessors[293](r), accessors[294](r), accessors[295](r), accessors[296](r), accessors[297](r), accessors[298](r), accessors[299](r),

                       accessors[300](r), accessors[301](r), accessors[302](r), accessors[303](r), accessors[304](r), accessors[305](r), accessors[306](r), accessors[307](r), accessors[308](r), accessors[309](r),
                       accessors[310](r), accessors[311](r), accessors[312](r), accessors[313](r), accessors[314](r), accessors[315](r), accessors[316](r), accessors[317](r), accessors[318](r), accessors[319](r),
                       accessors[320](r), accessors[321](r), accessors[322](r), accessors[323](r), accessors[324](r), accessors[325](r), accessors[326](r), accessors[327](r), accessors[328](r), accessors[329](r),
                       accessors[330](r), accessors[331](r), accessors[332](r), accessors[333](r), accessors[334](r), accessors[335](r), accessors[336](r), accessors[337](r), accessors[338](r), accessors[339](r),
                       accessors[340](r), accessors[341](r), accessors[342](r), accessors[343](r), accessors[344](r), accessors[345](r), accessors[346](r), accessors[347](r), accessors[348](r), accessors[349](r),
                       accessors[350](r), accessors[351](r), accessors[352](r), accessors[353](r), accessors[354](r), accessors[355](r), accessors[356](r), accessors[357](r), accessors[358](r), accessors[359](r),
                       accessors[360](r), accessors[361](r), accessors[362](r), accessors[363](r), accessors[364](r), accessors[365](r), accessors[366](r), accessors[367](r), accessors[368](r), accessors[369](r),
                       accessors[370](r), accessors[371](r), accessors[372](r), accessors[373](r), accessors[374](r), accessors[375](r), accessors[376](r), accessors[377](r), accessors[378](r), accessors[379](r),
                       accessors[380](r), accessors[381](r), accessors[382](r), accessors[383](r), accessors[384](r), accessors[385](r), accessors[386](r), accessors[387](r), accessors[388](r), accessors[389](r),
                       accessors[390](r), accessors[391](r), accessors[392](r), accessors[393](r), accessors[394](r), accessors[395](r), accessors[396](r), accessors[397](r), accessors[398](r), accessors[399](r),

                       accessors[400](r), accessors[401](r), accessors[402](r), accessors[403](r), accessors[404](r), accessors[405](r), accessors[406](r), accessors[407](r), accessors[408](r), accessors[409](r),
                       accessors[410](r), accessors[411](r), accessors[412](r), accessors[413](r), accessors[414](r), accessors[415](r), accessors[416](r), accessors[417](r), accessors[418](r), accessors[419](r),
                       accessors[420](r), accessors[421](r), accessors[422](r), accessors[423](r), accessors[424](r), accessors[425](r), accessors[426](r), accessors[427](r), accessors[428](r), accessors[429](r),
                       accessors[430](r), accessors[431](r), accessors[432](r), accessors[433](r), accessors[434](r), accessors[435](r), accessors[436](r), accessors[437](r), accessors[438](r), accessors[439](r),
                       accessors[440](r), accessors[441](r), accessors[442](r), accessors[443](r), accessors[444](r), accessors[445](r), accessors[446](r), accessors[447](r), accessors[448](r), accessors[449](r),
                       accessors[450](r), accessors[451](r), accessors[452](r), accessors[453](r), accessors[454](r), accessors[455](r), accessors[456](r), accessors[457](r), accessors[458](r), accessors[459](r),
                       accessors[460](r), accessors[461](r), accessors[462](r), accessors[463](r), accessors[464](r), accessors[465](r), accessors[466](r), accessors[467](r), accessors[468](r), accessors[469](r),
                       accessors[470](r), accessors[471](r), accessors[472](r), accessors[473](r), accessors[474](r), accessors[475](r)
                   },
                477 => r
                => new object[]
                   {
                       accessors[0](r), accessors[1](r), accessors[2](r), accessors[3](r), accessors[4](r), accessors[5](r), accessors[6](r), accessors[7](r), accessors[8](r), accessors[9](r),
                       accessors[10](r), accessors[11](r), accessors[12](r), accessors[13](r), accessors[14](r), accessors[15](r), accessors[16](r), accessors[17](r), accessors[18](r), accessors[19](r),
                       accessors[20](r), accessors[21](r), accessors[22](r), accessors[23](r), accessors[24](r), accessors[25](r), accessors[26](r), accessors[27](r), accessors[28](r), accessors[29](r),
                       accessors[30](r), accessors[31](r), accessors[32](r), accessors[33](r), accessors[34](r), accessors[35](r), accessors[36](r), accessors[37](r), accessors[38](r), accessors[39](r),
                       accessors[40](r), accessors[41](r), accessors[42](r), accessors[43](r), accessors[44](r), accessors[45](r), accessors[46](r), accessors[47](r), accessors[48](r), accessors[49](r),
                       accessors[50](r), accessors[51](r), accessors[52](r), accessors[53](r), accessors[54](r), accessors[55](r), accessors[56](r), accessors[57](r), accessors[58](r), accessors[59](r),
                       accessors[60](r), accessors[61](r), accessors[62](r), accessors[63](r), accessors[64](r), accessors[65](r), accessors[66](r), accessors[67](r), accessors[68](r), accessors[69](r),
                       accessors[70](r), accessors[71](r), accessors[72](r), accessors[73](r), accessors[74](r), accessors[75](r), accessors[76](r), accessors[77](r), accessors[78](r), accessors[79](r),
                       accessors[80](r), accessors[81](r), accessors[82](r), accessors[83](r), accessors[84](r), accessors[85](r), accessors[86](r), accessors[87](r), accessors[88](r), accessors[89](r),
                       accessors[90](r), accessors[91](r), accessors[92](r), accessors[93](r), accessors[94](r), accessors[95](r), accessors[96](r), accessors[97](r), accessors[98](r), accessors[99](r),

                       accessors[100](r), accessors[101](r), accessors[102](r), accessors[103](r), accessors[104](r), accessors[105](r), accessors[106](r), accessors[107](r), accessors[108](r), accessors[109](r),
                       accessors[110](r), accessors[111](r), accessors[112](r), accessors[113](r), accessors[114](r), accessors[115](r), accessors[116](r), accessors[117](r), accessors[118](r), accessors[119](r),
                       accessors[120](r), accessors[121](r), accessors[122](r), accessors[123](r), accessors[124](r), accessors[125](r), accessors[126](r), accessors[127](r), accessors[128](r), accessors[129](r),
                       accessors[130](r), accessors[131](r), accessors[132](r), accessors[133](r), accessors[134](r), accessors[135](r), accessors[136](r), accessors[137](r), accessors[138](r), accessors[139](r),
                       accessors[140](r), accessors[141](r), accessors[142](r), accessors[143](r), accessors[144](r), accessors[145](r), accessors[146](r), accessors[147](r), accessors[148](r), accessors[149](r),
                       accessors[150](r), accessors[151](r), accessors[152](r), accessors[153](r), accessors[154](r), accessors[155](r), accessors[156](r), accessors[157](r), accessors[158](r), accessors[159](r),
                       accessors[160](r), accessors[161](r), accessors[162](r), accessors[163](r), accessors[164](r), accessors[165](r), accessors[166](r), accessors[167](r), accessors[168](r), accessors[169](r),
                       accessors[170](r), accessors[171](r), accessors[172](r), accessors[173](r), accessors[174](r), accessors[175](r), accessors[176](r), accessors[177](r), accessors[178](r), accessors[179](r),
                       accessors[180](r), accessors[181](r), accessors[182](r), accessors[183](r), accessors[184](r), accessors[185](r), accessors[186](r), accessors[187](r), accessors[188](r), accessors[189](r),

                       accessors[190](r), accessors[191](r), accessors[192](r), accessors[193](r), accessors[194](r), accessors[195](r), accessors[196](r), accessors[197](r), accessors[198](r), accessors[199](r),
                       accessors[200](r), accessors[201](r), accessors[202](r), accessors[203](r), accessors[204](r), accessors[205](r), accessors[206](r), accessors[207](r), accessors[208](r), accessors[209](r),
                       accessors[210](r), accessors[211](r), accessors[212](r), accessors[213](r), accessors[214](r), accessors[215](r), accessors[216](r), accessors[217](r), accessors[218](r), accessors[219](r),
                       accessors[220](r), accessors[221](r), accessors[222](r), accessors[223](r), accessors[224](r), accessors[225](r), accessors[226](r), accessors[227](r), accessors[228](r), accessors[229](r),
                       accessors[230](r), accessors[231](r), accessors[232](r), accessors[233](r), accessors[234](r), accessors[235](r), accessors[236](r), accessors[237](r), accessors[238](r), accessors[239](r),
                       accessors[240](r), accessors[241](r), accessors[242](r), accessors[243](r), accessors[244](r), accessors[245](r), accessors[246](r), accessors[247](r), accessors[248](r), accessors[249](r),
                       accessors[250](r), accessors[251](r), accessors[252](r), accessors[253](r), accessors[254](r), accessors[255](r), accessors[256](r), accessors[257](r), accessors[258](r), accessors[259](r),
                       accessors[260](r), accessors[261](r), accessors[262](r), accessors[263](r), accessors[264](r), accessors[265](r), accessors[266](r), accessors[267](r), accessors[268](r), accessors[269](r),
                       accessors[270](r), accessors[271](r), accessors[272](r), accessors[273](r), accessors[274](r), accessors[275](r), accessors[276](r), accessors[277](r), accessors[278](r), accessors[279](r),
                       accessors[280](r), accessors[281](r), accessors[282](r), accessors[283](r), accessors[284](r), accessors[285](r), accessors[286](r), accessors[287](r), accessors[288](r), accessors[289](r),

                       accessors[290](r), accessors[291](r), accessors[292](r), accessors[293](r), accessors[294](r), accessors[295](r), accessors[296](r), accessors[297](r), accessors[298](r), accessors[299](r),
                       accessors[300](r), accessors[301](r), accessors[302](r), accessors[303](r), accessors[304](r), accessors[305](r), accessors[306](r), accessors[307](r), accessors[308](r), accessors[309](r),
                       accessors[310](r), accessors[311](r), accessors[312](r), accessors[313](r), accessors[314](r), accessors[315](r), accessors[316](r), accessors[317](r), accessors[318](r), accessors[319](r),
                       accessors[320](r), accessors[321](r), accessors[322](r), accessors[323](r), accessors[324](r), accessors[325](r), accessors[326](r), accessors[327](r), accessors[328](r), accessors[329](r),
                       accessors[330](r), accessors[331](r), accessors[332](r), accessors[333](r), accessors[334](r), accessors[335](r), accessors[336](r), accessors[337](r), accessors[338](r), accessors[339](r),
                       accessors[340](r), accessors[341](r), accessors[342](r), accessors[343](r), accessors[344](r), accessors[345](r), accessors[346](r), accessors[347](r), accessors[348](r), accessors[349](r),
                       accessors[350](r), accessors[351](r), accessors[352](r), accessors[353](r), accessors[354](r), accessors[355](r), accessors[356](r), accessors[357](r), accessors[358](r), accessors[359](r),
                       accessors[360](r), accessors[361](r), accessors[362](r), accessors[363](r), accessors[364](r), accessors[365](r), accessors[366](r), accessors[367](r), accessors[368](r), accessors[369](r),
                       accessors[370](r), accessors[371](r), accessors[372](r), accessors[373](r), accessors[374](r), accessors[375](r), accessors[376](r), accessors[377](r), accessors[378](r), accessors[379](r),
                       accessors[380](r), accessors[381](r), accessors[382](r), accessors[383](r), accessors[384](r), accessors[385](r), accessors[386](r), accessors[387](r), accessors[388](r), accessors[389](r),

                       accessors[390](r), accessors[391](r), accessors[392](r), accessors[393](r), accessors[394](r), accessors[395](r), accessors[396](r), accessors[397](r), accessors[398](r), accessors[399](r),
                       accessors[400](r), accessors[401](r), accessors[402](r), accessors[403](r), accessors[404](r), accessors[405](r), accessors[406](r), accessors[407](r), accessors[408](r), accessors[409](r),
                       accessors[410](r), accessors[411](r), accessors[412](r), accessors[413](r), accessors[414](r), accessors[415](r), accessors[416](r), accessors[417](r), accessors[418](r), accessors[419](r),
                       accessors[420](r), accessors[421](r), accessors[422](r), accessors[423](r), accessors[424](r), accessors[425](r), accessors[426](r), accessors[427](r), accessors[428](r), accessors[429](r),
                       accessors[430](r), accessors[431](r), accessors[432](r), accessors[433](r), accessors[434](r), accessors[435](r), accessors[436](r), accessors[437](r), accessors[438](r), accessors[439](r),
                       accessors[440](r), accessors[441](r), accessors[442](r), accessors[443](r), accessors[444](r), accessors[445](r), accessors[446](r), accessors[447](r), accessors[448](r), accessors[449](r),
                       accessors[450](r), accessors[451](r), accessors[452](r), accessors[453](r), accessors[454](r), accessors[455](r), accessors[456](r), accessors[457](r), accessors[458](r), accessors[459](r),
                       accessors[460](r), accessors[461](r), accessors[462](r), accessors[463](r), accessors[464](r), accessors[465](r), accessors[466](r), accessors[467](r), accessors[468](r), accessors[469](r),
                       accessors[470](r), accessors[471](r), accessors[472](r), accessors[473](r), accessors[474](r), accessors[475](r), accessors[476](r)
                   },
                _ => null
            };
        }
    
    }
}
