/*
 * Turns a sequence of rows of any type into a lazily evaluated sequence of object arrays, one per
 * row, each exactly 863 slots wide. The caller supplies one extractor delegate per column, and the
 * delegate at list position k fills slot k of every array. No work happens when the method is
 * called. Rows are read and delegates run only as the result is enumerated, and again on every
 * fresh enumeration. The list of delegates is captured by reference, so it must hold at least 863
 * entries by the time enumeration starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Requires Getters to hold at least 863 delegates. Entries at index 863 and above are
        /// never read. If the list is shorter, enumeration fails with ArgumentOutOfRangeException
        /// on the first row, since the List indexer is hit as that row's array is built. The width
        /// is fixed at 863 whatever the list length, so a 10-column input still needs 863
        /// delegates. A null tupleArray makes Enumerable.Select throw ArgumentNullException at call
        /// time. A null Getters only fails with NullReferenceException once the first row is
        /// enumerated.
        /// </summary>
        public static IEnumerable<object[]> GenericTupleEnumerable<Tin>(IEnumerable<Tin> tupleArray, List<Func<Tin, object>> Getters)
        {
            // For each row r, the array initializer calls Getters[0](r) through Getters[862](r)
            // left to right, so each delegate runs once per row in index order. Any side effects
            // between delegates happen in that order. For example, two input rows yield two arrays
            // of length 863, and slot 5 of the second array holds Getters[5] applied to the second
            // row. An empty input yields an empty sequence and no delegate is ever called. Because
            // the query is deferred, an exception thrown inside a delegate surfaces from MoveNext
            // during enumeration, not from this method. A new array is allocated per row.
            return from r in tupleArray
                   select new object[] {
                    Getters[0](r),Getters[1](r),Getters[2](r),Getters[3](r),Getters[4](r),Getters[5](r),Getters[6](r),Getters[7](r),Getters[8](r),Getters[9](r),
                    Getters[10](r),Getters[11](r),Getters[12](r),Getters[13](r),Getters[14](r),Getters[15](r),Getters[16](r),Getters[17](r),Getters[18](r),Getters[19](r),
                    Getters[20](r),Getters[21](r),Getters[22](r),Getters[23](r),Getters[24](r),Getters[25](r),Getters[26](r),Getters[27](r),Getters[28](r),Getters[29](r),
                    Getters[30](r),Getters[31](r),Getters[32](r),Getters[33](r),Getters[34](r),Getters[35](r),Getters[36](r),Getters[37](r),Getters[38](r),Getters[39](r),
                    Getters[40](r),Getters[41](r),Getters[42](r),Getters[43](r),Getters[44](r),Getters[45](r),Getters[46](r),Getters[47](r),Getters[48](r),Getters[49](r),
                    Getters[50](r),Getters[51](r),Getters[52](r),Getters[53](r),Getters[54](r),Getters[55](r),Getters[56](r),Getters[57](r),Getters[58](r),Getters[59](r),
                    Getters[60](r),Getters[61](r),Getters[62](r),Getters[63](r),Getters[64](r),Getters[65](r),Getters[66](r),Getters[67](r),Getters[68](r),Getters[69](r),
                    Getters[70](r),Getters[71](r),Getters[72](r),Getters[73](r),Getters[74](r),Getters[75](r),Getters[76](r),Getters[77](r),Getters[78](r),Getters[79](r),
                    Getters[80](r),Getters[81](r),Getters[82](r),Getters[83](r),Getters[84](r),Getters[85](r),Getters[86](r),Getters[87](r),Getters[88](r),Getters[89](r),
                    Getters[90](r),Getters[91](r),Getters[92](r),Getters[93](r),Getters[94](r),Getters[95](r),Getters[96](r),Getters[97](r),Getters[98](r),Getters[99](r),
                    Getters[100](r),Getters[101](r),Getters[102](r),Getters[103](r),Getters[104](r),Getters[105](r),Getters[106](r),Getters[107](r),Getters[108](r),Getters[109](r),
                    Getters[110](r),Getters[111](r),Getters[112](r),Getters[113](r),Getters[114](r),Getters[115](r),Getters[116](r),Getters[117](r),Getters[118](r),Getters[119](r),
                    Getters[120](r),Getters[121](r),Getters[122](r),Getters[123](r),Getters[124](r),Getters[125](r),Getters[126](r),Getters[127](r),Getters[128](r),Getters[129](r),
                    Getters[130](r),Getters[131](r),Getters[132](r),Getters[133](r),Getters[134](r),Getters[135](r),Getters[136](r),Getters[137](r),Getters[138](r),Getters[139](r),
                    Getters[140](r),Getters[141](r),Getters[142](r),Getters[143](r),Getters[144](r),Getters[145](r),Getters[146](r),Getters[147](r),Getters[148](r),Getters[149](r),
                    Getters[150](r),Getters[151](r),Getters[152](r),Getters[153](r),Getters[154](r),Getters[155](r),Getters[156](r),Getters[157](r),Getters[158](r),Getters[159](r),
                    Getters[160](r),Getters[161](r),Getters[162](r),Getters[163](r),Getters[164](r),Getters[165](r),Getters[166](r),Getters[167](r),Getters[168](r),Getters[169](r),
                    Getters[170](r),Getters[171](r),Getters[172](r),Getters[173](r),Getters[174](r),Getters[175](r),Getters[176](r),Getters[177](r),Getters[178](r),Getters[179](r),
                    Getters[180](r),Getters[181](r),Getters[182](r),Getters[183](r),Getters[184](r),Getters[185](r),Getters[186](r),Getters[187](r),Getters[188](r),Getters[189](r),
                    Getters[190](r),Getters[191](r),Getters[192](r),Getters[193](r),Getters[194](r),Getters[195](r),Getters[196](r),Getters[197](r),Getters[198](r),Getters[199](r),
                    Getters[200](r),Getters[201](r),Getters[202](r),Getters[203](r),Getters[204](r),Getters[205](r),Getters[206](r),Getters[207](r),Getters[208](r),Getters[209](r),
                    Getters[210](r),Getters[211](r),Getters[212](r),Getters[213](r),Getters[214](r),Getters[215](r),Getters[216](r),Getters[217](r),Getters[218](r),Getters[219](r),
                    Getters[220](r),Getters[221](r),Getters[222](r),Getters[223](r),Getters[224](r),Getters[225](r),Getters[226](r),Getters[227](r),Getters[228](r),Getters[229](r),
                    Getters[230](r),Getters[231](r),Getters[232](r),Getters[233](r),Getters[234](r),Getters[235](r),Getters[236](r),Getters[237](r),Getters[238](r),Getters[239](r),
                    Getters[240](r),Getters[241](r),Getters[242](r),Getters[243](r),Getters[244](r),Getters[245](r),Getters[246](r),Getters[247](r),Getters[248](r),Getters[249](r),
                    Getters[250](r),Getters[251](r),Getters[252](r),Getters[253](r),Getters[254](r),Getters[255](r),Getters[256](r),Getters[257](r),Getters[258](r),Getters[259](r),
                    Getters[260](r),Getters[261](r),Getters[262](r),Getters[263](r),Getters[264](r),Getters[265](r),Getters[266](r),Getters[267](r),Getters[268](r),Getters[269](r),
                    Getters[270](r),Getters[271](r),Getters[272](r),Getters[273](r),Getters[274](r),Getters[275](r),Getters[276](r),Getters[277](r),Getters[278](r),Getters[279](r),
                    Getters[280](r),Getters[281](r),Getters[282](r),Getters[283](r),Getters[284](r),Getters[285](r),Getters[286](r),Getters[287](r),Getters[288](r),Getters[289](r),
                    Getters[290](r),Getters[291](r),Getters[292](r),Getters[293](r),Getters[294](r),Getters[295](r),Getters[296](r),Getters[297](r),Getters[298](r),Getters[299](r),
                    Getters[300](r),Getters[301](r),Getters[302](r),Getters[303](r),Getters[304](r),Getters[305](r),Getters[306](r),Getters[307](r),Getters[308](r),Getters[309](r),
                    Getters[310](r),Getters[311](r),Getters[312](r),Getters[313](r),Getters[314](r),Getters[315](r),Getters[316](r),Getters[317](r),Getters[318](r),Getters[319](r),
                    Getters[320](r),Getters[321](r),Getters[322](r),Getters[323](r),Getters[324](r),Getters[325](r),Getters[326](r),Getters[327](r),Getters[328](r),Getters[329](r),
                    Getters[330](r),Getters[331](r),Getters[332](r),Getters[333](r),Getters[334](r),Getters[335](r),Getters[336](r),Getters[337](r),Getters[338](r),Getters[339](r),
                    Getters[340](r),Getters[341](r),Getters[342](r),Getters[343](r),Getters[344](r),Getters[345](r),Getters[346](r),Getters[347](r),Getters[348](r),Getters[349](r),
                    Getters[350](r),Getters[351](r),Getters[352](r),Getters[353](r),Getters[354](r),Getters[355](r),Getters[356](r),Getters[357](r),Getters[358](r),Getters[359](r),
                    Getters[360](r),Getters[361](r),Getters[362](r),Getters[363](r),Getters[364](r),Getters[365](r),Getters[366](r),Getters[367](r),Getters[368](r),Getters[369](r),
                    Getters[370](r),Getters[371](r),Getters[372](r),Getters[373](r),Getters[374](r),Getters[375](r),Getters[376](r),Getters[377](r),Getters[378](r),Getters[379](r),
                    Getters[380](r),Getters[381](r),Getters[382](r),Getters[383](r),Getters[384](r),Getters[385](r),Getters[386](r),Getters[387](r),Getters[388](r),Getters[389](r),
                    Getters[390](r),Getters[391](r),Getters[392](r),Getters[393](r),Getters[394](r),Getters[395](r),Getters[396](r),Getters[397](r),Getters[398](r),Getters[399](r),
                    Getters[400](r),Getters[401](r),Getters[402](r),Getters[403](r),Getters[404](r),Getters[405](r),Getters[406](r),Getters[407](r),Getters[408](r),Getters[409](r),
                    Getters[410](r),Getters[411](r),Getters[412](r),Getters[413](r),Getters[414](r),Getters[415](r),Getters[416](r),Getters[417](r),Getters[418](r),Getters[419](r),
                    Getters[420](r),Getters[421](r),Getters[422](r),Getters[423](r),Getters[424](r),Getters[425](r),Getters[426](r),Getters[427](r),Getters[428](r),Getters[429](r),
                    Getters[430](r),Getters[431](r),Getters[432](r),Getters[433](r),Getters[434](r),Getters[435](r),Getters[436](r),Getters[437](r),Getters[438](r),Getters[439](r),
                    Getters[440](r),Getters[441](r),Getters[442](r),Getters[443](r),Getters[444](r),Getters[445](r),Getters[446](r),Getters[447](r),Getters[448](r),Getters[449](r),
                    Getters[450](r),Getters[451](r),Getters[452](r),Getters[453](r),Getters[454](r),Getters[455](r),Getters[456](r),Getters[457](r),Getters[458](r),Getters[459](r),
                    Getters[460](r),Getters[461](r),Getters[462](r),Getters[463](r),Getters[464](r),Getters[465](r),Getters[466](r),Getters[467](r),Getters[468](r),Getters[469](r),
                    Getters[470](r),Getters[471](r),Getters[472](r),Getters[473](r),Getters[474](r),Getters[475](r),Getters[476](r),Getters[477](r),Getters[478](r),Getters[479](r),
                    Getters[480](r),Getters[481](r),Getters[482](r),Getters[483](r),Getters[484](r),Getters[485](r),Getters[486](r),Getters[487](r),Getters[488](r),Getters[489](r),
                    Getters[490](r),Getters[491](r),Getters[492](r),Getters[493](r),Getters[494](r),Getters[495](r),Getters[496](r),Getters[497](r),Getters[498](r),Getters[499](r),
                    Getters[500](r),Getters[501](r),Getters[502](r),Getters[503](r),Getters[504](r),Getters[505](r),Getters[506](r),Getters[507](r),Getters[508](r),Getters[509](r),
                    Getters[510](r),Getters[511](r),Getters[512](r),Getters[513](r),Getters[514](r),Getters[515](r),Getters[516](r),Getters[517](r),Getters[518](r),Getters[519](r),
                    Getters[520](r),Getters[521](r),Getters[522](r),Getters[523](r),Getters[524](r),Getters[525](r),Getters[526](r),Getters[527](r),Getters[528](r),Getters[529](r),
                    Getters[530](r),Getters[531](r),Getters[532](r),Getters[533](r),Getters[534](r),Getters[535](r),Getters[536](r),Getters[537](r),Getters[538](r),Getters[539](r),
                    Getters[540](r),Getters[541](r),Getters[542](r),Getters[543](r),Getters[544](r),Getters[545](r),Getters[546](r),Getters[547](r),Getters[548](r),Getters[549](r),
                    Getters[550](r),Getters[551](r),Getters[552](r),Getters[553](r),Getters[554](r),Getters[555](r),Getters[556](r),Getters[557](r),Getters[558](r),Getters[559](r),
                    Getters[560](r),Getters[561](r),Getters[562](r),Getters[563](r),Getters[564](r),Getters[565](r),Getters[566](r),Getters[567](r),Getters[568](r),Getters[569](r),
                    Getters[570](r),Getters[571](r),Getters[572](r),Getters[573](r),Getters[574](r),Getters[575](r),Getters[576](r),Getters[577](r),Getters[578](r),Getters[579](r),
                    Getters[580](r),Getters[581](r),Getters[582](r),Getters[583](r),Getters[584](r),Getters[585](r),Getters[586](r),Getters[587](r),Getters[588](r),Getters[589](r),
                    Getters[590](r),Getters[591](r),Getters[592](r),Getters[593](r),Getters[594](r),Getters[595](r),Getters[596](r),Getters[597](r),Getters[598](r),Getters[599](r),
                    Getters[600](r),Getters[601](r),Getters[602](r),Getters[603](r),Getters[604](r),Getters[605](r),Getters[606](r),Getters[607](r),Getters[608](r),Getters[609](r),
                    Getters[610](r),Getters[611](r),Getters[612](r),Getters[613](r),Getters[614](r),Getters[615](r),Getters[616](r),Getters[617](r),Getters[618](r),Getters[619](r),
                    Getters[620](r),Getters[621](r),Getters[622](r),Getters[623](r),Getters[624](r),Getters[625](r),Getters[626](r),Getters[627](r),Getters[628](r),Getters[629](r),
                    Getters[630](r),Getters[631](r),Getters[632](r),Getters[633](r),Getters[634](r),Getters[635](r),Getters[636](r),Getters[637](r),Getters[638](r),Getters[639](r),
                    Getters[640](r),Getters[641](r),Getters[642](r),Getters[643](r),Getters[644](r),Getters[645](r),Getters[646](r),Getters[647](r),Getters[648](r),Getters[649](r),
                    Getters[650](r),Getters[651](r),Getters[652](r),Getters[653](r),Getters[654](r),Getters[655](r),Getters[656](r),Getters[657](r),Getters[658](r),Getters[659](r),
                    Getters[660](r),Getters[661](r),Getters[662](r),Getters[663](r),Getters[664](r),Getters[665](r),Getters[666](r),Getters[667](r),Getters[668](r),Getters[669](r),
                    Getters[670](r),Getters[671](r),Getters[672](r),Getters[673](r),Getters[674](r),Getters[675](r),Getters[676](r),Getters[677](r),Getters[678](r),Getters[679](r),
                    Getters[680](r),Getters[681](r),Getters[682](r),Getters[683](r),Getters[684](r),Getters[685](r),Getters[686](r),Getters[687](r),Getters[688](r),Getters[689](r),
                    Getters[690](r),Getters[691](r),Getters[692](r),Getters[693](r),Getters[694](r),Getters[695](r),Getters[696](r),Getters[697](r),Getters[698](r),Getters[699](r),
                    Getters[700](r),Getters[701](r),Getters[702](r),Getters[703](r),Getters[704](r),Getters[705](r),Getters[706](r),Getters[707](r),Getters[708](r),Getters[709](r),
                    Getters[710](r),Getters[711](r),Getters[712](r),Getters[713](r),Getters[714](r),Getters[715](r),Getters[716](r),Getters[717](r),Getters[718](r),Getters[719](r),
                    Getters[720](r),Getters[721](r),Getters[722](r),Getters[723](r),Getters[724](r),Getters[725](r),Getters[726](r),Getters[727](r),Getters[728](r),Getters[729](r),
                    Getters[730](r),Getters[731](r),Getters[732](r),Getters[733](r),Getters[734](r),Getters[735](r),Getters[736](r),Getters[737](r),Getters[738](r),Getters[739](r),
                    Getters[740](r),Getters[741](r),Getters[742](r),Getters[743](r),Getters[744](r),Getters[745](r),Getters[746](r),Getters[747](r),Getters[748](r),Getters[749](r),
                    Getters[750](r),Getters[751](r),Getters[752](r),Getters[753](r),Getters[754](r),Getters[755](r),Getters[756](r),Getters[757](r),Getters[758](r),Getters[759](r),
                    Getters[760](r),Getters[761](r),Getters[762](r),Getters[763](r),Getters[764](r),Getters[765](r),Getters[766](r),Getters[767](r),Getters[768](r),Getters[769](r),
                    Getters[770](r),Getters[771](r),Getters[772](r),Getters[773](r),Getters[774](r),Getters[775](r),Getters[776](r),Getters[777](r),Getters[778](r),Getters[779](r),
                    Getters[780](r),Getters[781](r),Getters[782](r),Getters[783](r),Getters[784](r),Getters[785](r),Getters[786](r),Getters[787](r),Getters[788](r),Getters[789](r),
                    Getters[790](r),Getters[791](r),Getters[792](r),Getters[793](r),Getters[794](r),Getters[795](r),Getters[796](r),Getters[797](r),Getters[798](r),Getters[799](r),
                    Getters[800](r),Getters[801](r),Getters[802](r),Getters[803](r),Getters[804](r),Getters[805](r),Getters[806](r),Getters[807](r),Getters[808](r),Getters[809](r),
                    Getters[810](r),Getters[811](r),Getters[812](r),Getters[813](r),Getters[814](r),Getters[815](r),Getters[816](r),Getters[817](r),Getters[818](r),Getters[819](r),
                    Getters[820](r),Getters[821](r),Getters[822](r),Getters[823](r),Getters[824](r),Getters[825](r),Getters[826](r),Getters[827](r),Getters[828](r),Getters[829](r),
                    Getters[830](r),Getters[831](r),Getters[832](r),Getters[833](r),Getters[834](r),Getters[835](r),Getters[836](r),Getters[837](r),Getters[838](r),Getters[839](r),
                    Getters[840](r),Getters[841](r),Getters[842](r),Getters[843](r),Getters[844](r),Getters[845](r),Getters[846](r),Getters[847](r),Getters[848](r),Getters[849](r),
                    Getters[850](r),Getters[851](r),Getters[852](r),Getters[853](r),Getters[854](r),Getters[855](r),Getters[856](r),Getters[857](r),Getters[858](r),Getters[859](r),
                    Getters[860](r),Getters[861](r),Getters[862](r)
               };
        }
    }
}
