/*
 * Turns a list of per-member getter delegates into one delegate that reads a single input value
 * into an object array of fixed width 898. The caller passes the getters once and gets back a Func
 * that can be invoked many times, for example once per row or record of type Tin. Each invocation
 * runs the getters in index order against the same input and packs their results, boxed as object,
 * into a freshly allocated array. The getter list is not copied: the returned lambda keeps reading
 * the same List instance, so it must still hold the expected delegates whenever the extractor
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Returns a delegate rather than an array, so the getter list is handled once and each
        /// later call only runs the getters and fills one new array. The switch on
        /// memberGetters.Count reads the count straight away, so a null list fails here with a
        /// NullReferenceException instead of later. Nothing else is checked at build time: a list
        /// of any length, including zero, gets an extractor back, and a short list only fails when
        /// that extractor is first invoked. Element i of the result always comes from
        /// memberGetters[i], so the order of getters in the list fixes the column order of every
        /// array produced.
        /// </summary>
        public static Func<Tin, object[]> BuildTupleArrayExtractor<Tin>(List<Func<Tin, object>> memberGetters)
        {
            // The switch has only a default label, so every count, whether 0, 5, 898 or 2000,
            // takes the same branch. The count does not choose the array width here: it is always
            // 898, and the count only decides whether all indexed getters exist when the delegate
            // runs.
            switch (memberGetters.Count)
            {
				// Holds for any Count. Worked cases: with exactly 898 getters, indices 0 to 897
				// each map one to one onto the output. With 900 getters, memberGetters[898] and
				// memberGetters[899] are never called and the output still has 898 elements. With
				// 10 getters, building succeeds, but each invocation runs getters 0 to 9 and then
				// the List indexer throws ArgumentOutOfRangeException at memberGetters[10]. Any
				// side effects of those first ten getters have already happened, and no array is
				// returned.
				default:
					// The lambda captures the memberGetters parameter, so every call indexes into
					// the live list. Adding, removing or replacing entries after the extractor is
					// built changes what later calls return, or makes them throw. C# evaluates
					// array initializer elements from left to right, so for one input r the
					// getters run strictly from index 0 to 897, and a getter that depends on side
					// effects of an earlier one sees them in that order. Each call allocates a new
					// object[898], so callers may keep or change a returned array without
					// affecting later results. Value-type member values are boxed when stored. If
					// any getter throws, the exception passes straight to the caller and no
					// partial array is returned. For example, with getter 3 returning r.Id and
					// r.Id equal to 42, element 3 of the result is a boxed 42.
					return r => new[] { 
						memberGetters[0](r), memberGetters[1](r), memberGetters[2](r), memberGetters[3](r), memberGetters[4](r), memberGetters[5](r), memberGetters[6](r), memberGetters[7](r), memberGetters[8](r), memberGetters[9](r),
						memberGetters[10](r), memberGetters[11](r), memberGetters[12](r), memberGetters[13](r), memberGetters[14](r), memberGetters[15](r), memberGetters[16](r), memberGetters[17](r), memberGetters[18](r), memberGetters[19](r),
						memberGetters[20](r), memberGetters[21](r), memberGetters[22](r), memberGetters[23](r), memberGetters[24](r), memberGetters[25](r), memberGetters[26](r), memberGetters[27](r), memberGetters[28](r), memberGetters[29](r),
						memberGetters[30](r), memberGetters[31](r), memberGetters[32](r), memberGetters[33](r), memberGetters[34](r), memberGetters[35](r), memberGetters[36](r), memberGetters[37](r), memberGetters[38](r), memberGetters[39](r),
						memberGetters[40](r), memberGetters[41](r), memberGetters[42](r), memberGetters[43](r), memberGetters[44](r), memberGetters[45](r), memberGetters[46](r), memberGetters[47](r), memberGetters[48](r), memberGetters[49](r),
						memberGetters[50](r), memberGetters[51](r), memberGetters[52](r), memberGetters[53](r), memberGetters[54](r), memberGetters[55](r), memberGetters[56](r), memberGetters[57](r), memberGetters[58](r), memberGetters[59](r),
						memberGetters[60](r), memberGetters[61](r), memberGetters[62](r), memberGetters[63](r), memberGetters[64](r), memberGetters[65](r), memberGetters[66](r), memberGetters[67](r), memberGetters[68](r), memberGetters[69](r),
						memberGetters[70](r), memberGetters[71](r), memberGetters[72](r), memberGetters[73](r), memberGetters[74](r), memberGetters[75](r), memberGetters[76](r), memberGetters[77](r), memberGetters[78](r), memberGetters[79](r),
						memberGetters[80](r), memberGetters[81](r), memberGetters[82](r), memberGetters[83](r), memberGetters[84](r), memberGetters[85](r), memberGetters[86](r), memberGetters[87](r), memberGetters[88](r), memberGetters[89](r),
						memberGetters[90](r), memberGetters[91](r), memberGetters[92](r), memberGetters[93](r), memberGetters[94](r), memberGetters[95](r), memberGetters[96](r), memberGetters[97](r), memberGetters[98](r), memberGetters[99](r),
						memberGetters[100](r), memberGetters[101](r), memberGetters[102](r), memberGetters[103](r), memberGetters[104](r), memberGetters[105](r), memberGetters[106](r), memberGetters[107](r), memberGetters[108](r), memberGetters[109](r),
						memberGetters[110](r), memberGetters[111](r), memberGetters[112](r), memberGetters[113](r), memberGetters[114](r), memberGetters[115](r), memberGetters[116](r), memberGetters[117](r), memberGetters[118](r), memberGetters[119](r),
						memberGetters[120](r), memberGetters[121](r), memberGetters[122](r), memberGetters[123](r), memberGetters[124](r), memberGetters[125](r), memberGetters[126](r), memberGetters[127](r), memberGetters[128](r), memberGetters[129](r),
						memberGetters[130](r), memberGetters[131](r), memberGetters[132](r), memberGetters[133](r), memberGetters[134](r), memberGetters[135](r), memberGetters[136](r), memberGetters[137](r), memberGetters[138](r), memberGetters[139](r),
						memberGetters[140](r), memberGetters[141](r), memberGetters[142](r), memberGetters[143](r), memberGetters[144](r), memberGetters[145](r), memberGetters[146](r), memberGetters[147](r), memberGetters[148](r), memberGetters[149](r),
						memberGetters[150](r), memberGetters[151](r), memberGetters[152](r), memberGetters[153](r), memberGetters[154](r), memberGetters[155](r), memberGetters[156](r), memberGetters[157](r), memberGetters[158](r), memberGetters[159](r),
						memberGetters[160](r), memberGetters[161](r), memberGetters[162](r), memberGetters[163](r), memberGetters[164](r), memberGetters[165](r), memberGetters[166](r), memberGetters[167](r), memberGetters[168](r), memberGetters[169](r),
						memberGetters[170](r), memberGetters[171](r), memberGetters[172](r), memberGetters[173](r), memberGetters[174](r), memberGetters[175](r), memberGetters[176](r), memberGetters[177](r), memberGetters[178](r), memberGetters[179](r),
						memberGetters[180](r), memberGetters[181](r), memberGetters[182](r), memberGetters[183](r), memberGetters[184](r), memberGetters[185](r), memberGetters[186](r), memberGetters[187](r), memberGetters[188](r), memberGetters[189](r),
						memberGetters[190](r), memberGetters[191](r), memberGetters[192](r), memberGetters[193](r), memberGetters[194](r), memberGetters[195](r), memberGetters[196](r), memberGetters[197](r), memberGetters[198](r), memberGetters[199](r),
						memberGetters[200](r), memberGetters[201](r), memberGetters[202](r), memberGetters[203](r), memberGetters[204](r), memberGetters[205](r), memberGetters[206](r), memberGetters[207](r), memberGetters[208](r), memberGetters[209](r),
						memberGetters[210](r), memberGetters[211](r), memberGetters[212](r), memberGetters[213](r), memberGetters[214](r), memberGetters[215](r), memberGetters[216](r), memberGetters[217](r), memberGetters[218](r), memberGetters[219](r),
						memberGetters[220](r), memberGetters[221](r), memberGetters[222](r), memberGetters[223](r), memberGetters[224](r), memberGetters[225](r), memberGetters[226](r), memberGetters[227](r), memberGetters[228](r), memberGetters[229](r),
						memberGetters[230](r), memberGetters[231](r), memberGetters[232](r), memberGetters[233](r), memberGetters[234](r), memberGetters[235](r), memberGetters[236](r), memberGetters[237](r), memberGetters[238](r), memberGetters[239](r),
						memberGetters[240](r), memberGetters[241](r), memberGetters[242](r), memberGetters[243](r), memberGetters[244](r), memberGetters[245](r), memberGetters[246](r), memberGetters[247](r), memberGetters[248](r), memberGetters[249](r),
						memberGetters[250](r), memberGetters[251](r), memberGetters[252](r), memberGetters[253](r), memberGetters[254](r), memberGetters[255](r), memberGetters[256](r), memberGetters[257](r), memberGetters[258](r), memberGetters[259](r),
						memberGetters[260](r), memberGetters[261](r), memberGetters[262](r), memberGetters[263](r), memberGetters[264](r), memberGetters[265](r), memberGetters[266](r), memberGetters[267](r), memberGetters[268](r), memberGetters[269](r),
						memberGetters[270](r), memberGetters[271](r), memberGetters[272](r), memberGetters[273](r), memberGetters[274](r), memberGetters[275](r), memberGetters[276](r), memberGetters[277](r), memberGetters[278](r), memberGetters[279](r),
						memberGetters[280](r), memberGetters[281](r), memberGetters[282](r), memberGetters[283](r), memberGetters[284](r), memberGetters[285](r), memberGetters[286](r), memberGetters[287](r), memberGetters[288](r), memberGetters[289](r),
						memberGetters[290](r), memberGetters[291](r), memberGetters[292](r), memberGetters[293](r), memberGetters[294](r), memberGetters[295](r), memberGetters[296](r), memberGetters[297](r), memberGetters[298](r), memberGetters[299](r),
						memberGetters[300](r), memberGetters[301](r), memberGetters[302](r), memberGetters[303](r), memberGetters[304](r), memberGetters[305](r), memberGetters[306](r), memberGetters[307](r), memberGetters[308](r), memberGetters[309](r),
						memberGetters[310](r), memberGetters[311](r), memberGetters[312](r), memberGetters[313](r), memberGetters[314](r), memberGetters[315](r), memberGetters[316](r), memberGetters[317](r), memberGetters[318](r), memberGetters[319](r),
						memberGetters[320](r), memberGetters[321](r), memberGetters[322](r), memberGetters[323](r), memberGetters[324](r), memberGetters[325](r), memberGetters[326](r), memberGetters[327](r), memberGetters[328](r), memberGetters[329](r),
						memberGetters[330](r), memberGetters[331](r), memberGetters[332](r), memberGetters[333](r), memberGetters[334](r), memberGetters[335](r), memberGetters[336](r), memberGetters[337](r), memberGetters[338](r), memberGetters[339](r),
						memberGetters[340](r), memberGetters[341](r), memberGetters[342](r), memberGetters[343](r), memberGetters[344](r), memberGetters[345](r), memberGetters[346](r), memberGetters[347](r), memberGetters[348](r), memberGetters[349](r),
						memberGetters[350](r), memberGetters[351](r), memberGetters[352](r), memberGetters[353](r), memberGetters[354](r), memberGetters[355](r), memberGetters[356](r), memberGetters[357](r), memberGetters[358](r), memberGetters[359](r),
						memberGetters[360](r), memberGetters[361](r), memberGetters[362](r), memberGetters[363](r), memberGetters[364](r), memberGetters[365](r), memberGetters[366](r), memberGetters[367](r), memberGetters[368](r), memberGetters[369](r),
						memberGetters[370](r), memberGetters[371](r), memberGetters[372](r), memberGetters[373](r), memberGetters[374](r), memberGetters[375](r), memberGetters[376](r), memberGetters[377](r), memberGetters[378](r), memberGetters[379](r),
						memberGetters[380](r), memberGetters[381](r), memberGetters[382](r), memberGetters[383](r), memberGetters[384](r), memberGetters[385](r), memberGetters[386](r), memberGetters[387](r), memberGetters[388](r), memberGetters[389](r),
						memberGetters[390](r), memberGetters[391](r), memberGetters[392](r), memberGetters[393](r), memberGetters[394](r), memberGetters[395](r), memberGetters[396](r), memberGetters[397](r), memberGetters[398](r), memberGetters[399](r),
						memberGetters[400](r), memberGetters[401](r), memberGetters[402](r), memberGetters[403](r), memberGetters[404](r), memberGetters[405](r), memberGetters[406](r), memberGetters[407](r), memberGetters[408](r), memberGetters[409](r),
						memberGetters[410](r), memberGetters[411](r), memberGetters[412](r), memberGetters[413](r), memberGetters[414](r), memberGetters[415](r), memberGetters[416](r), memberGetters[417](r), memberGetters[418](r), memberGetters[419](r),
						memberGetters[420](r), memberGetters[421](r), memberGetters[422](r), memberGetters[423](r), memberGetters[424](r), memberGetters[425](r), memberGetters[426](r), memberGetters[427](r), memberGetters[428](r), memberGetters[429](r),
						memberGetters[430](r), memberGetters[431](r), memberGetters[432](r), memberGetters[433](r), memberGetters[434](r), memberGetters[435](r), memberGetters[436](r), memberGetters[437](r), memberGetters[438](r), memberGetters[439](r),
						memberGetters[440](r), memberGetters[441](r), memberGetters[442](r), memberGetters[443](r), memberGetters[444](r), memberGetters[445](r), memberGetters[446](r), memberGetters[447](r), memberGetters[448](r), memberGetters[449](r),
						memberGetters[450](r), memberGetters[451](r), memberGetters[452](r), memberGetters[453](r), memberGetters[454](r), memberGetters[455](r), memberGetters[456](r), memberGetters[457](r), memberGetters[458](r), memberGetters[459](r),
						memberGetters[460](r), memberGetters[461](r), memberGetters[462](r), memberGetters[463](r), memberGetters[464](r), memberGetters[465](r), memberGetters[466](r), memberGetters[467](r), memberGetters[468](r), memberGetters[469](r),
						memberGetters[470](r), memberGetters[471](r), memberGetters[472](r), memberGetters[473](r), memberGetters[474](r), memberGetters[475](r), memberGetters[476](r), memberGetters[477](r), memberGetters[478](r), memberGetters[479](r),
						memberGetters[480](r), memberGetters[481](r), memberGetters[482](r), memberGetters[483](r), memberGetters[484](r), memberGetters[485](r), memberGetters[486](r), memberGetters[487](r), memberGetters[488](r), memberGetters[489](r),
						memberGetters[490](r), memberGetters[491](r), memberGetters[492](r), memberGetters[493](r), memberGetters[494](r), memberGetters[495](r), memberGetters[496](r), memberGetters[497](r), memberGetters[498](r), memberGetters[499](r),
						memberGetters[500](r), memberGetters[501](r), memberGetters[502](r), memberGetters[503](r), memberGetters[504](r), memberGetters[505](r), memberGetters[506](r), memberGetters[507](r), memberGetters[508](r), memberGetters[509](r),
						memberGetters[510](r), memberGetters[511](r), memberGetters[512](r), memberGetters[513](r), memberGetters[514](r), memberGetters[515](r), memberGetters[516](r), memberGetters[517](r), memberGetters[518](r), memberGetters[519](r),
						memberGetters[520](r), memberGetters[521](r), memberGetters[522](r), memberGetters[523](r), memberGetters[524](r), memberGetters[525](r), memberGetters[526](r), memberGetters[527](r), memberGetters[528](r), memberGetters[529](r),
						memberGetters[530](r), memberGetters[531](r), memberGetters[532](r), memberGetters[533](r), memberGetters[534](r), memberGetters[535](r), memberGetters[536](r), memberGetters[537](r), memberGetters[538](r), memberGetters[539](r),
						memberGetters[540](r), memberGetters[541](r), memberGetters[542](r), memberGetters[543](r), memberGetters[544](r), memberGetters[545](r), memberGetters[546](r), memberGetters[547](r), memberGetters[548](r), memberGetters[549](r),
						memberGetters[550](r), memberGetters[551](r), memberGetters[552](r), memberGetters[553](r), memberGetters[554](r), memberGetters[555](r), memberGetters[556](r), memberGetters[557](r), memberGetters[558](r), memberGetters[559](r),
						memberGetters[560](r), memberGetters[561](r), memberGetters[562](r), memberGetters[563](r), memberGetters[564](r), memberGetters[565](r), memberGetters[566](r), memberGetters[567](r), memberGetters[568](r), memberGetters[569](r),
						memberGetters[570](r), memberGetters[571](r), memberGetters[572](r), memberGetters[573](r), memberGetters[574](r), memberGetters[575](r), memberGetters[576](r), memberGetters[577](r), memberGetters[578](r), memberGetters[579](r),
						memberGetters[580](r), memberGetters[581](r), memberGetters[582](r), memberGetters[583](r), memberGetters[584](r), memberGetters[585](r), memberGetters[586](r), memberGetters[587](r), memberGetters[588](r), memberGetters[589](r),
						memberGetters[590](r), memberGetters[591](r), memberGetters[592](r), memberGetters[593](r), memberGetters[594](r), memberGetters[595](r), memberGetters[596](r), memberGetters[597](r), memberGetters[598](r), memberGetters[599](r),
						memberGetters[600](r), memberGetters[601](r), memberGetters[602](r), memberGetters[603](r), memberGetters[604](r), memberGetters[605](r), memberGetters[606](r), memberGetters[607](r), memberGetters[608](r), memberGetters[609](r),
						memberGetters[610](r), memberGetters[611](r), memberGetters[612](r), memberGetters[613](r), memberGetters[614](r), memberGetters[615](r), memberGetters[616](r), memberGetters[617](r), memberGetters[618](r), memberGetters[619](r),
						memberGetters[620](r), memberGetters[621](r), memberGetters[622](r), memberGetters[623](r), memberGetters[624](r), memberGetters[625](r), memberGetters[626](r), memberGetters[627](r), memberGetters[628](r), memberGetters[629](r),
						memberGetters[630](r), memberGetters[631](r), memberGetters[632](r), memberGetters[633](r), memberGetters[634](r), memberGetters[635](r), memberGetters[636](r), memberGetters[637](r), memberGetters[638](r), memberGetters[639](r),
						memberGetters[640](r), memberGetters[641](r), memberGetters[642](r), memberGetters[643](r), memberGetters[644](r), memberGetters[645](r), memberGetters[646](r), memberGetters[647](r), memberGetters[648](r), memberGetters[649](r),
						memberGetters[650](r), memberGetters[651](r), memberGetters[652](r), memberGetters[653](r), memberGetters[654](r), memberGetters[655](r), memberGetters[656](r), memberGetters[657](r), memberGetters[658](r), memberGetters[659](r),
						memberGetters[660](r), memberGetters[661](r), memberGetters[662](r), memberGetters[663](r), memberGetters[664](r), memberGetters[665](r), memberGetters[666](r), memberGetters[667](r), memberGetters[668](r), memberGetters[669](r),
						memberGetters[670](r), memberGetters[671](r), memberGetters[672](r), memberGetters[673](r), memberGetters[674](r), memberGetters[675](r), memberGetters[676](r), memberGetters[677](r), memberGetters[678](r), memberGetters[679](r),
						memberGetters[680](r), memberGetters[681](r), memberGetters[682](r), memberGetters[683](r), memberGetters[684](r), memberGetters[685](r), memberGetters[686](r), memberGetters[687](r), memberGetters[688](r), memberGetters[689](r),
						memberGetters[690](r), memberGetters[691](r), memberGetters[692](r), memberGetters[693](r), memberGetters[694](r), memberGetters[695](r), memberGetters[696](r), memberGetters[697](r), memberGetters[698](r), memberGetters[699](r),
						memberGetters[700](r), memberGetters[701](r), memberGetters[702](r), memberGetters[703](r), memberGetters[704](r), memberGetters[705](r), memberGetters[706](r), memberGetters[707](r), memberGetters[708](r), memberGetters[709](r),
						memberGetters[710](r), memberGetters[711](r), memberGetters[712](r), memberGetters[713](r), memberGetters[714](r), memberGetters[715](r), memberGetters[716](r), memberGetters[717](r), memberGetters[718](r), memberGetters[719](r),
						memberGetters[720](r), memberGetters[721](r), memberGetters[722](r), memberGetters[723](r), memberGetters[724](r), memberGetters[725](r), memberGetters[726](r), memberGetters[727](r), memberGetters[728](r), memberGetters[729](r),
						memberGetters[730](r), memberGetters[731](r), memberGetters[732](r), memberGetters[733](r), memberGetters[734](r), memberGetters[735](r), memberGetters[736](r), memberGetters[737](r), memberGetters[738](r), memberGetters[739](r),
						memberGetters[740](r), memberGetters[741](r), memberGetters[742](r), memberGetters[743](r), memberGetters[744](r), memberGetters[745](r), memberGetters[746](r), memberGetters[747](r), memberGetters[748](r), memberGetters[749](r),
						memberGetters[750](r), memberGetters[751](r), memberGetters[752](r), memberGetters[753](r), memberGetters[754](r), memberGetters[755](r), memberGetters[756](r), memberGetters[757](r), memberGetters[758](r), memberGetters[759](r),
						memberGetters[760](r), memberGetters[761](r), memberGetters[762](r), memberGetters[763](r), memberGetters[764](r), memberGetters[765](r), memberGetters[766](r), memberGetters[767](r), memberGetters[768](r), memberGetters[769](r),
						memberGetters[770](r), memberGetters[771](r), memberGetters[772](r), memberGetters[773](r), memberGetters[774](r), memberGetters[775](r), memberGetters[776](r), memberGetters[777](r), memberGetters[778](r), memberGetters[779](r),
						memberGetters[780](r), memberGetters[781](r), memberGetters[782](r), memberGetters[783](r), memberGetters[784](r), memberGetters[785](r), memberGetters[786](r), memberGetters[787](r), memberGetters[788](r), memberGetters[789](r),
						memberGetters[790](r), memberGetters[791](r), memberGetters[792](r), memberGetters[793](r), memberGetters[794](r), memberGetters[795](r), memberGetters[796](r), memberGetters[797](r), memberGetters[798](r), memberGetters[799](r),
						memberGetters[800](r), memberGetters[801](r), memberGetters[802](r), memberGetters[803](r), memberGetters[804](r), memberGetters[805](r), memberGetters[806](r), memberGetters[807](r), memberGetters[808](r), memberGetters[809](r),
						memberGetters[810](r), memberGetters[811](r), memberGetters[812](r), memberGetters[813](r), memberGetters[814](r), memberGetters[815](r), memberGetters[816](r), memberGetters[817](r), memberGetters[818](r), memberGetters[819](r),
						memberGetters[820](r), memberGetters[821](r), memberGetters[822](r), memberGetters[823](r), memberGetters[824](r), memberGetters[825](r), memberGetters[826](r), memberGetters[827](r), memberGetters[828](r), memberGetters[829](r),
						memberGetters[830](r), memberGetters[831](r), memberGetters[832](r), memberGetters[833](r), memberGetters[834](r), memberGetters[835](r), memberGetters[836](r), memberGetters[837](r), memberGetters[838](r), memberGetters[839](r),
						memberGetters[840](r), memberGetters[841](r), memberGetters[842](r), memberGetters[843](r), memberGetters[844](r), memberGetters[845](r), memberGetters[846](r), memberGetters[847](r), memberGetters[848](r), memberGetters[849](r),
						memberGetters[850](r), memberGetters[851](r), memberGetters[852](r), memberGetters[853](r), memberGetters[854](r), memberGetters[855](r), memberGetters[856](r), memberGetters[857](r), memberGetters[858](r), memberGetters[859](r),
						memberGetters[860](r), memberGetters[861](r), memberGetters[862](r), memberGetters[863](r), memberGetters[864](r), memberGetters[865](r), memberGetters[866](r), memberGetters[867](r), memberGetters[868](r), memberGetters[869](r),
						memberGetters[870](r), memberGetters[871](r), memberGetters[872](r), memberGetters[873](r), memberGetters[874](r), memberGetters[875](r), memberGetters[876](r), memberGetters[877](r), memberGetters[878](r), memberGetters[879](r),
						memberGetters[880](r), memberGetters[881](r), memberGetters[882](r), memberGetters[883](r), memberGetters[884](r), memberGetters[885](r), memberGetters[886](r), memberGetters[887](r), memberGetters[888](r), memberGetters[889](r),
						memberGetters[890](r), memberGetters[891](r), memberGetters[892](r), memberGetters[893](r), memberGetters[894](r), memberGetters[895](r), memberGetters[896](r), memberGetters[897](r)
					};
			}
        }
    }
}
