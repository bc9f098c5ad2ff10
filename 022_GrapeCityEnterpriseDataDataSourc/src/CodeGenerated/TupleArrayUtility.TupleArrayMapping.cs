/*
 * Turns a sequence of input rows of any type into a lazy sequence of object arrays, with one array
 * per row and one slot per selected field. TupleArrayMapping runs once for a field list. It maps
 * each selected field to a reader delegate, then picks a row builder by field count; the builder
 * calls those readers into a new array. The function it returns hands the input rows and that
 * builder to NewMethod, an iterator that applies the builder row by row as the caller enumerates.
 * The reader list is built once and captured by the chosen builder, so every call of the returned
 * function and every row share the same readers.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        #region TupleArrayMapping
        /// <summary>
        /// Builds the readers now but reads no rows; rows are read only when the sequence from the
        /// returned function is enumerated. For example, with three select fields a, b and c, rows
        /// r1 and r2 come out as [a(r1), b(r1), c(r1)] and then [a(r2), b(r2), c(r2)]. The returned
        /// function can be called any number of times on different inputs, and each call gives a
        /// new deferred sequence. A null selectFieldSideInfo throws here, at build time, because
        /// SelectFields is read before any lambda is created.
        /// </summary>
        public static Func<IEnumerable<Tin>, IEnumerable<object[]>> TupleArrayMapping<Tin>(IncludedSideInfo selectFieldSideInfo)
        {
            // ConvertAll keeps the order of SelectFields, so slot i of every output array comes
            // from the field at position i. The list is built here, outside every lambda, so the
            // conversion is paid once per mapping and not once per row. Each delegate returned by
            // ConvertFieldsToDelegate is then called once per row, for as many rows as the caller
            // enumerates.
            List<Func<Tin, object>> result = selectFieldSideInfo.SelectFields.ConvertAll(ConvertFieldsToDelegate<Tin>);
            // Each branch writes out its reads with literal indices, so building a row's array is
            // a fixed run of delegate calls with no loop and no count check per row. The cost is
            // that the array length belongs to the branch, not to the list, so a branch for n
            // fields must read exactly the indices 0 to n-1. Indexing happens inside the per-row
            // lambda. Any other count takes the default branch, which loops over the whole list.
            switch (result.Count)
            {
                // One field gives arrays of length 1; for example, rows r1 and r2 become [f0(r1)]
                // and [f0(r2)], where f0 is result[0].
                case 1:
                    // The outer lambda only captures result; it does not touch tuples, and
                    // NewMethod is an iterator, so a null tuples fails only when the caller first
                    // moves through the returned sequence, not when this function is called.
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple)
                                                        });
                // Two fields give arrays of length 2, filled from result[0] and result[1] in that
                // order.
                case 2:
                    // C# evaluates array initializer elements left to right, so for each row
                    // result[0] runs before result[1]. If a reader throws, the exception comes out
                    // of the enumerator's MoveNext for that row, and that row is not yielded.
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple)
                                                        });
                // Three fields give arrays of length 3. The number of reader calls per row equals
                // the field count; for 1,000 rows that is 3,000 calls.
                case 3:
                    // The inner lambda builds a new array on every call, so no two rows share an
                    // array and a caller may keep or change one row's array without affecting
                    // another.
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple)
                                                        });
                // Four fields: indices 0 to 3, giving arrays of length 4.
                case 4:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple), result[3](tuple)
                                                        });
                // Five fields: indices 0 to 4, split over two source lines; the line breaks inside
                // the initializer have no effect on the array.
                case 5:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple)
                                                        });
                // Six fields: indices 0 to 5, giving arrays of length 6.
                case 6:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple)
                                                        });
                // Seven fields: indices 0 to 6, giving arrays of length 7.
                case 7:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple)
                                                        });
                // Eight fields: indices 0 to 7, giving arrays of length 8.
                case 8:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple)
                                                        });
                // Nine fields: indices 0 to 8, giving arrays of length 9.
                case 9:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple)
                                                        });
                // Ten fields: indices 0 to 9, giving arrays of length 10.
                case 10:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple)
                                                        });
                // Eleven fields: indices 0 to 10, giving arrays of length 11.
                case 11:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple), result[10](tuple)
                                                        });
                // Twelve fields: indices 0 to 11, giving arrays of length 12.
                case 12:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple), result[10](tuple), result[11](tuple)
                                                        });
                // Thirteen fields: indices 0 to 12, giving arrays of length 13.
                case 13:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple), result[10](tuple), result[11](tuple),
                                                            result[12](tuple)
                                                        });
                // Fourteen fields: indices 0 to 13, giving arrays of length 14.
                case 14:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple), result[10](tuple), result[11](tuple),
                                                            result[12](tuple), result[13](tuple)
                                                        });
                // Fifteen fields: indices 0 to 14, giving arrays of length 15.
                case 15:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple), result[10](tuple), result[11](tuple),
                                                            result[12](tuple), result[13](tuple), result[14](tuple)
                                                        });
                // Sixteen fields: indices 0 to 15, giving arrays of length 16. This is the last
                // branch in the consecutive run from 1; with 17 fields no case label matches, so
                // the default branch is used.
                case 16:
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple), result[10](tuple), result[11](tuple),
                                                            result[12](tuple), result[13](tuple), result[14](tuple),
                                                            result[15](tuple)
                                                        });
                // Exactly 809 fields: one initializer reads indices 0 to 808, ten per source line
                // except the last, which has nine. Counts from 17 to 49, from 51 to 808 and above
                // 809 have no label of their own and go to the default branch.
                case 809:
                    // The row array's length here is the number of entries in the initializer,
                    // 809. If an index were dropped, repeated or mistyped while editing, the slots
                    // would stop lining up with SelectFields. An index of 809 or above would make
                    // every row throw an ArgumentOutOfRangeException from the list indexer.
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple), result[3](tuple), result[4](tuple), result[5](tuple), result[6](tuple), result[7](tuple), result[8](tuple), result[9](tuple),
                                                            result[10](tuple), result[11](tuple), result[12](tuple), result[13](tuple), result[14](tuple), result[15](tuple), result[16](tuple), result[17](tuple), result[18](tuple), result[19](tuple),
                                                            result[20](tuple), result[21](tuple), result[22](tuple), result[23](tuple), result[24](tuple), result[25](tuple), result[26](tuple), result[27](tuple), result[28](tuple), result[29](tuple),
                                                            result[30](tuple), result[31](tuple), result[32](tuple), result[33](tuple), result[34](tuple), result[35](tuple), result[36](tuple), result[37](tuple), result[38](tuple), result[39](tuple),
                                                            result[40](tuple), result[41](tuple), result[42](tuple), result[43](tuple), result[44](tuple), result[45](tuple), result[46](tuple), result[47](tuple), result[48](tuple), result[49](tuple),
                                                            result[50](tuple), result[51](tuple), result[52](tuple), result[53](tuple), result[54](tuple), result[55](tuple), result[56](tuple), result[57](tuple), result[58](tuple), result[59](tuple),
                                                            result[60](tuple), result[61](tuple), result[62](tuple), result[63](tuple), result[64](tuple), result[65](tuple), result[66](tuple), result[67](tuple), result[68](tuple), result[69](tuple),
                                                            result[70](tuple), result[71](tuple), result[72](tuple), result[73](tuple), result[74](tuple), result[75](tuple), result[76](tuple), result[77](tuple), result[78](tuple), result[79](tuple),
                                                            result[80](tuple), result[81](tuple), result[82](tuple), result[83](tuple), result[84](tuple), result[85](tuple), result[86](tuple), result[87](tuple), result[88](tuple), result[89](tuple),
                                                            result[90](tuple), result[91](tuple), result[92](tuple), result[93](tuple), result[94](tuple), result[95](tuple), result[96](tuple), result[97](tuple), result[98](tuple), result[99](tuple),
                                                            result[100](tuple), result[101](tuple), result[102](tuple), result[103](tuple), result[104](tuple), result[105](tuple), result[106](tuple), result[107](tuple), result[108](tuple), result[109](tuple),
                                                            result[110](tuple), result[111](tuple), result[112](tuple), result[113](tuple), result[114](tuple), result[115](tuple), result[116](tuple), result[117](tuple), result[118](tuple), result[119](tuple),
                                                            result[120](tuple), result[121](tuple), result[122](tuple), result[123](tuple), result[124](tuple), result[125](tuple), result[126](tuple), result[127](tuple), result[128](tuple), result[129](tuple),
                                                            result[130](tuple), result[131](tuple), result[132](tuple), result[133](tuple), result[134](tuple), result[135](tuple), result[136](tuple), result[137](tuple), result[138](tuple), result[139](tuple),
                                                            result[140](tuple), result[141](tuple), result[142](tuple), result[143](tuple), result[144](tuple), result[145](tuple), result[146](tuple), result[147](tuple), result[148](tuple), result[149](tuple),
                                                            result[150](tuple), result[151](tuple), result[152](tuple), result[153](tuple), result[154](tuple), result[155](tuple), result[156](tuple), result[157](tuple), result[158](tuple), result[159](tuple),
                                                            result[160](tuple), result[161](tuple), result[162](tuple), result[163](tuple), result[164](tuple), result[165](tuple), result[166](tuple), result[167](tuple), result[168](tuple), result[169](tuple),
                                                            result[170](tuple), result[171](tuple), result[172](tuple), result[173](tuple), result[174](tuple), result[175](tuple), result[176](tuple), result[177](tuple), result[178](tuple), result[179](tuple),
                                                            result[180](tuple), result[181](tuple), result[182](tuple), result[183](tuple), result[184](tuple), result[185](tuple), result[186](tuple), result[187](tuple), result[188](tuple), result[189](tuple),
                                                            result[190](tuple), result[191](tuple), result[192](tuple), result[193](tuple), result[194](tuple), result[195](tuple), result[196](tuple), result[197](tuple), result[198](tuple), result[199](tuple),
                                                            result[200](tuple), result[201](tuple), result[202](tuple), result[203](tuple), result[204](tuple), result[205](tuple), result[206](tuple), result[207](tuple), result[208](tuple), result[209](tuple),
                                                            result[210](tuple), result[211](tuple), result[212](tuple), result[213](tuple), result[214](tuple), result[215](tuple), result[216](tuple), result[217](tuple), result[218](tuple), result[219](tuple),
                                                            result[220](tuple), result[221](tuple), result[222](tuple), result[223](tuple), result[224](tuple), result[225](tuple), result[226](tuple), result[227](tuple), result[228](tuple), result[229](tuple),
                                                            result[230](tuple), result[231](tuple), result[232](tuple), result[233](tuple), result[234](tuple), result[235](tuple), result[236](tuple), result[237](tuple), result[238](tuple), result[239](tuple),
                                                            result[240](tuple), result[241](tuple), result[242](tuple), result[243](tuple), result[244](tuple), result[245](tuple), result[246](tuple), result[247](tuple), result[248](tuple), result[249](tuple),
                                                            result[250](tuple), result[251](tuple), result[252](tuple), result[253](tuple), result[254](tuple), result[255](tuple), result[256](tuple), result[257](tuple), result[258](tuple), result[259](tuple),
                                                            result[260](tuple), result[261](tuple), result[262](tuple), result[263](tuple), result[264](tuple), result[265](tuple), result[266](tuple), result[267](tuple), result[268](tuple), result[269](tuple),
                                                            result[270](tuple), result[271](tuple), result[272](tuple), result[273](tuple), result[274](tuple), result[275](tuple), result[276](tuple), result[277](tuple), result[278](tuple), result[279](tuple),
                                                            result[280](tuple), result[281](tuple), result[282](tuple), result[283](tuple), result[284](tuple), result[285](tuple), result[286](tuple), result[287](tuple), result[288](tuple), result[289](tuple),
                                                            result[290](tuple), result[291](tuple), result[292](tuple), result[293](tuple), result[294](tuple), result[295](tuple), result[296](tuple), result[297](tuple), result[298](tuple), result[299](tuple),
                                                            result[300](tuple), result[301](tuple), result[302](tuple), result[303](tuple), result[304](tuple), result[305](tuple), result[306](tuple), result[307](tuple), result[308](tuple), result[309](tuple),
                                                            result[310](tuple), result[311](tuple), result[312](tuple), result[313](tuple), result[314](tuple), result[315](tuple), result[316](tuple), result[317](tuple), result[318](tuple), result[319](tuple),
                                                            result[320](tuple), result[321](tuple), result[322](tuple), result[323](tuple), result[324](tuple), result[325](tuple), result[326](tuple), result[327](tuple), result[328](tuple), result[329](tuple),
                                                            result[330](tuple), result[331](tuple), result[332](tuple), result[333](tuple), result[334](tuple), result[335](tuple), result[336](tuple), result[337](tuple), result[338](tuple), result[339](tuple),
                                                            result[340](tuple), result[341](tuple), result[342](tuple), result[343](tuple), result[344](tuple), result[345](tuple), result[346](tuple), result[347](tuple), result[348](tuple), result[349](tuple),
                                                            result[350](tuple), result[351](tuple), result[352](tuple), result[353](tuple), result[354](tuple), result[355](tuple), result[356](tuple), result[357](tuple), result[358](tuple), result[359](tuple),
                                                            result[360](tuple), result[361](tuple), result[362](tuple), result[363](tuple), result[364](tuple), result[365](tuple), result[366](tuple), result[367](tuple), result[368](tuple), result[369](tuple),
                                                            result[370](tuple), result[371](tuple), result[372](tuple), result[373](tuple), result[374](tuple), result[375](tuple), result[376](tuple), result[377](tuple), result[378](tuple), result[379](tuple),
                                                            result[380](tuple), result[381](tuple), result[382](tuple), result[383](tuple), result[384](tuple), result[385](tuple), result[386](tuple), result[387](tuple), result[388](tuple), result[389](tuple),
                                                            result[390](tuple), result[391](tuple), result[392](tuple), result[393](tuple), result[394](tuple), result[395](tuple), result[396](tuple), result[397](tuple), result[398](tuple), result[399](tuple),
                                                            result[400](tuple), result[401](tuple), result[402](tuple), result[403](tuple), result[404](tuple), result[405](tuple), result[406](tuple), result[407](tuple), result[408](tuple), result[409](tuple),
                                                            result[410](tuple), result[411](tuple), result[412](tuple), result[413](tuple), result[414](tuple), result[415](tuple), result[416](tuple), result[417](tuple), result[418](tuple), result[419](tuple),
                                                            result[420](tuple), result[421](tuple), result[422](tuple), result[423](tuple), result[424](tuple), result[425](tuple), result[426](tuple), result[427](tuple), result[428](tuple), result[429](tuple),
                                                            result[430](tuple), result[431](tuple), result[432](tuple), result[433](tuple), result[434](tuple), result[435](tuple), result[436](tuple), result[437](tuple), result[438](tuple), result[439](tuple),
                                                            result[440](tuple), result[441](tuple), result[442](tuple), result[443](tuple), result[444](tuple), result[445](tuple), result[446](tuple), result[447](tuple), result[448](tuple), result[449](tuple),
                                                            result[450](tuple), result[451](tuple), result[452](tuple), result[453](tuple), result[454](tuple), result[455](tuple), result[456](tuple), result[457](tuple), result[458](tuple), result[459](tuple),
                                                            result[460](tuple), result[461](tuple), result[462](tuple), result[463](tuple), result[464](tuple), result[465](tuple), result[466](tuple), result[467](tuple), result[468](tuple), result[469](tuple),
                                                            result[470](tuple), result[471](tuple), result[472](tuple), result[473](tuple), result[474](tuple), result[475](tuple), result[476](tuple), result[477](tuple), result[478](tuple), result[479](tuple),
                                                            result[480](tuple), result[481](tuple), result[482](tuple), result[483](tuple), result[484](tuple), result[485](tuple), result[486](tuple), result[487](tuple), result[488](tuple), result[489](tuple),
                                                            result[490](tuple), result[491](tuple), result[492](tuple), result[493](tuple), result[494](tuple), result[495](tuple), result[496](tuple), result[497](tuple), result[498](tuple), result[499](tuple),
                                                            result[500](tuple), result[501](tuple), result[502](tuple), result[503](tuple), result[504](tuple), result[505](tuple), result[506](tuple), result[507](tuple), result[508](tuple), result[509](tuple),
                                                            result[510](tuple), result[511](tuple), result[512](tuple), result[513](tuple), result[514](tuple), result[515](tuple), result[516](tuple), result[517](tuple), result[518](tuple), result[519](tuple),
                                                            result[520](tuple), result[521](tuple), result[522](tuple), result[523](tuple), result[524](tuple), result[525](tuple), result[526](tuple), result[527](tuple), result[528](tuple), result[529](tuple),
                                                            result[530](tuple), result[531](tuple), result[532](tuple), result[533](tuple), result[534](tuple), result[535](tuple), result[536](tuple), result[537](tuple), result[538](tuple), result[539](tuple),
                                                            result[540](tuple), result[541](tuple), result[542](tuple), result[543](tuple), result[544](tuple), result[545](tuple), result[546](tuple), result[547](tuple), result[548](tuple), result[549](tuple),
                                                            result[550](tuple), result[551](tuple), result[552](tuple), result[553](tuple), result[554](tuple), result[555](tuple), result[556](tuple), result[557](tuple), result[558](tuple), result[559](tuple),
                                                            result[560](tuple), result[561](tuple), result[562](tuple), result[563](tuple), result[564](tuple), result[565](tuple), result[566](tuple), result[567](tuple), result[568](tuple), result[569](tuple),
                                                            result[570](tuple), result[571](tuple), result[572](tuple), result[573](tuple), result[574](tuple), result[575](tuple), result[576](tuple), result[577](tuple), result[578](tuple), result[579](tuple),
                                                            result[580](tuple), result[581](tuple), result[582](tuple), result[583](tuple), result[584](tuple), result[585](tuple), result[586](tuple), result[587](tuple), result[588](tuple), result[589](tuple),
                                                            result[590](tuple), result[591](tuple), result[592](tuple), result[593](tuple), result[594](tuple), result[595](tuple), result[596](tuple), result[597](tuple), result[598](tuple), result[599](tuple),
                                                            result[600](tuple), result[601](tuple), result[602](tuple), result[603](tuple), result[604](tuple), result[605](tuple), result[606](tuple), result[607](tuple), result[608](tuple), result[609](tuple),
                                                            result[610](tuple), result[611](tuple), result[612](tuple), result[613](tuple), result[614](tuple), result[615](tuple), result[616](tuple), result[617](tuple), result[618](tuple), result[619](tuple),
                                                            result[620](tuple), result[621](tuple), result[622](tuple), result[623](tuple), result[624](tuple), result[625](tuple), result[626](tuple), result[627](tuple), result[628](tuple), result[629](tuple),
                                                            result[630](tuple), result[631](tuple), result[632](tuple), result[633](tuple), result[634](tuple), result[635](tuple), result[636](tuple), result[637](tuple), result[638](tuple), result[639](tuple),
                                                            result[640](tuple), result[641](tuple), result[642](tuple), result[643](tuple), result[644](tuple), result[645](tuple), result[646](tuple), result[647](tuple), result[648](tuple), result[649](tuple),
                                                            result[650](tuple), result[651](tuple), result[652](tuple), result[653](tuple), result[654](tuple), result[655](tuple), result[656](tuple), result[657](tuple), result[658](tuple), result[659](tuple),
                                                            result[660](tuple), result[661](tuple), result[662](tuple), result[663](tuple), result[664](tuple), result[665](tuple), result[666](tuple), result[667](tuple), result[668](tuple), result[669](tuple),
                                                            result[670](tuple), result[671](tuple), result[672](tuple), result[673](tuple), result[674](tuple), result[675](tuple), result[676](tuple), result[677](tuple), result[678](tuple), result[679](tuple),
                                                            result[680](tuple), result[681](tuple), result[682](tuple), result[683](tuple), result[684](tuple), result[685](tuple), result[686](tuple), result[687](tuple), result[688](tuple), result[689](tuple),
                                                            result[690](tuple), result[691](tuple), result[692](tuple), result[693](tuple), result[694](tuple), result[695](tuple), result[696](tuple), result[697](tuple), result[698](tuple), result[699](tuple),
                                                            result[700](tuple), result[701](tuple), result[702](tuple), result[703](tuple), result[704](tuple), result[705](tuple), result[706](tuple), result[707](tuple), result[708](tuple), result[709](tuple),
                                                            result[710](tuple), result[711](tuple), result[712](tuple), result[713](tuple), result[714](tuple), result[715](tuple), result[716](tuple), result[717](tuple), result[718](tuple), result[719](tuple),
                                                            result[720](tuple), result[721](tuple), result[722](tuple), result[723](tuple), result[724](tuple), result[725](tuple), result[726](tuple), result[727](tuple), result[728](tuple), result[729](tuple),
                                                            result[730](tuple), result[731](tuple), result[732](tuple), result[733](tuple), result[734](tuple), result[735](tuple), result[736](tuple), result[737](tuple), result[738](tuple), result[739](tuple),
                                                            result[740](tuple), result[741](tuple), result[742](tuple), result[743](tuple), result[744](tuple), result[745](tuple), result[746](tuple), result[747](tuple), result[748](tuple), result[749](tuple),
                                                            result[750](tuple), result[751](tuple), result[752](tuple), result[753](tuple), result[754](tuple), result[755](tuple), result[756](tuple), result[757](tuple), result[758](tuple), result[759](tuple),
                                                            result[760](tuple), result[761](tuple), result[762](tuple), result[763](tuple), result[764](tuple), result[765](tuple), result[766](tuple), result[767](tuple), result[768](tuple), result[769](tuple),
                                                            result[770](tuple), result[771](tuple), result[772](tuple), result[773](tuple), result[774](tuple), result[775](tuple), result[776](tuple), result[777](tuple), result[778](tuple), result[779](tuple),
                                                            result[780](tuple), result[781](tuple), result[782](tuple), result[783](tuple), result[784](tuple), result[785](tuple), result[786](tuple), result[787](tuple), result[788](tuple), result[789](tuple),
                                                            result[790](tuple), result[791](tuple), result[792](tuple), result[793](tuple), result[794](tuple), result[795](tuple), result[796](tuple), result[797](tuple), result[798](tuple), result[799](tuple),
                                                            result[800](tuple), result[801](tuple), result[802](tuple), result[803](tuple), result[804](tuple), result[805](tuple), result[806](tuple), result[807](tuple), result[808](tuple)
                                                        });
                // The default branch is taken for counts that no case label names: 0, 17 to 49, 51
                // to 808, and 810 and above. For zero fields, each input row still yields one
                // empty array, so the output has as many items as the input.
                default:
                    // Like the fixed branches, this lambda captures result and not a copy of its
                    // count, so the length is read from the list each time a row is built.
                    return tuples => NewMethod(tuples, tuple =>
                                                        {
                                                            // result.Count is read on every row. The list is
                                                            // local to TupleArrayMapping and nothing changes it
                                                            // after ConvertAll, so every row gets the same
                                                            // length. For example, with 20 fields each row gets
                                                            // a 20-slot array.
                                                            object[] values = new object[result.Count];
                                                            // The loop is bounded by values.Length, which equals
                                                            // result.Count, so i stays a valid index into both
                                                            // the array and the list.
                                                            for (int i = 0; i < values.Length; i++)
                                                            {
                                                                // Slot i is filled by reader i in increasing index
                                                                // order, which gives the same order and the same
                                                                // values as the fixed branches for the same list.
                                                                values[i] = result[i](tuple);
                                                            }
                                                            // A new array is returned for each row, matching the
                                                            // fixed branches, so callers see no difference
                                                            // between the loop path and the literal path except
                                                            // speed.
                                                            return values;
                                                        });
                // C# matches case labels by value, not by where they appear, so this label placed
                // after default is still chosen when there are exactly 50 fields. Default only
                // catches counts that no label names, so moving this block above default would not
                // change which branch runs.
                case 50:
                    // Fifty fields: the initializer reads indices 0 to 49. The mixed spacing and
                    // the leading commas on some lines are only layout, and the array length is
                    // 50.
                    return tuples => NewMethod(tuples, tuple => new object[]
                                                        {
                                                            result[0](tuple), result[1](tuple), result[2](tuple),
                                                            result[3](tuple), result[4](tuple), result[5](tuple),
                                                            result[6](tuple), result[7](tuple), result[8](tuple),
                                                            result[9](tuple), result[10](tuple), result[11](tuple),
                                                            result[12](tuple), result[13](tuple), result[14](tuple),
                                                            result[15](tuple),result[16](tuple),result[17](tuple),result[18](tuple),result[19](tuple),result[20](tuple),result[21](tuple),result[22](tuple),
                                                            result[23](tuple),result[24](tuple),result[25](tuple),result[26](tuple),result[27](tuple),result[28](tuple),result[29](tuple),result[30](tuple),
                                                            result[31](tuple),result[32](tuple),result[33](tuple),result[34](tuple),result[35](tuple),result[36](tuple),result[37](tuple),result[38](tuple)
                                                            ,result[39](tuple),result[40](tuple),result[41](tuple),result[42](tuple),result[43](tuple),result[44](tuple),result[45](tuple),result[46](tuple)
                                                            ,result[47](tuple),result[48](tuple),result[49](tuple)
                                                        });
            }
        }

        /// <summary>
        /// Because of yield return, this method is an iterator. Calling it runs nothing; the body
        /// starts on the caller's first MoveNext. Each input row gives exactly one output array, in
        /// input order, so the output count equals the input count. Nothing is cached, so
        /// enumerating the result twice enumerates tuples twice and calls every reader again, and
        /// any side effects or changes in the source show up again.
        /// </summary>
        private static IEnumerable<object[]> NewMethod<Tin>(IEnumerable<Tin> tuples, Func<Tin, object[]> tupleArrayConvertFunc)
        {
            // The foreach disposes the input enumerator when the loop ends. It does the same when
            // the caller stops early and disposes the outer enumerator, for example by leaving a
            // foreach with break, because disposing an iterator runs the pending cleanup of its
            // foreach.
            foreach (var tuple in tuples)
            {
                // The converter for a row runs only when the caller asks for that row. If it
                // throws, enumeration stops at that row with the exception, and arrays already
                // yielded for earlier rows stay valid in the caller's hands.
                yield return tupleArrayConvertFunc(tuple);
            }
        }
        #endregion
    }
}
