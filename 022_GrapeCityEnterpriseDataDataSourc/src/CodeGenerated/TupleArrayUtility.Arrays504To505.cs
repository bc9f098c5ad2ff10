/*
 * Turns one instance of Tin into a flat object array holding its field values, one slot per field.
 * GetGetValueArrayFuncs asks TupleFactory for the field list of Tin and builds one getter delegate
 * per field, in that list's order. GetGetValueArrayFunc wraps those getters in a single delegate
 * whose body calls each getter by its literal index. The getters are built once, when the row
 * delegate is requested, and that delegate can then be called for many rows, each call filling a
 * new array. The switch here covers only field counts of 504 and 505.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System;
    using System.Linq;

    /// <summary>
    /// 关系数据表对象转为对象数组工具类
    /// </summary>
    public static partial class TupleArrayUtility
    {
        #region TupleArray
        /// <summary>
        /// Builds the per-field getters for Tin. The returned array has the same length and order
        /// as TupleFactory.Get&lt;Tin&gt;().Fields, so index i reads field i. GetGetValueArrayFunc
        /// relies on this alignment when it puts funcs[i](r) into slot i, so reordering or
        /// filtering the query would shift values into the wrong slots. fillGenericProp is passed
        /// unchanged to every getter's factory call.
        /// </summary>
        static Func<Tin, object>[] GetGetValueArrayFuncs<Tin>(bool fillGenericProp = true)
        {
            // Fields is read once, through the query below, when ToArray enumerates it. Any change
            // to the field list after this method returns is not seen by the getters already
            // built.
            var fields = TupleFactory.Get<Tin>().Fields;
            // The query is deferred, so no GetGetValueFunc call happens on this line. The calls
            // run when ToArray enumerates the query: one call per field, in field order, each
            // producing a Func<Tin, object>.
            var getPropValueFuncs =
                from field in fields
                select field.GetGetValueFunc<Tin>(fillGenericProp);
            // Materializing forces every getter to be created now, and only once. An enumerable
            // left unmaterialized would build the getters again each time it was read. An empty
            // field list gives an empty array.
            var funcs = getPropValueFuncs.ToArray();
            // Each call builds a fresh set of getters, because nothing is cached between calls to
            // this method. Callers that want to reuse getters have to keep the delegate returned
            // by GetGetValueArrayFunc.
            return funcs;
        }

        /// <summary>
        /// Returns a delegate that maps one Tin to an object array whose slot i holds the value
        /// from getter i. The field lookup and getter creation happen once, here. The returned
        /// delegate only invokes the getters already built, so it can be reused across many rows
        /// without repeating that setup. Each invocation allocates a new array, so arrays returned
        /// for separate rows never share storage. The result for a given row depends on what each
        /// getter returns.
        /// </summary>
        public static Func<Tin, object[]> GetGetValueArrayFunc<Tin>(bool fillGenericProp = true)
        {
            // The list is captured by the lambda chosen below and stays reachable for as long as
            // the returned delegate does. Only that lambda holds a reference to the list, so its
            // contents are fixed after this line and every row sees the same getters in the same
            // order.
            var funcs = GetGetValueArrayFuncs<Tin>(fillGenericProp).ToList();
            // On a List, Count() uses the Count property instead of enumerating again. len is the
            // number of fields TupleFactory reported for Tin. For example, a type with 505 fields
            // gives len 505 and selects the second arm below.
            int len = funcs.Count();
            // Picks the lambda written out for exactly len getters, so each slot is filled by a
            // direct indexed call with no loop or per-row bounds logic. For len 504 the array has
            // slots 0 to 503. For len 505 the extra getter funcs[504] fills the last slot. Array
            // initializer elements are evaluated left to right, so a row's getters always run in
            // field order. A getter that throws aborts that row's array. No arm matches any other
            // count, zero included, so such a count makes this switch expression throw when the
            // delegate is requested, before any row is read.
            return len switch
            {
                504 => r => new object[]
                {
                    funcs[000](r),funcs[001](r),funcs[002](r),funcs[003](r),funcs[004](r),funcs[005](r),funcs[006](r),funcs[007](r),funcs[008](r),funcs[009](r),
                    funcs[010](r),funcs[011](r),funcs[012](r),funcs[013](r),funcs[014](r),funcs[015](r),funcs[016](r),funcs[017](r),funcs[018](r),funcs[019](r),
                    funcs[020](r),funcs[021](r),funcs[022](r),funcs[023](r),funcs[024](r),funcs[025](r),funcs[026](r),funcs[027](r),funcs[028](r),funcs[029](r),
                    funcs[030](r),funcs[031](r),funcs[032](r),funcs[033](r),funcs[034](r),funcs[035](r),funcs[036](r),funcs[037](r),funcs[038](r),funcs[039](r),
                    funcs[040](r),funcs[041](r),funcs[042](r),funcs[043](r),funcs[044](r),funcs[045](r),funcs[046](r),funcs[047](r),funcs[048](r),funcs[049](r),
                    funcs[050](r),funcs[051](r),funcs[052](r),funcs[053](r),funcs[054](r),funcs[055](r),funcs[056](r),funcs[057](r),funcs[058](r),funcs[059](r),
                    funcs[060](r),funcs[061](r),funcs[062](r),funcs[063](r),funcs[064](r),funcs[065](r),funcs[066](r),funcs[067](r),funcs[068](r),funcs[069](r),
                    funcs[070](r),funcs[071](r),funcs[072](r),funcs[073](r),funcs[074](r),funcs[075](r),funcs[076](r),funcs[077](r),funcs[078](r),funcs[079](r),
                    funcs[080](r),funcs[081](r),funcs[082](r),funcs[083](r),funcs[084](r),funcs[085](r),funcs[086](r),funcs[087](r),funcs[088](r),funcs[089](r),
                    funcs[090](r),funcs[091](r),funcs[092](r),funcs[093](r),funcs[094](r),funcs[095](r),funcs[096](r),funcs[097](r),funcs[098](r),funcs[099](r),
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
                    funcs[500](r),funcs[501](r),funcs[502](r),funcs[503](r)
                },
                505 => r => new object[]
                {
                    funcs[000](r),funcs[001](r),funcs[002](r),funcs[003](r),funcs[004](r),funcs[005](r),funcs[006](r),funcs[007](r),funcs[008](r),funcs[009](r),
                    funcs[010](r),funcs[011](r),funcs[012](r),funcs[013](r),funcs[014](r),funcs[015](r),funcs[016](r),funcs[017](r),funcs[018](r),funcs[019](r),
                    funcs[020](r),funcs[021](r),funcs[022](r),funcs[023](r),funcs[024](r),funcs[025](r),funcs[026](r),funcs[027](r),funcs[028](r),funcs[029](r),
                    funcs[030](r),funcs[031](r),funcs[032](r),funcs[033](r),funcs[034](r),funcs[035](r),funcs[036](r),funcs[037](r),funcs[038](r),funcs[039](r),
                    funcs[040](r),funcs[041](r),funcs[042](r),funcs[043](r),funcs[044](r),funcs[045](r),funcs[046](r),funcs[047](r),funcs[048](r),funcs[049](r),
                    funcs[050](r),funcs[051](r),funcs[052](r),funcs[053](r),funcs[054](r),funcs[055](r),funcs[056](r),funcs[057](r),funcs[058](r),funcs[059](r),
                    funcs[060](r),funcs[061](r),funcs[062](r),funcs[063](r),funcs[064](r),funcs[065](r),funcs[066](r),funcs[067](r),funcs[068](r),funcs[069](r),
                    funcs[070](r),funcs[071](r),funcs[072](r),funcs[073](r),funcs[074](r),funcs[075](r),funcs[076](r),funcs[077](r),funcs[078](r),funcs[079](r),
                    funcs[080](r),funcs[081](r),funcs[082](r),funcs[083](r),funcs[084](r),funcs[085](r),funcs[086](r),funcs[087](r),funcs[088](r),funcs[089](r),
                    funcs[090](r),funcs[091](r),funcs[092](r),funcs[093](r),funcs[094](r),funcs[095](r),funcs[096](r),funcs[097](r),funcs[098](r),funcs[099](r),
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
                    funcs[500](r),funcs[501](r),funcs[502](r),funcs[503](r),funcs[504](r)
                },
            };
        }
        #endregion
    }
}
