/*
 * Turns an ordered list of per-field getter delegates into one delegate that projects a single
 * input value into an object array with exactly 971 slots, one per getter. The caller builds the
 * getter list once and calls ToArray; the returned delegate is then invoked once per input value,
 * and every invocation runs the same fixed sequence of indexed getter calls. The only state
 * involved is the getter list, which the returned delegate holds by reference, so its contents are
 * read at call time rather than copied when ToArray runs.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    ///  自动生成，请勿修改
    /// </summary>
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Builds a projector of fixed width 971 that does no work when it is created. Nothing
        /// checks lget here, so a null list or a short list only fails later, when the returned
        /// delegate is invoked. Getters at index 971 and above are never called, so a list with
        /// 1000 entries yields arrays whose length is 971, not 1000. Example: if lget holds 971
        /// getters where getter i returns i, invoking the result on any input gives the array 0, 1,
        /// 2, and so on up to 970.
        /// </summary>
        public static Func<Tin, object[]> ToArray<Tin>(List<Func<Tin, object>> lget)
        {
            // The lambda captures the lget parameter, and a List is a reference type, so adding,
            // removing or replacing entries after ToArray returns changes what later invocations
            // call. C# evaluates array initializer elements left to right, so getters run strictly
            // in index order 0 to 970, and each invocation allocates a new array. A list with only
            // 970 entries runs getters 0 to 969 and then throws ArgumentOutOfRangeException at
            // index 970, and no array is returned. A getter that throws also aborts the whole
            // array, a null getter entry throws NullReferenceException, and a getter that returns
            // null just stores null in its slot.
            return results => new object[]
            {
                lget[0](results),lget[1](results),lget[2](results),lget[3](results),lget[4](results),lget[5](results),lget[6](results),lget[7](results),lget[8](results),lget[9](results),
                lget[10](results),lget[11](results),lget[12](results),lget[13](results),lget[14](results),lget[15](results),lget[16](results),lget[17](results),lget[18](results),lget[19](results),
                lget[20](results),lget[21](results),lget[22](results),lget[23](results),lget[24](results),lget[25](results),lget[26](results),lget[27](results),lget[28](results),lget[29](results),
                lget[30](results),lget[31](results),lget[32](results),lget[33](results),lget[34](results),lget[35](results),lget[36](results),lget[37](results),lget[38](results),lget[39](results),
                lget[40](results),lget[41](results),lget[42](results),lget[43](results),lget[44](results),lget[45](results),lget[46](results),lget[47](results),lget[48](results),lget[49](results),
                lget[50](results),lget[51](results),lget[52](results),lget[53](results),lget[54](results),lget[55](results),lget[56](results),lget[57](results),lget[58](results),lget[59](results),
                lget[60](results),lget[61](results),lget[62](results),lget[63](results),lget[64](results),lget[65](results),lget[66](results),lget[67](results),lget[68](results),lget[69](results),
                lget[70](results),lget[71](results),lget[72](results),lget[73](results),lget[74](results),lget[75](results),lget[76](results),lget[77](results),lget[78](results),lget[79](results),
                lget[80](results),lget[81](results),lget[82](results),lget[83](results),lget[84](results),lget[85](results),lget[86](results),lget[87](results),lget[88](results),lget[89](results),
                lget[90](results),lget[91](results),lget[92](results),lget[93](results),lget[94](results),lget[95](results),lget[96](results),lget[97](results),lget[98](results),lget[99](results),
                lget[100](results),lget[101](results),lget[102](results),lget[103](results),lget[104](results),lget[105](results),lget[106](results),lget[107](results),lget[108](results),lget[109](results),
                lget[110](results),lget[111](results),lget[112](results),lget[113](results),lget[114](results),lget[115](results),lget[116](results),lget[117](results),lget[118](results),lget[119](results),
                lget[120](results),lget[121](results),lget[122](results),lget[123](results),lget[124](results),lget[125](results),lget[126](results),lget[127](results),lget[128](results),lget[129](results),
                lget[130](results),lget[131](results),lget[132](results),lget[133](results),lget[134](results),lget[135](results),lget[136](results),lget[137](results),lget[138](results),lget[139](results),
                lget[140](results),lget[141](results),lget[142](results),lget[143](results),lget[144](results),lget[145](results),lget[146](results),lget[147](results),lget[148](results),lget[149](results),
                lget[150](results),lget[151](results),lget[152](results),lget[153](results),lget[154](results),lget[155](results),lget[156](results),lget[157](results),lget[158](results),lget[159](results),
                lget[160](results),lget[161](results),lget[162](results),lget[163](results),lget[164](results),lget[165](results),lget[166](results),lget[167](results),lget[168](results),lget[169](results),
                lget[170](results),lget[171](results),lget[172](results),lget[173](results),lget[174](results),lget[175](results),lget[176](results),lget[177](results),lget[178](results),lget[179](results),
                lget[180](results),lget[181](results),lget[182](results),lget[183](results),lget[184](results),lget[185](results),lget[186](results),lget[187](results),lget[188](results),lget[189](results),
                lget[190](results),lget[191](results),lget[192](results),lget[193](results),lget[194](results),lget[195](results),lget[196](results),lget[197](results),lget[198](results),lget[199](results),
                lget[200](results),lget[201](results),lget[202](results),lget[203](results),lget[204](results),lget[205](results),lget[206](results),lget[207](results),lget[208](results),lget[209](results),
                lget[210](results),lget[211](results),lget[212](results),lget[213](results),lget[214](results),lget[215](results),lget[216](results),lget[217](results),lget[218](results),lget[219](results),
                lget[220](results),lget[221](results),lget[222](results),lget[223](results),lget[224](results),lget[225](results),lget[226](results),lget[227](results),lget[228](results),lget[229](results),
                lget[230](results),lget[231](results),lget[232](results),lget[233](results),lget[234](results),lget[235](results),lget[236](results),lget[237](results),lget[238](results),lget[239](results),
                lget[240](results),lget[241](results),lget[242](results),lget[243](results),lget[244](results),lget[245](results),lget[246](results),lget[247](results),lget[248](results),lget[249](results),
                lget[250](results),lget[251](results),lget[252](results),lget[253](results),lget[254](results),lget[255](results),lget[256](results),lget[257](results),lget[258](results),lget[259](results),
                lget[260](results),lget[261](results),lget[262](results),lget[263](results),lget[264](results),lget[265](results),lget[266](results),lget[267](results),lget[268](results),lget[269](results),
                lget[270](results),lget[271](results),lget[272](results),lget[273](results),lget[274](results),lget[275](results),lget[276](results),lget[277](results),lget[278](results),lget[279](results),
                lget[280](results),lget[281](results),lget[282](results),lget[283](results),lget[284](results),lget[285](results),lget[286](results),lget[287](results),lget[288](results),lget[289](results),
                lget[290](results),lget[291](results),lget[292](results),lget[293](results),lget[294](results),lget[295](results),lget[296](results),lget[297](results),lget[298](results),lget[299](results),
                lget[300](results),lget[301](results),lget[302](results),lget[303](results),lget[304](results),lget[305](results),lget[306](results),lget[307](results),lget[308](results),lget[309](results),
                lget[310](results),lget[311](results),lget[312](results),lget[313](results),lget[314](results),lget[315](results),lget[316](results),lget[317](results),lget[318](results),lget[319](results),
                lget[320](results),lget[321](results),lget[322](results),lget[323](results),lget[324](results),lget[325](results),lget[326](results),lget[327](results),lget[328](results),lget[329](results),
                lget[330](results),lget[331](results),lget[332](results),lget[333](results),lget[334](results),lget[335](results),lget[336](results),lget[337](results),lget[338](results),lget[339](results),
                lget[340](results),lget[341](results),lget[342](results),lget[343](results),lget[344](results),lget[345](results),lget[346](results),lget[347](results),lget[348](results),lget[349](results),
                lget[350](results),lget[351](results),lget[352](results),lget[353](results),lget[354](results),lget[355](results),lget[356](results),lget[357](results),lget[358](results),lget[359](results),
                lget[360](results),lget[361](results),lget[362](results),lget[363](results),lget[364](results),lget[365](results),lget[366](results),lget[367](results),lget[368](results),lget[369](results),
                lget[370](results),lget[371](results),lget[372](results),lget[373](results),lget[374](results),lget[375](results),lget[376](results),lget[377](results),lget[378](results),lget[379](results),
                lget[380](results),lget[381](results),lget[382](results),lget[383](results),lget[384](results),lget[385](results),lget[386](results),lget[387](results),lget[388](results),lget[389](results),
                lget[390](results),lget[391](results),lget[392](results),lget[393](results),lget[394](results),lget[395](results),lget[396](results),lget[397](results),lget[398](results),lget[399](results),
                lget[400](results),lget[401](results),lget[402](results),lget[403](results),lget[404](results),lget[405](results),lget[406](results),lget[407](results),lget[408](results),lget[409](results),
                lget[410](results),lget[411](results),lget[412](results),lget[413](results),lget[414](results),lget[415](results),lget[416](results),lget[417](results),lget[418](results),lget[419](results),
                lget[420](results),lget[421](results),lget[422](results),lget[423](results),lget[424](results),lget[425](results),lget[426](results),lget[427](results),lget[428](results),lget[429](results),
                lget[430](results),lget[431](results),lget[432](results),lget[433](results),lget[434](results),lget[435](results),lget[436](results),lget[437](results),lget[438](results),lget[439](results),
                lget[440](results),lget[441](results),lget[442](results),lget[443](results),lget[444](results),lget[445](results),lget[446](results),lget[447](results),lget[448](results),lget[449](results),
                lget[450](results),lget[451](results),lget[452](results),lget[453](results),lget[454](results),lget[455](results),lget[456](results),lget[457](results),lget[458](results),lget[459](results),
                lget[460](results),lget[461](results),lget[462](results),lget[463](results),lget[464](results),lget[465](results),lget[466](results),lget[467](results),lget[468](results),lget[469](results),
                lget[470](results),lget[471](results),lget[472](results),lget[473](results),lget[474](results),lget[475](results),lget[476](results),lget[477](results),lget[478](results),lget[479](results),
                lget[480](results),lget[481](results),lget[482](results),lget[483](results),lget[484](results),lget[485](results),lget[486](results),lget[487](results),lget[488](results),lget[489](results),
                lget[490](results),lget[491](results),lget[492](results),lget[493](results),lget[494](results),lget[495](results),lget[496](results),lget[497](results),lget[498](results),lget[499](results),
                lget[500](results),lget[501](results),lget[502](results),lget[503](results),lget[504](results),lget[505](results),lget[506](results),lget[507](results),lget[508](results),lget[509](results),
                lget[510](results),lget[511](results),lget[512](results),lget[513](results),lget[514](results),lget[515](results),lget[516](results),lget[517](results),lget[518](results),lget[519](results),
                lget[520](results),lget[521](results),lget[522](results),lget[523](results),lget[524](results),lget[525](results),lget[526](results),lget[527](results),lget[528](results),lget[529](results),
                lget[530](results),lget[531](results),lget[532](results),lget[533](results),lget[534](results),lget[535](results),lget[536](results),lget[537](results),lget[538](results),lget[539](results),
                lget[540](results),lget[541](results),lget[542](results),lget[543](results),lget[544](results),lget[545](results),lget[546](results),lget[547](results),lget[548](results),lget[549](results),
                lget[550](results),lget[551](results),lget[552](results),lget[553](results),lget[554](results),lget[555](results),lget[556](results),lget[557](results),lget[558](results),lget[559](results),
                lget[560](results),lget[561](results),lget[562](results),lget[563](results),lget[564](results),lget[565](results),lget[566](results),lget[567](results),lget[568](results),lget[569](results),
                lget[570](results),lget[571](results),lget[572](results),lget[573](results),lget[574](results),lget[575](results),lget[576](results),lget[577](results),lget[578](results),lget[579](results),
                lget[580](results),lget[581](results),lget[582](results),lget[583](results),lget[584](results),lget[585](results),lget[586](results),lget[587](results),lget[588](results),lget[589](results),
                lget[590](results),lget[591](results),lget[592](results),lget[593](results),lget[594](results),lget[595](results),lget[596](results),lget[597](results),lget[598](results),lget[599](results),
                lget[600](results),lget[601](results),lget[602](results),lget[603](results),lget[604](results),lget[605](results),lget[606](results),lget[607](results),lget[608](results),lget[609](results),
                lget[610](results),lget[611](results),lget[612](results),lget[613](results),lget[614](results),lget[615](results),lget[616](results),lget[617](results),lget[618](results),lget[619](results),
                lget[620](results),lget[621](results),lget[622](results),lget[623](results),lget[624](results),lget[625](results),lget[626](results),lget[627](results),lget[628](results),lget[629](results),
                lget[630](results),lget[631](results),lget[632](results),lget[633](results),lget[634](results),lget[635](results),lget[636](results),lget[637](results),lget[638](results),lget[639](results),
                lget[640](results),lget[641](results),lget[642](results),lget[643](results),lget[644](results),lget[645](results),lget[646](results),lget[647](results),lget[648](results),lget[649](results),
                lget[650](results),lget[651](results),lget[652](results),lget[653](results),lget[654](results),lget[655](results),lget[656](results),lget[657](results),lget[658](results),lget[659](results),
                lget[660](results),lget[661](results),lget[662](results),lget[663](results),lget[664](results),lget[665](results),lget[666](results),lget[667](results),lget[668](results),lget[669](results),
                lget[670](results),lget[671](results),lget[672](results),lget[673](results),lget[674](results),lget[675](results),lget[676](results),lget[677](results),lget[678](results),lget[679](results),
                lget[680](results),lget[681](results),lget[682](results),lget[683](results),lget[684](results),lget[685](results),lget[686](results),lget[687](results),lget[688](results),lget[689](results),
                lget[690](results),lget[691](results),lget[692](results),lget[693](results),lget[694](results),lget[695](results),lget[696](results),lget[697](results),lget[698](results),lget[699](results),
                lget[700](results),lget[701](results),lget[702](results),lget[703](results),lget[704](results),lget[705](results),lget[706](results),lget[707](results),lget[708](results),lget[709](results),
                lget[710](results),lget[711](results),lget[712](results),lget[713](results),lget[714](results),lget[715](results),lget[716](results),lget[717](results),lget[718](results),lget[719](results),
                lget[720](results),lget[721](results),lget[722](results),lget[723](results),lget[724](results),lget[725](results),lget[726](results),lget[727](results),lget[728](results),lget[729](results),
                lget[730](results),lget[731](results),lget[732](results),lget[733](results),lget[734](results),lget[735](results),lget[736](results),lget[737](results),lget[738](results),lget[739](results),
                lget[740](results),lget[741](results),lget[742](results),lget[743](results),lget[744](results),lget[745](results),lget[746](results),lget[747](results),lget[748](results),lget[749](results),
                lget[750](results),lget[751](results),lget[752](results),lget[753](results),lget[754](results),lget[755](results),lget[756](results),lget[757](results),lget[758](results),lget[759](results),
                lget[760](results),lget[761](results),lget[762](results),lget[763](results),lget[764](results),lget[765](results),lget[766](results),lget[767](results),lget[768](results),lget[769](results),
                lget[770](results),lget[771](results),lget[772](results),lget[773](results),lget[774](results),lget[775](results),lget[776](results),lget[777](results),lget[778](results),lget[779](results),
                lget[780](results),lget[781](results),lget[782](results),lget[783](results),lget[784](results),lget[785](results),lget[786](results),lget[787](results),lget[788](results),lget[789](results),
                lget[790](results),lget[791](results),lget[792](results),lget[793](results),lget[794](results),lget[795](results),lget[796](results),lget[797](results),lget[798](results),lget[799](results),
                lget[800](results),lget[801](results),lget[802](results),lget[803](results),lget[804](results),lget[805](results),lget[806](results),lget[807](results),lget[808](results),lget[809](results),
                lget[810](results),lget[811](results),lget[812](results),lget[813](results),lget[814](results),lget[815](results),lget[816](results),lget[817](results),lget[818](results),lget[819](results),
                lget[820](results),lget[821](results),lget[822](results),lget[823](results),lget[824](results),lget[825](results),lget[826](results),lget[827](results),lget[828](results),lget[829](results),
                lget[830](results),lget[831](results),lget[832](results),lget[833](results),lget[834](results),lget[835](results),lget[836](results),lget[837](results),lget[838](results),lget[839](results),
                lget[840](results),lget[841](results),lget[842](results),lget[843](results),lget[844](results),lget[845](results),lget[846](results),lget[847](results),lget[848](results),lget[849](results),
                lget[850](results),lget[851](results),lget[852](results),lget[853](results),lget[854](results),lget[855](results),lget[856](results),lget[857](results),lget[858](results),lget[859](results),
                lget[860](results),lget[861](results),lget[862](results),lget[863](results),lget[864](results),lget[865](results),lget[866](results),lget[867](results),lget[868](results),lget[869](results),
                lget[870](results),lget[871](results),lget[872](results),lget[873](results),lget[874](results),lget[875](results),lget[876](results),lget[877](results),lget[878](results),lget[879](results),
                lget[880](results),lget[881](results),lget[882](results),lget[883](results),lget[884](results),lget[885](results),lget[886](results),lget[887](results),lget[888](results),lget[889](results),
                lget[890](results),lget[891](results),lget[892](results),lget[893](results),lget[894](results),lget[895](results),lget[896](results),lget[897](results),lget[898](results),lget[899](results),
                lget[900](results),lget[901](results),lget[902](results),lget[903](results),lget[904](results),lget[905](results),lget[906](results),lget[907](results),lget[908](results),lget[909](results),
                lget[910](results),lget[911](results),lget[912](results),lget[913](results),lget[914](results),lget[915](results),lget[916](results),lget[917](results),lget[918](results),lget[919](results),
                lget[920](results),lget[921](results),lget[922](results),lget[923](results),lget[924](results),lget[925](results),lget[926](results),lget[927](results),lget[928](results),lget[929](results),
                lget[930](results),lget[931](results),lget[932](results),lget[933](results),lget[934](results),lget[935](results),lget[936](results),lget[937](results),lget[938](results),lget[939](results),
                lget[940](results),lget[941](results),lget[942](results),lget[943](results),lget[944](results),lget[945](results),lget[946](results),lget[947](results),lget[948](results),lget[949](results),
                lget[950](results),lget[951](results),lget[952](results),lget[953](results),lget[954](results),lget[955](results),lget[956](results),lget[957](results),lget[958](results),lget[959](results),
                lget[960](results),lget[961](results),lget[962](results),lget[963](results),lget[964](results),lget[965](results),lget[966](results),lget[967](results),lget[968](results),lget[969](results), 
                lget[970](results)
            };
        }
    }
}
