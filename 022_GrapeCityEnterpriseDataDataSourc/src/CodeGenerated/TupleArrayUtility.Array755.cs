/*
 * Turns a sequence of objects into a jagged object array, with one row for each input element and
 * one column for each selector delegate. Every row has exactly 755 columns. The single extension
 * method walks the input once, in enumeration order. For each element it applies the first 755
 * delegates of the supplied list and adds the resulting row to a growing list, which is copied to
 * an array at the end. No state is shared between calls, and the caller must build the delegate
 * list so that entry i yields the value meant for column i.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Extension method over any sequence. The literal indices below fix the column count at
        /// 755; f.Count is never read. If the list has more entries, the extra ones are ignored. If
        /// it has fewer, the List indexer throws ArgumentOutOfRangeException on the first element
        /// of the sequence, once the first missing index is reached. A null f throws as soon as
        /// f[0] is read for the first element. An empty sequence never touches f, so a short or
        /// null list goes unnoticed and an empty array is returned. A null lst throws when foreach
        /// asks it for an enumerator.
        /// </summary>
        public static object[][] ToArray<Tin>(this IEnumerable<Tin> lst, List<Func<Tin, object>> f)
        {
            // Rows accumulate in a List because the input length is not known in advance. The
            // sequence is enumerated only once, so lazy or single-pass sources work here. Rows are
            // appended in the order the enumerator yields the elements, and that order is kept in
            // the final array.
            var result = new List<object[]>();
            // Each iteration produces exactly one row, so the output length equals the number of
            // elements enumerated. If a delegate or the enumerator throws, the exception leaves
            // the method and the rows built so far are dropped along with the list. foreach still
            // disposes the enumerator in that case.
            foreach (var item in lst)
            {
                // C# evaluates array initializer elements left to right, so the delegates run in
                // index order, 0 through 754, for each element. A delegate with side effects
                // therefore runs after all lower-indexed delegates for the same element. Column k
                // of the row holds exactly what f[k](item) returned, and a null result stays null
                // in that slot. For example, with a two-element input, result[1][3] is f[3]
                // applied to the second element, and every row has Length 755.
                result.Add(new object[] {
                    f[0](item),f[1](item),f[2](item),f[3](item),f[4](item),f[5](item),f[6](item),f[7](item),
                    f[8](item),f[9](item),f[10](item),f[11](item),f[12](item),f[13](item),f[14](item),f[15](item),
                    f[16](item),f[17](item),f[18](item),f[19](item),f[20](item),f[21](item),f[22](item),f[23](item),
                    f[24](item),f[25](item),f[26](item),f[27](item),f[28](item),f[29](item),f[30](item),f[31](item),
                    f[32](item),f[33](item),f[34](item),f[35](item),f[36](item),f[37](item),f[38](item),f[39](item),
                    f[40](item),f[41](item),f[42](item),f[43](item),f[44](item),f[45](item),f[46](item),f[47](item),
                    f[48](item),f[49](item),f[50](item),f[51](item),f[52](item),f[53](item),f[54](item),f[55](item),
                    f[56](item),f[57](item),f[58](item),f[59](item),f[60](item),f[61](item),f[62](item),f[63](item),
                    f[64](item),f[65](item),f[66](item),f[67](item),f[68](item),f[69](item),f[70](item),f[71](item),
                    f[72](item),f[73](item),f[74](item),f[75](item),f[76](item),f[77](item),f[78](item),f[79](item),
                    f[80](item),f[81](item),f[82](item),f[83](item),f[84](item),f[85](item),f[86](item),f[87](item),
                    f[88](item),f[89](item),f[90](item),f[91](item),f[92](item),f[93](item),f[94](item),f[95](item),
                    f[96](item),f[97](item),f[98](item),f[99](item),f[100](item),f[101](item),f[102](item),f[103](item),
                    f[104](item),f[105](item),f[106](item),f[107](item),f[108](item),f[109](item),f[110](item),f[111](item),
                    f[112](item),f[113](item),f[114](item),f[115](item),f[116](item),f[117](item),f[118](item),f[119](item),
                    f[120](item),f[121](item),f[122](item),f[123](item),f[124](item),f[125](item),f[126](item),f[127](item),
                    f[128](item),f[129](item),f[130](item),f[131](item),f[132](item),f[133](item),f[134](item),f[135](item),
                    f[136](item),f[137](item),f[138](item),f[139](item),f[140](item),f[141](item),f[142](item),f[143](item),
                    f[144](item),f[145](item),f[146](item),f[147](item),f[148](item),f[149](item),f[150](item),f[151](item),
                    f[152](item),f[153](item),f[154](item),f[155](item),f[156](item),f[157](item),f[158](item),f[159](item),
                    f[160](item),f[161](item),f[162](item),f[163](item),f[164](item),f[165](item),f[166](item),f[167](item),
                    f[168](item),f[169](item),f[170](item),f[171](item),f[172](item),f[173](item),f[174](item),f[175](item),
                    f[176](item),f[177](item),f[178](item),f[179](item),f[180](item),f[181](item),f[182](item),f[183](item),
                    f[184](item),f[185](item),f[186](item),f[187](item),f[188](item),f[189](item),f[190](item),f[191](item),
                    f[192](item),f[193](item),f[194](item),f[195](item),f[196](item),f[197](item),f[198](item),f[199](item),
                    f[200](item),f[201](item),f[202](item),f[203](item),f[204](item),f[205](item),f[206](item),f[207](item),
                    f[208](item),f[209](item),f[210](item),f[211](item),f[212](item),f[213](item),f[214](item),f[215](item),
                    f[216](item),f[217](item),f[218](item),f[219](item),f[220](item),f[221](item),f[222](item),f[223](item),
                    f[224](item),f[225](item),f[226](item),f[227](item),f[228](item),f[229](item),f[230](item),f[231](item),
                    f[232](item),f[233](item),f[234](item),f[235](item),f[236](item),f[237](item),f[238](item),f[239](item),
                    f[240](item),f[241](item),f[242](item),f[243](item),f[244](item),f[245](item),f[246](item),f[247](item),
                    f[248](item),f[249](item),f[250](item),f[251](item),f[252](item),f[253](item),f[254](item),f[255](item),
                    f[256](item),f[257](item),f[258](item),f[259](item),f[260](item),f[261](item),f[262](item),f[263](item),
                    f[264](item),f[265](item),f[266](item),f[267](item),f[268](item),f[269](item),f[270](item),f[271](item),
                    f[272](item),f[273](item),f[274](item),f[275](item),f[276](item),f[277](item),f[278](item),f[279](item),
                    f[280](item),f[281](item),f[282](item),f[283](item),f[284](item),f[285](item),f[286](item),f[287](item),
                    f[288](item),f[289](item),f[290](item),f[291](item),f[292](item),f[293](item),f[294](item),f[295](item),
                    f[296](item),f[297](item),f[298](item),f[299](item),f[300](item),f[301](item),f[302](item),f[303](item),
                    f[304](item),f[305](item),f[306](item),f[307](item),f[308](item),f[309](item),f[310](item),f[311](item),
                    f[312](item),f[313](item),f[314](item),f[315](item),f[316](item),f[317](item),f[318](item),f[319](item),
                    f[320](item),f[321](item),f[322](item),f[323](item),f[324](item),f[325](item),f[326](item),f[327](item),
                    f[328](item),f[329](item),f[330](item),f[331](item),f[332](item),f[333](item),f[334](item),f[335](item),
                    f[336](item),f[337](item),f[338](item),f[339](item),f[340](item),f[341](item),f[342](item),f[343](item),
                    f[344](item),f[345](item),f[346](item),f[347](item),f[348](item),f[349](item),f[350](item),f[351](item),
                    f[352](item),f[353](item),f[354](item),f[355](item),f[356](item),f[357](item),f[358](item),f[359](item),
                    f[360](item),f[361](item),f[362](item),f[363](item),f[364](item),f[365](item),f[366](item),f[367](item),
                    f[368](item),f[369](item),f[370](item),f[371](item),f[372](item),f[373](item),f[374](item),f[375](item),
                    f[376](item),f[377](item),f[378](item),f[379](item),f[380](item),f[381](item),f[382](item),f[383](item),
                    f[384](item),f[385](item),f[386](item),f[387](item),f[388](item),f[389](item),f[390](item),f[391](item),
                    f[392](item),f[393](item),f[394](item),f[395](item),f[396](item),f[397](item),f[398](item),f[399](item),
                    f[400](item),f[401](item),f[402](item),f[403](item),f[404](item),f[405](item),f[406](item),f[407](item),
                    f[408](item),f[409](item),f[410](item),f[411](item),f[412](item),f[413](item),f[414](item),f[415](item),
                    f[416](item),f[417](item),f[418](item),f[419](item),f[420](item),f[421](item),f[422](item),f[423](item),
                    f[424](item),f[425](item),f[426](item),f[427](item),f[428](item),f[429](item),f[430](item),f[431](item),
                    f[432](item),f[433](item),f[434](item),f[435](item),f[436](item),f[437](item),f[438](item),f[439](item),
                    f[440](item),f[441](item),f[442](item),f[443](item),f[444](item),f[445](item),f[446](item),f[447](item),
                    f[448](item),f[449](item),f[450](item),f[451](item),f[452](item),f[453](item),f[454](item),f[455](item),
                    f[456](item),f[457](item),f[458](item),f[459](item),f[460](item),f[461](item),f[462](item),f[463](item),
                    f[464](item),f[465](item),f[466](item),f[467](item),f[468](item),f[469](item),f[470](item),f[471](item),
                    f[472](item),f[473](item),f[474](item),f[475](item),f[476](item),f[477](item),f[478](item),f[479](item),
                    f[480](item),f[481](item),f[482](item),f[483](item),f[484](item),f[485](item),f[486](item),f[487](item),
                    f[488](item),f[489](item),f[490](item),f[491](item),f[492](item),f[493](item),f[494](item),f[495](item),
                    f[496](item),f[497](item),f[498](item),f[499](item),f[500](item),f[501](item),f[502](item),f[503](item),
                    f[504](item),f[505](item),f[506](item),f[507](item),f[508](item),f[509](item),f[510](item),f[511](item),
                    f[512](item),f[513](item),f[514](item),f[515](item),f[516](item),f[517](item),f[518](item),f[519](item),
                    f[520](item),f[521](item),f[522](item),f[523](item),f[524](item),f[525](item),f[526](item),f[527](item),
                    f[528](item),f[529](item),f[530](item),f[531](item),f[532](item),f[533](item),f[534](item),f[535](item),
                    f[536](item),f[537](item),f[538](item),f[539](item),f[540](item),f[541](item),f[542](item),f[543](item),
                    f[544](item),f[545](item),f[546](item),f[547](item),f[548](item),f[549](item),f[550](item),f[551](item),
                    f[552](item),f[553](item),f[554](item),f[555](item),f[556](item),f[557](item),f[558](item),f[559](item),
                    f[560](item),f[561](item),f[562](item),f[563](item),f[564](item),f[565](item),f[566](item),f[567](item),
                    f[568](item),f[569](item),f[570](item),f[571](item),f[572](item),f[573](item),f[574](item),f[575](item),
                    f[576](item),f[577](item),f[578](item),f[579](item),f[580](item),f[581](item),f[582](item),f[583](item),
                    f[584](item),f[585](item),f[586](item),f[587](item),f[588](item),f[589](item),f[590](item),f[591](item),
                    f[592](item),f[593](item),f[594](item),f[595](item),f[596](item),f[597](item),f[598](item),f[599](item),
                    f[600](item),f[601](item),f[602](item),f[603](item),f[604](item),f[605](item),f[606](item),f[607](item),
                    f[608](item),f[609](item),f[610](item),f[611](item),f[612](item),f[613](item),f[614](item),f[615](item),
                    f[616](item),f[617](item),f[618](item),f[619](item),f[620](item),f[621](item),f[622](item),f[623](item),
                    f[624](item),f[625](item),f[626](item),f[627](item),f[628](item),f[629](item),f[630](item),f[631](item),
                    f[632](item),f[633](item),f[634](item),f[635](item),f[636](item),f[637](item),f[638](item),f[639](item),
                    f[640](item),f[641](item),f[642](item),f[643](item),f[644](item),f[645](item),f[646](item),f[647](item),
                    f[648](item),f[649](item),f[650](item),f[651](item),f[652](item),f[653](item),f[654](item),f[655](item),
                    f[656](item),f[657](item),f[658](item),f[659](item),f[660](item),f[661](item),f[662](item),f[663](item),
                    f[664](item),f[665](item),f[666](item),f[667](item),f[668](item),f[669](item),f[670](item),f[671](item),
                    f[672](item),f[673](item),f[674](item),f[675](item),f[676](item),f[677](item),f[678](item),f[679](item),
                    f[680](item),f[681](item),f[682](item),f[683](item),f[684](item),f[685](item),f[686](item),f[687](item),
                    f[688](item),f[689](item),f[690](item),f[691](item),f[692](item),f[693](item),f[694](item),f[695](item),
                    f[696](item),f[697](item),f[698](item),f[699](item),f[700](item),f[701](item),f[702](item),f[703](item),
                    f[704](item),f[705](item),f[706](item),f[707](item),f[708](item),f[709](item),f[710](item),f[711](item),
                    f[712](item),f[713](item),f[714](item),f[715](item),f[716](item),f[717](item),f[718](item),f[719](item),
                    f[720](item),f[721](item),f[722](item),f[723](item),f[724](item),f[725](item),f[726](item),f[727](item),
                    f[728](item),f[729](item),f[730](item),f[731](item),f[732](item),f[733](item),f[734](item),f[735](item),
                    f[736](item),f[737](item),f[738](item),f[739](item),f[740](item),f[741](item),f[742](item),f[743](item),
                    f[744](item),f[745](item),f[746](item),f[747](item),f[748](item),f[749](item),f[750](item),f[751](item),
                    f[752](item),f[753](item),f[754](item),

                });
            }
            // ToArray copies the accumulated rows into a new outer array sized to the number of
            // elements. The inner row arrays are the same instances built in the loop, not copies.
            // An empty input gives a zero-length outer array, not null, so callers can iterate the
            // result without a null check.
            return result.ToArray();
        }
    }
}
