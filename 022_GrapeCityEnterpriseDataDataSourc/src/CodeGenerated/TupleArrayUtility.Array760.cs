/*
 * Turns a sequence of rows of any type into a sequence of fixed-width object arrays, one array per
 * row. Position i of each array holds the value that the i-th delegate in a caller-supplied list
 * returns for that row. The single method ConvertToArray does this with a LINQ projection, so no
 * work happens until the result is enumerated. Nothing is shared between rows except the delegate
 * list. Every produced array has exactly 760 slots, indexed 0 through 759, so the list must supply
 * at least 760 delegates, and any delegates past index 759 are never called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 将一个 IEnumerable{<typeparamref name="Tin"/>} 按照 Func 列表，转换成 IEnumerable{object[]}
        /// </summary>
        /// <typeparam name="Tin">输入类型</typeparam>
        /// <param name="input">输入集合</param>
        public static System.Collections.Generic.IEnumerable<object[]>
            ConvertToArray<Tin>(IEnumerable<Tin> input, List<Func<Tin, object>> funcs)
        {
            // Select defers the work, so a null input throws ArgumentNullException here, but a
            // null or too-short funcs list fails only during enumeration, with
            // NullReferenceException or ArgumentOutOfRangeException. Within a row the delegates
            // run left to right from funcs[0], and an exception from any of them ends enumeration
            // at that row. Empty input yields an empty sequence and calls no delegate. Each
            // enumeration reruns every delegate and builds new arrays, and edits to the list
            // before enumeration take effect. Example: 3 rows give 3 arrays of 760, and slot 5 of
            // the second array is funcs[5] applied to the second row.
            return input.Select(r => new object[] {
                funcs[0](r),funcs[1](r),funcs[2](r),funcs[3](r),funcs[4](r),funcs[5](r),funcs[6](r),funcs[7](r),funcs[8](r),funcs[9](r),
                funcs[10](r),funcs[11](r),funcs[12](r),funcs[13](r),funcs[14](r),funcs[15](r),funcs[16](r),funcs[17](r),funcs[18](r),funcs[19](r),
                funcs[20](r),funcs[21](r),funcs[22](r),funcs[23](r),funcs[24](r),funcs[25](r),funcs[26](r),funcs[27](r),funcs[28](r),funcs[29](r),
                funcs[30](r),funcs[31](r),funcs[32](r),funcs[33](r),funcs[34](r),funcs[35](r),funcs[36](r),funcs[37](r),funcs[38](r),funcs[39](r),
                funcs[40](r),funcs[41](r),funcs[42](r),funcs[43](r),funcs[44](r),funcs[45](r),funcs[46](r),funcs[47](r),funcs[48](r),funcs[49](r),
                funcs[50](r),funcs[51](r),funcs[52](r),funcs[53](r),funcs[54](r),funcs[55](r),funcs[56](r),funcs[57](r),funcs[58](r),funcs[59](r),
                funcs[60](r),funcs[61](r),funcs[62](r),funcs[63](r),funcs[64](r),funcs[65](r),funcs[66](r),funcs[67](r),funcs[68](r),funcs[69](r),
                funcs[70](r),funcs[71](r),funcs[72](r),funcs[73](r),funcs[74](r),funcs[75](r),funcs[76](r),funcs[77](r),funcs[78](r),funcs[79](r),
                funcs[80](r),funcs[81](r),funcs[82](r),funcs[83](r),funcs[84](r),funcs[85](r),funcs[86](r),funcs[87](r),funcs[88](r),funcs[89](r),
                funcs[90](r),funcs[91](r),funcs[92](r),funcs[93](r),funcs[94](r),funcs[95](r),funcs[96](r),funcs[97](r),funcs[98](r),funcs[99](r),
                funcs[100](r),funcs[101](r),funcs[102](r),funcs[103](r),funcs[104](r),funcs[105](r),funcs[106](r),funcs[107](r),funcs[108](r),funcs[109](r),
                funcs[110](r),funcs[111](r),funcs[112](r),funcs[113](r),funcs[114](r),funcs[115](r),funcs[116](r),funcs[117](r),funcs[118](r),funcs[119](r),
                funcs[120](r),funcs[121](r),funcs[122](r),funcs[123](r),funcs[124](r),funcs[125](r),funcs[126](r),funcs[127](r),funcs[128](r),funcs[129](r),
                funcs[130](r),funcs[131](r),funcs[132](r),funcs[133](r),funcs[134](r),funcs[135](r),funcs[136](r),funcs[137](r),funcs[138](r),funcs[139](r),
                funcs[140](r),funcs[141](r),funcs[142](r),funcs[143](r),funcs[144](r),funcs[145](r),funcs[146](r),funcs[147](r),funcs[148](r),funcs[149](r),
                funcs[150](r),funcs[151](r),funcs[152](r),funcs[153](r),funcs[154](r),funcs[155](r),funcs[156](r),funcs[157](r),funcs[158](r),funcs[159](r),
                funcs[160](r),funcs[161](r),funcs[162](r),funcs[163](r),funcs[164](r),funcs[165](r),funcs[166](r),funcs[167](r),funcs[168](r),funcs[169](r),
                funcs[170](r),funcs[171](r),funcs[172](r),funcs[173](r),funcs[174](r),funcs[175](r),funcs[176](r),funcs[177](r),funcs[178](r),funcs[179](r),
                funcs[180](r),funcs[181](r),funcs[182](r),funcs[183](r),funcs[184](r),funcs[185](r),funcs[186](r),funcs[187](r),funcs[188](r),funcs[189](r),
                funcs[190](r),funcs[191](r),funcs[192](r),funcs[193](r),funcs[194](r),funcs[195](r),funcs[196](r),funcs[197](r),funcs[198](r),funcs[199](r),
                funcs[200](r),funcs[201](r),funcs[202](r),funcs[203](r),funcs[204](r),funcs[205](r),funcs[206](r),funcs[207](r),funcs[208](r),funcs[209](r),
                funcs[210](r),funcs[211](r),funcs[212](r),funcs[213](r),funcs[214](r),funcs[215](r),funcs[216](r),funcs[217](r),funcs[218](r),funcs[219](r),
                funcs[220](r),funcs[221](r),funcs[222](r),funcs[223](r),funcs[224](r),funcs[225](r),funcs[226](r),funcs[227](r),funcs[228](r),funcs[229](r),
                funcs[230](r),funcs[231](r),funcs[232](r),funcs[233](r),funcs[234](r),funcs[235](r),funcs[236](r),funcs[237](r),funcs[238](r),funcs[239](r),
                funcs[240](r),funcs[241](r),funcs[242](r),funcs[243](r),funcs[244](r),funcs[245](r),funcs[246](r),funcs[247](r),funcs[248](r),funcs[249](r),
                funcs[250](r),funcs[251](r),funcs[252](r),funcs[253](r),funcs[254](r),funcs[255](r),funcs[256](r),funcs[257](r),funcs[258](r),funcs[259](r),
                funcs[260](r),funcs[261](r),funcs[262](r),funcs[263](r),funcs[264](r),funcs[265](r),funcs[266](r),funcs[267](r),funcs[268](r),funcs[269](r),
                funcs[270](r),funcs[271](r),funcs[272](r),funcs[273](r),funcs[274](r),funcs[275](r),funcs[276](r),funcs[277](r),funcs[278](r),funcs[279](r),
                funcs[280](r),funcs[281](r),funcs[282](r),funcs[283](r),funcs[284](r),funcs[285](r),funcs[286](r),funcs[287](r),funcs[288](r),funcs[289](r),
                funcs[290](r),funcs[291](r),funcs[292](r),funcs[293](r),funcs[294](r),funcs[295](r),funcs[296](r),funcs[297](r),funcs[298](r),funcs[299](r),
                funcs[300](r),funcs[301](r),funcs[302](r),funcs[303](r),funcs[304](r),funcs[305](r),funcs[306](r),funcs[307](r),funcs[308](r),funcs[309](r),
                funcs[310](r),funcs[311](r),funcs[312](r),funcs[313](r),funcs[314](r),funcs[315](r),funcs[316](r),funcs[317](r),funcs[318](r),funcs[319](r),
                funcs[320](r),funcs[321](r),funcs[322](r),funcs[323](r),funcs[324](r),funcs[325](r),funcs[326](r),funcs[327](r),funcs[328](r),funcs[329](r),
                funcs[330](r),funcs[331](r),funcs[332](r),funcs[333](r),funcs[334](r),funcs[335](r),funcs[336](r),funcs[337](r),funcs[338](r),funcs[339](r),
                funcs[340](r),funcs[341](r),funcs[342](r),funcs[343](r),funcs[344](r),funcs[345](r),funcs[346](r),funcs[347](r),funcs[348](r),funcs[349](r),
                funcs[350](r),funcs[351](r),funcs[352](r),funcs[353](r),funcs[354](r),funcs[355](r),funcs[356](r),funcs[357](r),funcs[358](r),funcs[359](r),
                funcs[360](r),funcs[361](r),funcs[362](r),funcs[363](r),funcs[364](r),funcs[365](r),funcs[366](r),funcs[367](r),funcs[368](r),funcs[369](r),
                funcs[370](r),funcs[371](r),funcs[372](r),funcs[373](r),funcs[374](r),funcs[375](r),funcs[376](r),funcs[377](r),funcs[378](r),funcs[379](r),
                funcs[380](r),funcs[381](r),funcs[382](r),funcs[383](r),funcs[384](r),funcs[385](r),funcs[386](r),funcs[387](r),funcs[388](r),funcs[389](r),
                funcs[390](r),funcs[391](r),funcs[392](r),funcs[393](r),funcs[394](r),funcs[395](r),funcs[396](r),funcs[397](r),funcs[398](r),funcs[399](r),
                funcs[400](r),funcs[401](r),funcs[402](r),funcs[403](r),funcs[404](r),funcs[405](r),funcs[406](r),funcs[407](r),funcs[408](r),funcs[409](r),
                funcs[410](r),funcs[411](r),funcs[412](r),funcs[413](r),funcs[414](r),funcs[415](r),funcs[416](r),funcs[417](r),funcs[418](r),funcs[419](r),
                funcs[420](r),funcs[421](r),funcs[422](r),funcs[423](r),funcs[424](r),funcs[425](r),funcs[426](r),funcs[427](r),funcs[428](r),funcs[429](r),
                funcs[430](r),funcs[431](r),funcs[432](r),funcs[433](r),funcs[434](r),funcs[435](r),funcs[436](r),funcs[437](r),funcs[438](r),funcs[439](r),
                funcs[440](r),funcs[441](r),funcs[442](r),funcs[443](r),funcs[444](r),funcs[445](r),funcs[446](r),funcs[447](r),funcs[448](r),funcs[449](r),
                funcs[450](r),funcs[451](r),funcs[452](r),funcs[453](r),funcs[454](r),funcs[455](r),funcs[456](r),funcs[457](r),funcs[458](r),funcs[459](r),
                funcs[460](r),funcs[461](r),funcs[462](r),funcs[463](r),funcs[464](r),funcs[465](r),funcs[466](r),funcs[467](r),funcs[468](r),funcs[469](r),
                funcs[470](r),funcs[471](r),funcs[472](r),funcs[473](r),funcs[474](r),funcs[475](r),funcs[476](r),funcs[477](r),funcs[478](r),funcs[479](r),
                funcs[480](r),funcs[481](r),funcs[482](r),funcs[483](r),funcs[484](r),funcs[485](r),funcs[486](r),funcs[487](r),funcs[488](r),funcs[489](r),
                funcs[490](r),funcs[491](r),funcs[492](r),funcs[493](r),funcs[494](r),funcs[495](r),funcs[496](r),funcs[497](r),funcs[498](r),funcs[499](r),
                funcs[500](r),funcs[501](r),funcs[502](r),funcs[503](r),funcs[504](r),funcs[505](r),funcs[506](r),funcs[507](r),funcs[508](r),funcs[509](r),
                funcs[510](r),funcs[511](r),funcs[512](r),funcs[513](r),funcs[514](r),funcs[515](r),funcs[516](r),funcs[517](r),funcs[518](r),funcs[519](r),
                funcs[520](r),funcs[521](r),funcs[522](r),funcs[523](r),funcs[524](r),funcs[525](r),funcs[526](r),funcs[527](r),funcs[528](r),funcs[529](r),
                funcs[530](r),funcs[531](r),funcs[532](r),funcs[533](r),funcs[534](r),funcs[535](r),funcs[536](r),funcs[537](r),funcs[538](r),funcs[539](r),
                funcs[540](r),funcs[541](r),funcs[542](r),funcs[543](r),funcs[544](r),funcs[545](r),funcs[546](r),funcs[547](r),funcs[548](r),funcs[549](r),
                funcs[550](r),funcs[551](r),funcs[552](r),funcs[553](r),funcs[554](r),funcs[555](r),funcs[556](r),funcs[557](r),funcs[558](r),funcs[559](r),
                funcs[560](r),funcs[561](r),funcs[562](r),funcs[563](r),funcs[564](r),funcs[565](r),funcs[566](r),funcs[567](r),funcs[568](r),funcs[569](r),
                funcs[570](r),funcs[571](r),funcs[572](r),funcs[573](r),funcs[574](r),funcs[575](r),funcs[576](r),funcs[577](r),funcs[578](r),funcs[579](r),
                funcs[580](r),funcs[581](r),funcs[582](r),funcs[583](r),funcs[584](r),funcs[585](r),funcs[586](r),funcs[587](r),funcs[588](r),funcs[589](r),
                funcs[590](r),funcs[591](r),funcs[592](r),funcs[593](r),funcs[594](r),funcs[595](r),funcs[596](r),funcs[597](r),funcs[598](r),funcs[599](r),
                funcs[600](r),funcs[601](r),funcs[602](r),funcs[603](r),funcs[604](r),funcs[605](r),funcs[606](r),funcs[607](r),funcs[608](r),funcs[609](r),
                funcs[610](r),funcs[611](r),funcs[612](r),funcs[613](r),funcs[614](r),funcs[615](r),funcs[616](r),funcs[617](r),funcs[618](r),funcs[619](r),
                funcs[620](r),funcs[621](r),funcs[622](r),funcs[623](r),funcs[624](r),funcs[625](r),funcs[626](r),funcs[627](r),funcs[628](r),funcs[629](r),
                funcs[630](r),funcs[631](r),funcs[632](r),funcs[633](r),funcs[634](r),funcs[635](r),funcs[636](r),funcs[637](r),funcs[638](r),funcs[639](r),
                funcs[640](r),funcs[641](r),funcs[642](r),funcs[643](r),funcs[644](r),funcs[645](r),funcs[646](r),funcs[647](r),funcs[648](r),funcs[649](r),
                funcs[650](r),funcs[651](r),funcs[652](r),funcs[653](r),funcs[654](r),funcs[655](r),funcs[656](r),funcs[657](r),funcs[658](r),funcs[659](r),
                funcs[660](r),funcs[661](r),funcs[662](r),funcs[663](r),funcs[664](r),funcs[665](r),funcs[666](r),funcs[667](r),funcs[668](r),funcs[669](r),
                funcs[670](r),funcs[671](r),funcs[672](r),funcs[673](r),funcs[674](r),funcs[675](r),funcs[676](r),funcs[677](r),funcs[678](r),funcs[679](r),
                funcs[680](r),funcs[681](r),funcs[682](r),funcs[683](r),funcs[684](r),funcs[685](r),funcs[686](r),funcs[687](r),funcs[688](r),funcs[689](r),
                funcs[690](r),funcs[691](r),funcs[692](r),funcs[693](r),funcs[694](r),funcs[695](r),funcs[696](r),funcs[697](r),funcs[698](r),funcs[699](r),
                funcs[700](r),funcs[701](r),funcs[702](r),funcs[703](r),funcs[704](r),funcs[705](r),funcs[706](r),funcs[707](r),funcs[708](r),funcs[709](r),
                funcs[710](r),funcs[711](r),funcs[712](r),funcs[713](r),funcs[714](r),funcs[715](r),funcs[716](r),funcs[717](r),funcs[718](r),funcs[719](r),
                funcs[720](r),funcs[721](r),funcs[722](r),funcs[723](r),funcs[724](r),funcs[725](r),funcs[726](r),funcs[727](r),funcs[728](r),funcs[729](r),
                funcs[730](r),funcs[731](r),funcs[732](r),funcs[733](r),funcs[734](r),funcs[735](r),funcs[736](r),funcs[737](r),funcs[738](r),funcs[739](r),
                funcs[740](r),funcs[741](r),funcs[742](r),funcs[743](r),funcs[744](r),funcs[745](r),funcs[746](r),funcs[747](r),funcs[748](r),funcs[749](r),
                funcs[750](r),funcs[751](r),funcs[752](r),funcs[753](r),funcs[754](r),funcs[755](r),funcs[756](r),funcs[757](r),funcs[758](r),funcs[759](r)});
        }
    }
}
