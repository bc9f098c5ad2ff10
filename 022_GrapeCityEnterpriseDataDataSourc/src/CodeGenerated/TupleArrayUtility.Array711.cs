/*
 * Turns a sequence of records into a lazily built sequence of object arrays, one array per record,
 * each holding exactly 711 values. The single extension method pairs each array slot with the
 * selector at the same index of the supplied list, so the list fixes both the content and the
 * order of the columns. Nothing is computed until the result is enumerated, and each enumeration
 * runs every selector again and builds new arrays. The width of 711 is written into the code
 * rather than read from the list's Count, so callers must supply at least that many selectors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Static holder that exposes ToTupleArray as an extension method on any IEnumerable&lt;T&gt;
    /// once this namespace is imported. It declares no fields, so two calls share nothing except
    /// the arguments they are given. Whether the supplied selectors may safely run at the same time
    /// on several threads depends only on what those delegates do.
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// Produces one object[] per input element, where slot i holds selectCols[i] applied to
        /// that element. For example, 3 rows and 711 selectors give 3 arrays of length 711 built
        /// from 2,133 selector calls, and array[5] of the second row is selectCols[5](second row).
        /// Selectors at index 711 and above are ignored. A list with fewer than 711 entries does
        /// not fail here: the ArgumentOutOfRangeException appears during enumeration, when the
        /// first row is built. If data is empty, no selector is ever called and even a too-short
        /// list raises nothing. A null list, or a null entry in it, surfaces as a
        /// NullReferenceException during enumeration.
        /// </summary>
        public static IEnumerable<object[]> ToTupleArray<Tin>(this IEnumerable<Tin> data,List<Func<Tin, object>> selectCols )
        {
           
            // Enumerable.Select checks eagerly that data is not null, but the lambda runs only as
            // the caller iterates. It captures the list by reference, so entries replaced between
            // two enumerations are used by the later one. Within each row, the array initializer
            // evaluates its elements left to right, so the selectors run in index order from 0 to
            // 710. If one of them throws, the later selectors for that row are not called, and the
            // exception propagates out of MoveNext. Earlier rows already handed to the caller
            // remain valid. Each row gets a newly allocated array, so a caller can modify one row
            // without affecting others or later enumerations.
            return data.Select(r => new object[]
            {
                selectCols[0](r), selectCols[1](r), selectCols[2](r), selectCols[3](r), selectCols[4](r),
                selectCols[5](r), selectCols[6](r), selectCols[7](r), selectCols[8](r), selectCols[9](r),
                selectCols[10](r), selectCols[11](r), selectCols[12](r), selectCols[13](r), selectCols[14](r),
                selectCols[15](r), selectCols[16](r), selectCols[17](r), selectCols[18](r), selectCols[19](r),
                selectCols[20](r), selectCols[21](r), selectCols[22](r), selectCols[23](r), selectCols[24](r),
                selectCols[25](r), selectCols[26](r), selectCols[27](r), selectCols[28](r), selectCols[29](r),
                selectCols[30](r), selectCols[31](r), selectCols[32](r), selectCols[33](r), selectCols[34](r),
                selectCols[35](r), selectCols[36](r), selectCols[37](r), selectCols[38](r), selectCols[39](r),
                selectCols[40](r), selectCols[41](r), selectCols[42](r), selectCols[43](r), selectCols[44](r),
                selectCols[45](r), selectCols[46](r), selectCols[47](r), selectCols[48](r), selectCols[49](r),
                selectCols[50](r), selectCols[51](r), selectCols[52](r), selectCols[53](r), selectCols[54](r),
                selectCols[55](r), selectCols[56](r), selectCols[57](r), selectCols[58](r), selectCols[59](r),
                selectCols[60](r), selectCols[61](r), selectCols[62](r), selectCols[63](r), selectCols[64](r),
                selectCols[65](r), selectCols[66](r), selectCols[67](r), selectCols[68](r), selectCols[69](r),
                selectCols[70](r), selectCols[71](r), selectCols[72](r), selectCols[73](r), selectCols[74](r),
                selectCols[75](r), selectCols[76](r), selectCols[77](r), selectCols[78](r), selectCols[79](r),
                selectCols[80](r), selectCols[81](r), selectCols[82](r), selectCols[83](r), selectCols[84](r),
                selectCols[85](r), selectCols[86](r), selectCols[87](r), selectCols[88](r), selectCols[89](r),
                selectCols[90](r), selectCols[91](r), selectCols[92](r), selectCols[93](r), selectCols[94](r),
                selectCols[95](r), selectCols[96](r), selectCols[97](r), selectCols[98](r), selectCols[99](r),
                selectCols[100](r), selectCols[101](r), selectCols[102](r), selectCols[103](r), selectCols[104](r),
                selectCols[105](r), selectCols[106](r), selectCols[107](r), selectCols[108](r), selectCols[109](r),
                selectCols[110](r), selectCols[111](r), selectCols[112](r), selectCols[113](r), selectCols[114](r),
                selectCols[115](r), selectCols[116](r), selectCols[117](r), selectCols[118](r), selectCols[119](r),
                selectCols[120](r), selectCols[121](r), selectCols[122](r), selectCols[123](r), selectCols[124](r),
                selectCols[125](r), selectCols[126](r), selectCols[127](r), selectCols[128](r), selectCols[129](r),
                selectCols[130](r), selectCols[131](r), selectCols[132](r), selectCols[133](r), selectCols[134](r),
                selectCols[135](r), selectCols[136](r), selectCols[137](r), selectCols[138](r), selectCols[139](r),
                selectCols[140](r), selectCols[141](r), selectCols[142](r), selectCols[143](r), selectCols[144](r),
                selectCols[145](r), selectCols[146](r), selectCols[147](r), selectCols[148](r), selectCols[149](r),
                selectCols[150](r), selectCols[151](r), selectCols[152](r), selectCols[153](r), selectCols[154](r),
                selectCols[155](r), selectCols[156](r), selectCols[157](r), selectCols[158](r), selectCols[159](r),
                selectCols[160](r), selectCols[161](r), selectCols[162](r), selectCols[163](r), selectCols[164](r),
                selectCols[165](r), selectCols[166](r), selectCols[167](r), selectCols[168](r), selectCols[169](r),
                selectCols[170](r), selectCols[171](r), selectCols[172](r), selectCols[173](r), selectCols[174](r),
                selectCols[175](r), selectCols[176](r), selectCols[177](r), selectCols[178](r), selectCols[179](r),
                selectCols[180](r), selectCols[181](r), selectCols[182](r), selectCols[183](r), selectCols[184](r),
                selectCols[185](r), selectCols[186](r), selectCols[187](r), selectCols[188](r), selectCols[189](r),
                selectCols[190](r), selectCols[191](r), selectCols[192](r), selectCols[193](r), selectCols[194](r),
                selectCols[195](r), selectCols[196](r), selectCols[197](r), selectCols[198](r), selectCols[199](r),
                selectCols[200](r), selectCols[201](r), selectCols[202](r), selectCols[203](r), selectCols[204](r),
                selectCols[205](r), selectCols[206](r), selectCols[207](r), selectCols[208](r), selectCols[209](r),
                selectCols[210](r), selectCols[211](r), selectCols[212](r), selectCols[213](r), selectCols[214](r),
                selectCols[215](r), selectCols[216](r), selectCols[217](r), selectCols[218](r), selectCols[219](r),
                selectCols[220](r), selectCols[221](r), selectCols[222](r), selectCols[223](r), selectCols[224](r),
                selectCols[225](r), selectCols[226](r), selectCols[227](r), selectCols[228](r), selectCols[229](r),
                selectCols[230](r), selectCols[231](r), selectCols[232](r), selectCols[233](r), selectCols[234](r),
                selectCols[235](r), selectCols[236](r), selectCols[237](r), selectCols[238](r), selectCols[239](r),
                selectCols[240](r), selectCols[241](r), selectCols[242](r), selectCols[243](r), selectCols[244](r),
                selectCols[245](r), selectCols[246](r), selectCols[247](r), selectCols[248](r), selectCols[249](r),
                selectCols[250](r), selectCols[251](r), selectCols[252](r), selectCols[253](r), selectCols[254](r),
                selectCols[255](r), selectCols[256](r), selectCols[257](r), selectCols[258](r), selectCols[259](r),
                selectCols[260](r), selectCols[261](r), selectCols[262](r), selectCols[263](r), selectCols[264](r),
                selectCols[265](r), selectCols[266](r), selectCols[267](r), selectCols[268](r), selectCols[269](r),
                selectCols[270](r), selectCols[271](r), selectCols[272](r), selectCols[273](r), selectCols[274](r),
                selectCols[275](r), selectCols[276](r), selectCols[277](r), selectCols[278](r), selectCols[279](r),
                selectCols[280](r), selectCols[281](r), selectCols[282](r), selectCols[283](r), selectCols[284](r),
                selectCols[285](r), selectCols[286](r), selectCols[287](r), selectCols[288](r), selectCols[289](r),
                selectCols[290](r), selectCols[291](r), selectCols[292](r), selectCols[293](r), selectCols[294](r),
                selectCols[295](r), selectCols[296](r), selectCols[297](r), selectCols[298](r), selectCols[299](r),
                selectCols[300](r), selectCols[301](r), selectCols[302](r), selectCols[303](r), selectCols[304](r),
                selectCols[305](r), selectCols[306](r), selectCols[307](r), selectCols[308](r), selectCols[309](r),
                selectCols[310](r), selectCols[311](r), selectCols[312](r), selectCols[313](r), selectCols[314](r),
                selectCols[315](r), selectCols[316](r), selectCols[317](r), selectCols[318](r), selectCols[319](r),
                selectCols[320](r), selectCols[321](r), selectCols[322](r), selectCols[323](r), selectCols[324](r),
                selectCols[325](r), selectCols[326](r), selectCols[327](r), selectCols[328](r), selectCols[329](r),
                selectCols[330](r), selectCols[331](r), selectCols[332](r), selectCols[333](r), selectCols[334](r),
                selectCols[335](r), selectCols[336](r), selectCols[337](r), selectCols[338](r), selectCols[339](r),
                selectCols[340](r), selectCols[341](r), selectCols[342](r), selectCols[343](r), selectCols[344](r),
                selectCols[345](r), selectCols[346](r), selectCols[347](r), selectCols[348](r), selectCols[349](r),
                selectCols[350](r), selectCols[351](r), selectCols[352](r), selectCols[353](r), selectCols[354](r),
                selectCols[355](r), selectCols[356](r), selectCols[357](r), selectCols[358](r), selectCols[359](r),
                selectCols[360](r), selectCols[361](r), selectCols[362](r), selectCols[363](r), selectCols[364](r),
                selectCols[365](r), selectCols[366](r), selectCols[367](r), selectCols[368](r), selectCols[369](r),
                selectCols[370](r), selectCols[371](r), selectCols[372](r), selectCols[373](r), selectCols[374](r),
                selectCols[375](r), selectCols[376](r), selectCols[377](r), selectCols[378](r), selectCols[379](r),
                selectCols[380](r), selectCols[381](r), selectCols[382](r), selectCols[383](r), selectCols[384](r),
                selectCols[385](r), selectCols[386](r), selectCols[387](r), selectCols[388](r), selectCols[389](r),
                selectCols[390](r), selectCols[391](r), selectCols[392](r), selectCols[393](r), selectCols[394](r),
                selectCols[395](r), selectCols[396](r), selectCols[397](r), selectCols[398](r), selectCols[399](r),
                selectCols[400](r), selectCols[401](r), selectCols[402](r), selectCols[403](r), selectCols[404](r),
                selectCols[405](r), selectCols[406](r), selectCols[407](r), selectCols[408](r), selectCols[409](r),
                selectCols[410](r), selectCols[411](r), selectCols[412](r), selectCols[413](r), selectCols[414](r),
                selectCols[415](r), selectCols[416](r), selectCols[417](r), selectCols[418](r), selectCols[419](r),
                selectCols[420](r), selectCols[421](r), selectCols[422](r), selectCols[423](r), selectCols[424](r),
                selectCols[425](r), selectCols[426](r), selectCols[427](r), selectCols[428](r), selectCols[429](r),
                selectCols[430](r), selectCols[431](r), selectCols[432](r), selectCols[433](r), selectCols[434](r),
                selectCols[435](r), selectCols[436](r), selectCols[437](r), selectCols[438](r), selectCols[439](r),
                selectCols[440](r), selectCols[441](r), selectCols[442](r), selectCols[443](r), selectCols[444](r),
                selectCols[445](r), selectCols[446](r), selectCols[447](r), selectCols[448](r), selectCols[449](r),
                selectCols[450](r), selectCols[451](r), selectCols[452](r), selectCols[453](r), selectCols[454](r),
                selectCols[455](r), selectCols[456](r), selectCols[457](r), selectCols[458](r), selectCols[459](r),
                selectCols[460](r), selectCols[461](r), selectCols[462](r), selectCols[463](r), selectCols[464](r),
                selectCols[465](r), selectCols[466](r), selectCols[467](r), selectCols[468](r), selectCols[469](r),
                selectCols[470](r), selectCols[471](r), selectCols[472](r), selectCols[473](r), selectCols[474](r),
                selectCols[475](r), selectCols[476](r), selectCols[477](r), selectCols[478](r), selectCols[479](r),
                selectCols[480](r), selectCols[481](r), selectCols[482](r), selectCols[483](r), selectCols[484](r),
                selectCols[485](r), selectCols[486](r), selectCols[487](r), selectCols[488](r), selectCols[489](r),
                selectCols[490](r), selectCols[491](r), selectCols[492](r), selectCols[493](r), selectCols[494](r),
                selectCols[495](r), selectCols[496](r), selectCols[497](r), selectCols[498](r), selectCols[499](r),
                selectCols[500](r), selectCols[501](r), selectCols[502](r), selectCols[503](r), selectCols[504](r),
                selectCols[505](r), selectCols[506](r), selectCols[507](r), selectCols[508](r), selectCols[509](r),
                selectCols[510](r), selectCols[511](r), selectCols[512](r), selectCols[513](r), selectCols[514](r),
                selectCols[515](r), selectCols[516](r), selectCols[517](r), selectCols[518](r), selectCols[519](r),
                selectCols[520](r), selectCols[521](r), selectCols[522](r), selectCols[523](r), selectCols[524](r),
                selectCols[525](r), selectCols[526](r), selectCols[527](r), selectCols[528](r), selectCols[529](r),
                selectCols[530](r), selectCols[531](r), selectCols[532](r), selectCols[533](r), selectCols[534](r),
                selectCols[535](r), selectCols[536](r), selectCols[537](r), selectCols[538](r), selectCols[539](r),
                selectCols[540](r), selectCols[541](r), selectCols[542](r), selectCols[543](r), selectCols[544](r),
                selectCols[545](r), selectCols[546](r), selectCols[547](r), selectCols[548](r), selectCols[549](r),
                selectCols[550](r), selectCols[551](r), selectCols[552](r), selectCols[553](r), selectCols[554](r),
                selectCols[555](r), selectCols[556](r), selectCols[557](r), selectCols[558](r), selectCols[559](r),
                selectCols[560](r), selectCols[561](r), selectCols[562](r), selectCols[563](r), selectCols[564](r),
                selectCols[565](r), selectCols[566](r), selectCols[567](r), selectCols[568](r), selectCols[569](r),
                selectCols[570](r), selectCols[571](r), selectCols[572](r), selectCols[573](r), selectCols[574](r),
                selectCols[575](r), selectCols[576](r), selectCols[577](r), selectCols[578](r), selectCols[579](r),
                selectCols[580](r), selectCols[581](r), selectCols[582](r), selectCols[583](r), selectCols[584](r),
                selectCols[585](r), selectCols[586](r), selectCols[587](r), selectCols[588](r), selectCols[589](r),
                selectCols[590](r), selectCols[591](r), selectCols[592](r), selectCols[593](r), selectCols[594](r),
                selectCols[595](r), selectCols[596](r), selectCols[597](r), selectCols[598](r), selectCols[599](r),
                selectCols[600](r), selectCols[601](r), selectCols[602](r), selectCols[603](r), selectCols[604](r),
                selectCols[605](r), selectCols[606](r), selectCols[607](r), selectCols[608](r), selectCols[609](r),
                selectCols[610](r), selectCols[611](r), selectCols[612](r), selectCols[613](r), selectCols[614](r),
                selectCols[615](r), selectCols[616](r), selectCols[617](r), selectCols[618](r), selectCols[619](r),
                selectCols[620](r), selectCols[621](r), selectCols[622](r), selectCols[623](r), selectCols[624](r),
                selectCols[625](r), selectCols[626](r), selectCols[627](r), selectCols[628](r), selectCols[629](r),
                selectCols[630](r), selectCols[631](r), selectCols[632](r), selectCols[633](r), selectCols[634](r),
                selectCols[635](r), selectCols[636](r), selectCols[637](r), selectCols[638](r), selectCols[639](r),
                selectCols[640](r), selectCols[641](r), selectCols[642](r), selectCols[643](r), selectCols[644](r),
                selectCols[645](r), selectCols[646](r), selectCols[647](r), selectCols[648](r), selectCols[649](r),
                selectCols[650](r), selectCols[651](r), selectCols[652](r), selectCols[653](r), selectCols[654](r),
                selectCols[655](r), selectCols[656](r), selectCols[657](r), selectCols[658](r), selectCols[659](r),
                selectCols[660](r), selectCols[661](r), selectCols[662](r), selectCols[663](r), selectCols[664](r),
                selectCols[665](r), selectCols[666](r), selectCols[667](r), selectCols[668](r), selectCols[669](r),
                selectCols[670](r), selectCols[671](r), selectCols[672](r), selectCols[673](r), selectCols[674](r),
                selectCols[675](r), selectCols[676](r), selectCols[677](r), selectCols[678](r), selectCols[679](r),
                selectCols[680](r), selectCols[681](r), selectCols[682](r), selectCols[683](r), selectCols[684](r),
                selectCols[685](r), selectCols[686](r), selectCols[687](r), selectCols[688](r), selectCols[689](r),
                selectCols[690](r), selectCols[691](r), selectCols[692](r), selectCols[693](r), selectCols[694](r),
                selectCols[695](r), selectCols[696](r), selectCols[697](r), selectCols[698](r), selectCols[699](r),
                selectCols[700](r), selectCols[701](r), selectCols[702](r), selectCols[703](r), selectCols[704](r),
                selectCols[705](r), selectCols[706](r), selectCols[707](r), selectCols[708](r), selectCols[709](r),
                selectCols[710](r)
            });
        }
    }

}
