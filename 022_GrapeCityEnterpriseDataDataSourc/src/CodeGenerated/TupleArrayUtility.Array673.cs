/*
 * Turns a sequence of tuple-like rows into an array with one object[] of exactly 673 values per
 * row, then replaces every DBNull.Value in those arrays with null. ToTupleArray first builds one
 * accessor delegate for each index reported by the first row's Count. A single Select then calls
 * accessors 0 through 672 on each row. A second pass edits the materialized row arrays in place,
 * so the returned array already holds null where the source held DBNull. The sequence is
 * enumerated up to three times: twice by First and once by Select with ToArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Holds the 673-column variant of the row conversion; the width is fixed by the literal array
    /// initializer inside ToTupleArray.
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// Each element of the returned object[] is itself an object[] of length 673, one per input
        /// row, in input order. The source must have at least one element, because First throws
        /// InvalidOperationException on an empty sequence before anything is built.
        /// </summary>
        public static object[] ToTupleArray<Tin>(this IEnumerable<Tin> list) where Tin : ITuple
        {
            // Sets the capacity from the first row's Count, so every accessor comes from that row
            // alone. The fs list must end up with at least 673 entries, or the initializer below
            // runs past its end.
            List<Func<Tin, object>> fs = new List<Func<Tin, object>>(list.First().Count);
            // Reads list.First() again on every loop check, so the first element is fetched once
            // per iteration. A lazily produced sequence should yield the same first row each time.
            for (int i = 0; i < list.First().Count; i++)
            {
                // Copies i into a variable scoped to this iteration. A C# for-loop variable is
                // shared by all iterations, so a lambda that captured i would read its final
                // value, Count, when it runs. Every accessor would then ask for the same
                // out-of-range index.
                int index = i;
                // Each delegate reads one fixed position: fs[5] returns c[5] for whatever row c is
                // passed in.
                Func<Tin, object> sql = c => c[index];
                fs.Add(sql);
            }

            // Calls accessors 0 to 672 in order, so output position k always holds the row's value
            // at index k. Suppose the first row reports Count 673: fs holds 673 delegates, and
            // each row becomes a 673-element array. With Count 674, index 673 is never read. With
            // Count 672, fs[672] throws ArgumentOutOfRangeException. That exception appears here
            // during ToArray, not while fs is being built, because Select runs lazily.
            object[] array = list.Select(r => new object[] {
                fs[0](r), fs[1](r), fs[2](r), fs[3](r), fs[4](r), fs[5](r), fs[6](r), fs[7](r), fs[8](r),
                fs[9](r), fs[10](r), fs[11](r), fs[12](r), fs[13](r), fs[14](r), fs[15](r), fs[16](r), fs[17](r), fs[18](r),
                fs[19](r), fs[20](r), fs[21](r), fs[22](r), fs[23](r), fs[24](r), fs[25](r), fs[26](r), fs[27](r), fs[28](r),
                fs[29](r), fs[30](r), fs[31](r), fs[32](r), fs[33](r), fs[34](r), fs[35](r), fs[36](r), fs[37](r), fs[38](r),
                fs[39](r), fs[40](r), fs[41](r), fs[42](r), fs[43](r), fs[44](r), fs[45](r), fs[46](r), fs[47](r), fs[48](r),
                fs[49](r), fs[50](r), fs[51](r), fs[52](r), fs[53](r), fs[54](r), fs[55](r), fs[56](r), fs[57](r), fs[58](r),
                fs[59](r), fs[60](r), fs[61](r), fs[62](r), fs[63](r), fs[64](r), fs[65](r), fs[66](r), fs[67](r), fs[68](r),
                fs[69](r), fs[70](r), fs[71](r), fs[72](r), fs[73](r), fs[74](r), fs[75](r), fs[76](r), fs[77](r), fs[78](r),
                fs[79](r), fs[80](r), fs[81](r), fs[82](r), fs[83](r), fs[84](r), fs[85](r), fs[86](r), fs[87](r), fs[88](r),
                fs[89](r), fs[90](r), fs[91](r), fs[92](r), fs[93](r), fs[94](r), fs[95](r), fs[96](r), fs[97](r), fs[98](r),
                fs[99](r), fs[100](r), fs[101](r), fs[102](r), fs[103](r), fs[104](r), fs[105](r), fs[106](r), fs[107](r), fs[108](r),
                fs[109](r), fs[110](r), fs[111](r), fs[112](r), fs[113](r), fs[114](r), fs[115](r), fs[116](r), fs[117](r), fs[118](r),
                fs[119](r), fs[120](r), fs[121](r), fs[122](r), fs[123](r), fs[124](r), fs[125](r), fs[126](r), fs[127](r), fs[128](r),
                fs[129](r), fs[130](r), fs[131](r), fs[132](r), fs[133](r), fs[134](r), fs[135](r), fs[136](r), fs[137](r), fs[138](r),
                fs[139](r), fs[140](r), fs[141](r), fs[142](r), fs[143](r), fs[144](r), fs[145](r), fs[146](r), fs[147](r), fs[148](r),
                fs[149](r), fs[150](r), fs[151](r), fs[152](r), fs[153](r), fs[154](r), fs[155](r), fs[156](r), fs[157](r), fs[158](r),
                fs[159](r), fs[160](r), fs[161](r), fs[162](r), fs[163](r), fs[164](r), fs[165](r), fs[166](r), fs[167](r), fs[168](r),
                fs[169](r), fs[170](r), fs[171](r), fs[172](r), fs[173](r), fs[174](r), fs[175](r), fs[176](r), fs[177](r), fs[178](r),
                fs[179](r), fs[180](r), fs[181](r), fs[182](r), fs[183](r), fs[184](r), fs[185](r), fs[186](r), fs[187](r), fs[188](r),
                fs[189](r), fs[190](r), fs[191](r), fs[192](r), fs[193](r), fs[194](r), fs[195](r), fs[196](r), fs[197](r), fs[198](r),
                fs[199](r), fs[200](r), fs[201](r), fs[202](r), fs[203](r), fs[204](r), fs[205](r), fs[206](r), fs[207](r), fs[208](r),
                fs[209](r), fs[210](r), fs[211](r), fs[212](r), fs[213](r), fs[214](r), fs[215](r), fs[216](r), fs[217](r), fs[218](r),
                fs[219](r), fs[220](r), fs[221](r), fs[222](r), fs[223](r), fs[224](r), fs[225](r), fs[226](r), fs[227](r), fs[228](r),
                fs[229](r), fs[230](r), fs[231](r), fs[232](r), fs[233](r), fs[234](r), fs[235](r), fs[236](r), fs[237](r), fs[238](r),
                fs[239](r), fs[240](r), fs[241](r), fs[242](r), fs[243](r), fs[244](r), fs[245](r), fs[246](r), fs[247](r), fs[248](r),
                fs[249](r), fs[250](r), fs[251](r), fs[252](r), fs[253](r), fs[254](r), fs[255](r), fs[256](r), fs[257](r), fs[258](r),
                fs[259](r), fs[260](r), fs[261](r), fs[262](r), fs[263](r), fs[264](r), fs[265](r), fs[266](r), fs[267](r), fs[268](r),
                fs[269](r), fs[270](r), fs[271](r), fs[272](r), fs[273](r), fs[274](r), fs[275](r), fs[276](r), fs[277](r), fs[278](r),
                fs[279](r), fs[280](r), fs[281](r), fs[282](r), fs[283](r), fs[284](r), fs[285](r), fs[286](r), fs[287](r), fs[288](r),
                fs[289](r), fs[290](r), fs[291](r), fs[292](r), fs[293](r), fs[294](r), fs[295](r), fs[296](r), fs[297](r), fs[298](r),
                fs[299](r), fs[300](r), fs[301](r), fs[302](r), fs[303](r), fs[304](r), fs[305](r), fs[306](r), fs[307](r), fs[308](r),
                fs[309](r), fs[310](r), fs[311](r), fs[312](r), fs[313](r), fs[314](r), fs[315](r), fs[316](r), fs[317](r), fs[318](r),
                fs[319](r), fs[320](r), fs[321](r), fs[322](r), fs[323](r), fs[324](r), fs[325](r), fs[326](r), fs[327](r), fs[328](r),
                fs[329](r), fs[330](r), fs[331](r), fs[332](r), fs[333](r), fs[334](r), fs[335](r), fs[336](r), fs[337](r), fs[338](r),
                fs[339](r), fs[340](r), fs[341](r), fs[342](r), fs[343](r), fs[344](r), fs[345](r), fs[346](r), fs[347](r), fs[348](r),
                fs[349](r), fs[350](r), fs[351](r), fs[352](r), fs[353](r), fs[354](r), fs[355](r), fs[356](r), fs[357](r), fs[358](r),
                fs[359](r), fs[360](r), fs[361](r), fs[362](r), fs[363](r), fs[364](r), fs[365](r), fs[366](r), fs[367](r), fs[368](r),
                fs[369](r), fs[370](r), fs[371](r), fs[372](r), fs[373](r), fs[374](r), fs[375](r), fs[376](r), fs[377](r), fs[378](r),
                fs[379](r), fs[380](r), fs[381](r), fs[382](r), fs[383](r), fs[384](r), fs[385](r), fs[386](r), fs[387](r), fs[388](r),
                fs[389](r), fs[390](r), fs[391](r), fs[392](r), fs[393](r), fs[394](r), fs[395](r), fs[396](r), fs[397](r), fs[398](r),
                fs[399](r), fs[400](r), fs[401](r), fs[402](r), fs[403](r), fs[404](r), fs[405](r), fs[406](r), fs[407](r), fs[408](r),
                fs[409](r), fs[410](r), fs[411](r), fs[412](r), fs[413](r), fs[414](r), fs[415](r), fs[416](r), fs[417](r), fs[418](r),
                fs[419](r), fs[420](r), fs[421](r), fs[422](r), fs[423](r), fs[424](r), fs[425](r), fs[426](r), fs[427](r), fs[428](r),
                fs[429](r), fs[430](r), fs[431](r), fs[432](r), fs[433](r), fs[434](r), fs[435](r), fs[436](r), fs[437](r), fs[438](r),
                fs[439](r), fs[440](r), fs[441](r), fs[442](r), fs[443](r), fs[444](r), fs[445](r), fs[446](r), fs[447](r), fs[448](r),
                fs[449](r), fs[450](r), fs[451](r), fs[452](r), fs[453](r), fs[454](r), fs[455](r), fs[456](r), fs[457](r), fs[458](r),
                fs[459](r), fs[460](r), fs[461](r), fs[462](r), fs[463](r), fs[464](r), fs[465](r), fs[466](r), fs[467](r), fs[468](r),
                fs[469](r), fs[470](r), fs[471](r), fs[472](r), fs[473](r), fs[474](r), fs[475](r), fs[476](r), fs[477](r), fs[478](r),
                fs[479](r), fs[480](r), fs[481](r), fs[482](r), fs[483](r), fs[484](r), fs[485](r), fs[486](r), fs[487](r), fs[488](r),
                fs[489](r), fs[490](r), fs[491](r), fs[492](r), fs[493](r), fs[494](r), fs[495](r), fs[496](r), fs[497](r), fs[498](r),
                fs[499](r), fs[500](r), fs[501](r), fs[502](r), fs[503](r), fs[504](r), fs[505](r), fs[506](r), fs[507](r), fs[508](r),
                fs[509](r), fs[510](r), fs[511](r), fs[512](r), fs[513](r), fs[514](r), fs[515](r), fs[516](r), fs[517](r), fs[518](r),
                fs[519](r), fs[520](r), fs[521](r), fs[522](r), fs[523](r), fs[524](r), fs[525](r), fs[526](r), fs[527](r), fs[528](r),
                fs[529](r), fs[530](r), fs[531](r), fs[532](r), fs[533](r), fs[534](r), fs[535](r), fs[536](r), fs[537](r), fs[538](r),
                fs[539](r), fs[540](r), fs[541](r), fs[542](r), fs[543](r), fs[544](r), fs[545](r), fs[546](r), fs[547](r), fs[548](r),
                fs[549](r), fs[550](r), fs[551](r), fs[552](r), fs[553](r), fs[554](r), fs[555](r), fs[556](r), fs[557](r), fs[558](r),
                fs[559](r), fs[560](r), fs[561](r), fs[562](r), fs[563](r), fs[564](r), fs[565](r), fs[566](r), fs[567](r), fs[568](r),
                fs[569](r), fs[570](r), fs[571](r), fs[572](r), fs[573](r), fs[574](r), fs[575](r), fs[576](r), fs[577](r), fs[578](r),
                fs[579](r), fs[580](r), fs[581](r), fs[582](r), fs[583](r), fs[584](r), fs[585](r), fs[586](r), fs[587](r), fs[588](r),
                fs[589](r), fs[590](r), fs[591](r), fs[592](r), fs[593](r), fs[594](r), fs[595](r), fs[596](r), fs[597](r), fs[598](r),
                fs[599](r), fs[600](r), fs[601](r), fs[602](r), fs[603](r), fs[604](r), fs[605](r), fs[606](r), fs[607](r), fs[608](r),
                fs[609](r), fs[610](r), fs[611](r), fs[612](r), fs[613](r), fs[614](r), fs[615](r), fs[616](r), fs[617](r), fs[618](r),
                fs[619](r), fs[620](r), fs[621](r), fs[622](r), fs[623](r), fs[624](r), fs[625](r), fs[626](r), fs[627](r), fs[628](r),
                fs[629](r), fs[630](r), fs[631](r), fs[632](r), fs[633](r), fs[634](r), fs[635](r), fs[636](r), fs[637](r), fs[638](r),
                fs[639](r), fs[640](r), fs[641](r), fs[642](r), fs[643](r), fs[644](r), fs[645](r), fs[646](r), fs[647](r), fs[648](r),
                fs[649](r), fs[650](r), fs[651](r), fs[652](r), fs[653](r), fs[654](r), fs[655](r), fs[656](r), fs[657](r), fs[658](r),
                fs[659](r), fs[660](r), fs[661](r), fs[662](r), fs[663](r), fs[664](r), fs[665](r), fs[666](r), fs[667](r), fs[668](r),
                fs[669](r), fs[670](r), fs[671](r), fs[672](r)
            }).ToArray();
            // Runs only after ToArray has materialized all rows. Each item is the same array
            // object that is stored in the result, so assigning item[i] changes the returned data
            // directly, with no copy.
            foreach (object[] item in array)
            {
                // Uses item.Length, which is always 673 for arrays built above, rather than the
                // tuple's Count.
                for (int i = 0; i < item.Length; i++)
                {
                    // Only DBNull is replaced; other values, including values that are already
                    // null, pass through unchanged. For a row whose position 3 held DBNull.Value,
                    // item[3] becomes null while positions 0 to 2 and 4 to 672 keep their values.
                    if (item[i] is DBNull)
                    {
                        item[i] = null;
                    }
                }
            }
            // Returns the cleaned outer array. Callers must cast each element back to object[] to
            // reach the individual values.
            return array;
        }
    }
}
