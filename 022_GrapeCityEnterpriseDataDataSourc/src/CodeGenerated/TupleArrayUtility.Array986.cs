/*
 * Turns input rows into object arrays that are always 986 columns wide. A single generic method
 * checks a caller's list of column getters once, then returns a closure that the caller runs on
 * each row. The closure captures the list object itself rather than a snapshot of it. The list is
 * therefore the only state shared between the one-time check and every later row call. The width
 * check done at creation keeps holding only as long as the caller neither removes nor replaces
 * entries in that list.
 */
using GrapeCity.Enterprise.Data.Common;

using System;
using System.Collections.Generic;


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 辅助数组类型的工具类
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// Builds a function that turns one input row of type Tin into an object array, using one
        /// getter per column in list order. This overload is chosen only through its explicit type
        /// argument list. The fs parameter mentions only Tin, so C# cannot infer any of the Tout
        /// type arguments from the call. Callers must therefore name every type argument, Tin and
        /// Tout1 through Tout986, and the count they write picks this overload among any others of
        /// the same name. The body reads only fs. It never converts or checks a column value
        /// against the matching Tout type, so each getter must already produce the value wanted in
        /// its slot. The list is checked when this method is called; the returned function may then
        /// be called any number of times, once for each row.
        /// </summary>
        public static Func<Tin, object[]> ToTuple<Tin, Tout1, Tout2, Tout3, Tout4, Tout5, Tout6, Tout7, Tout8, Tout9, Tout10
            , Tout11,Tout12,Tout13,Tout14,Tout15,Tout16,Tout17,Tout18,Tout19,Tout20
            ,Tout21,Tout22,Tout23,Tout24,Tout25,Tout26,Tout27,Tout28,Tout29,Tout30
            ,Tout31,Tout32,Tout33,Tout34,Tout35,Tout36,Tout37,Tout38,Tout39,Tout40
            ,Tout41,Tout42,Tout43,Tout44,Tout45,Tout46,Tout47,Tout48,Tout49,Tout50
            ,Tout51,Tout52,Tout53,Tout54,Tout55,Tout56,Tout57,Tout58,Tout59,Tout60
            ,Tout61,Tout62,Tout63,Tout64,Tout65,Tout66,Tout67,Tout68,Tout69,Tout70
            ,Tout71,Tout72,Tout73,Tout74,Tout75,Tout76,Tout77,Tout78,Tout79,Tout80
            ,Tout81,Tout82,Tout83,Tout84,Tout85,Tout86,Tout87,Tout88,Tout89,Tout90
            ,Tout91,Tout92,Tout93,Tout94,Tout95,Tout96,Tout97,Tout98,Tout99,Tout100
            ,Tout101,Tout102,Tout103,Tout104,Tout105,Tout106,Tout107,Tout108,Tout109,Tout110
            ,Tout111,Tout112,Tout113,Tout114,Tout115,Tout116,Tout117,Tout118,Tout119,Tout120
            ,Tout121,Tout122,Tout123,Tout124,Tout125,Tout126,Tout127,Tout128,Tout129,Tout130
            ,Tout131,Tout132,Tout133,Tout134,Tout135,Tout136,Tout137,Tout138,Tout139,Tout140
            ,Tout141,Tout142,Tout143,Tout144,Tout145,Tout146,Tout147,Tout148,Tout149,Tout150
            ,Tout151,Tout152,Tout153,Tout154,Tout155,Tout156,Tout157,Tout158,Tout159,Tout160
            ,Tout161,Tout162,Tout163,Tout164,Tout165,Tout166,Tout167,Tout168,Tout169,Tout170
            ,Tout171,Tout172,Tout173,Tout174,Tout175,Tout176,Tout177,Tout178,Tout179,Tout180
            ,Tout181,Tout182,Tout183,Tout184,Tout185,Tout186,Tout187,Tout188,Tout189,Tout190
            ,Tout191,Tout192,Tout193,Tout194,Tout195,Tout196,Tout197,Tout198,Tout199,Tout200
            ,Tout201,Tout202,Tout203,Tout204,Tout205,Tout206,Tout207,Tout208,Tout209,Tout210
            ,Tout211,Tout212,Tout213,Tout214,Tout215,Tout216,Tout217,Tout218,Tout219,Tout220
            ,Tout221,Tout222,Tout223,Tout224,Tout225,Tout226,Tout227,Tout228,Tout229,Tout230
            ,Tout231,Tout232,Tout233,Tout234,Tout235,Tout236,Tout237,Tout238,Tout239,Tout240
            ,Tout241,Tout242,Tout243,Tout244,Tout245,Tout246,Tout247,Tout248,Tout249,Tout250
            ,Tout251,Tout252,Tout253,Tout254,Tout255,Tout256,Tout257,Tout258,Tout259,Tout260
            ,Tout261,Tout262,Tout263,Tout264,Tout265,Tout266,Tout267,Tout268,Tout269,Tout270
            ,Tout271,Tout272,Tout273,Tout274,Tout275,Tout276,Tout277,Tout278,Tout279,Tout280
            ,Tout281,Tout282,Tout283,Tout284,Tout285,Tout286,Tout287,Tout288,Tout289,Tout290
            ,Tout291,Tout292,Tout293,Tout294,Tout295,Tout296,Tout297,Tout298,Tout299,Tout300
            ,Tout301,Tout302,Tout303,Tout304,Tout305,Tout306,Tout307,Tout308,Tout309,Tout310
            ,Tout311,Tout312,Tout313,Tout314,Tout315,Tout316,Tout317,Tout318,Tout319,Tout320
            ,Tout321,Tout322,Tout323,Tout324,Tout325,Tout326,Tout327,Tout328,Tout329,Tout330
            ,Tout331,Tout332,Tout333,Tout334,Tout335,Tout336,Tout337,Tout338,Tout339,Tout340
            ,Tout341,Tout342,Tout343,Tout344,Tout345,Tout346,Tout347,Tout348,Tout349,Tout350
            ,Tout351,Tout352,Tout353,Tout354,Tout355,Tout356,Tout357,Tout358,Tout359,Tout360
            ,Tout361,Tout362,Tout363,Tout364,Tout365,Tout366,Tout367,Tout368,Tout369,Tout370
            ,Tout371,Tout372,Tout373,Tout374,Tout375,Tout376,Tout377,Tout378,Tout379,Tout380
            ,Tout381,Tout382,Tout383,Tout384,Tout385,Tout386,Tout387,Tout388,Tout389,Tout390
            ,Tout391,Tout392,Tout393,Tout394,Tout395,Tout396,Tout397,Tout398,Tout399,Tout400
            ,Tout401,Tout402,Tout403,Tout404,Tout405,Tout406,Tout407,Tout408,Tout409,Tout410
            ,Tout411,Tout412,Tout413,Tout414,Tout415,Tout416,Tout417,Tout418,Tout419,Tout420
            ,Tout421,Tout422,Tout423,Tout424,Tout425,Tout426,Tout427,Tout428,Tout429,Tout430
            ,Tout431,Tout432,Tout433,Tout434,Tout435,Tout436,Tout437,Tout438,Tout439,Tout440
            ,Tout441,Tout442,Tout443,Tout444,Tout445,Tout446,Tout447,Tout448,Tout449,Tout450
            ,Tout451,Tout452,Tout453,Tout454,Tout455,Tout456,Tout457,Tout458,Tout459,Tout460
            ,Tout461,Tout462,Tout463,Tout464,Tout465,Tout466,Tout467,Tout468,Tout469,Tout470
            ,Tout471,Tout472,Tout473,Tout474,Tout475,Tout476,Tout477,Tout478,Tout479,Tout480
            ,Tout481,Tout482,Tout483,Tout484,Tout485,Tout486,Tout487,Tout488,Tout489,Tout490
            ,Tout491,Tout492,Tout493,Tout494,Tout495,Tout496,Tout497,Tout498,Tout499,Tout500
            ,Tout501,Tout502,Tout503,Tout504,Tout505,Tout506,Tout507,Tout508,Tout509,Tout510
            ,Tout511,Tout512,Tout513,Tout514,Tout515,Tout516,Tout517,Tout518,Tout519,Tout520
            ,Tout521,Tout522,Tout523,Tout524,Tout525,Tout526,Tout527,Tout528,Tout529,Tout530
            ,Tout531,Tout532,Tout533,Tout534,Tout535,Tout536,Tout537,Tout538,Tout539,Tout540
            ,Tout541,Tout542,Tout543,Tout544,Tout545,Tout546,Tout547,Tout548,Tout549,Tout550
            ,Tout551,Tout552,Tout553,Tout554,Tout555,Tout556,Tout557,Tout558,Tout559,Tout560
            ,Tout561,Tout562,Tout563,Tout564,Tout565,Tout566,Tout567,Tout568,Tout569,Tout570
            ,Tout571,Tout572,Tout573,Tout574,Tout575,Tout576,Tout577,Tout578,Tout579,Tout580
            ,Tout581,Tout582,Tout583,Tout584,Tout585,Tout586,Tout587,Tout588,Tout589,Tout590
            ,Tout591,Tout592,Tout593,Tout594,Tout595,Tout596,Tout597,Tout598,Tout599,Tout600
            ,Tout601,Tout602,Tout603,Tout604,Tout605,Tout606,Tout607,Tout608,Tout609,Tout610
            ,Tout611,Tout612,Tout613,Tout614,Tout615,Tout616,Tout617,Tout618,Tout619,Tout620
            ,Tout621,Tout622,Tout623,Tout624,Tout625,Tout626,Tout627,Tout628,Tout629,Tout630
            ,Tout631,Tout632,Tout633,Tout634,Tout635,Tout636,Tout637,Tout638,Tout639,Tout640
            ,Tout641,Tout642,Tout643,Tout644,Tout645,Tout646,Tout647,Tout648,Tout649,Tout650
            ,Tout651,Tout652,Tout653,Tout654,Tout655,Tout656,Tout657,Tout658,Tout659,Tout660
            ,Tout661,Tout662,Tout663,Tout664,Tout665,Tout666,Tout667,Tout668,Tout669,Tout670
            ,Tout671,Tout672,Tout673,Tout674,Tout675,Tout676,Tout677,Tout678,Tout679,Tout680
            ,Tout681,Tout682,Tout683,Tout684,Tout685,Tout686,Tout687,Tout688,Tout689,Tout690
            ,Tout691,Tout692,Tout693,Tout694,Tout695,Tout696,Tout697,Tout698,Tout699,Tout700
            ,Tout701,Tout702,Tout703,Tout704,Tout705,Tout706,Tout707,Tout708,Tout709,Tout710
            ,Tout711,Tout712,Tout713,Tout714,Tout715,Tout716,Tout717,Tout718,Tout719,Tout720
            ,Tout721,Tout722,Tout723,Tout724,Tout725,Tout726,Tout727,Tout728,Tout729,Tout730
            ,Tout731,Tout732,Tout733,Tout734,Tout735,Tout736,Tout737,Tout738,Tout739,Tout740
            ,Tout741,Tout742,Tout743,Tout744,Tout745,Tout746,Tout747,Tout748,Tout749,Tout750
            ,Tout751,Tout752,Tout753,Tout754,Tout755,Tout756,Tout757,Tout758,Tout759,Tout760
            ,Tout761,Tout762,Tout763,Tout764,Tout765,Tout766,Tout767,Tout768,Tout769,Tout770
            ,Tout771,Tout772,Tout773,Tout774,Tout775,Tout776,Tout777,Tout778,Tout779,Tout780
            ,Tout781,Tout782,Tout783,Tout784,Tout785,Tout786,Tout787,Tout788,Tout789,Tout790
            ,Tout791,Tout792,Tout793,Tout794,Tout795,Tout796,Tout797,Tout798,Tout799,Tout800
            ,Tout801,Tout802,Tout803,Tout804,Tout805,Tout806,Tout807,Tout808,Tout809,Tout810
            ,Tout811,Tout812,Tout813,Tout814,Tout815,Tout816,Tout817,Tout818,Tout819,Tout820
            ,Tout821,Tout822,Tout823,Tout824,Tout825,Tout826,Tout827,Tout828,Tout829,Tout830
            ,Tout831,Tout832,Tout833,Tout834,Tout835,Tout836,Tout837,Tout838,Tout839,Tout840
            ,Tout841,Tout842,Tout843,Tout844,Tout845,Tout846,Tout847,Tout848,Tout849,Tout850
            ,Tout851,Tout852,Tout853,Tout854,Tout855,Tout856,Tout857,Tout858,Tout859,Tout860
            ,Tout861,Tout862,Tout863,Tout864,Tout865,Tout866,Tout867,Tout868,Tout869,Tout870
            ,Tout871,Tout872,Tout873,Tout874,Tout875,Tout876,Tout877,Tout878,Tout879,Tout880
            ,Tout881,Tout882,Tout883,Tout884,Tout885,Tout886,Tout887,Tout888,Tout889,Tout890
            ,Tout891,Tout892,Tout893,Tout894,Tout895,Tout896,Tout897,Tout898,Tout899,Tout900
            ,Tout901,Tout902,Tout903,Tout904,Tout905,Tout906,Tout907,Tout908,Tout909,Tout910
            ,Tout911,Tout912,Tout913,Tout914,Tout915,Tout916,Tout917,Tout918,Tout919,Tout920
            ,Tout921,Tout922,Tout923,Tout924,Tout925,Tout926,Tout927,Tout928,Tout929,Tout930
            ,Tout931,Tout932,Tout933,Tout934,Tout935,Tout936,Tout937,Tout938,Tout939,Tout940
            ,Tout941,Tout942,Tout943,Tout944,Tout945,Tout946,Tout947,Tout948,Tout949,Tout950
            ,Tout951,Tout952,Tout953,Tout954,Tout955,Tout956,Tout957,Tout958,Tout959,Tout960
            ,Tout961,Tout962,Tout963,Tout964,Tout965,Tout966,Tout967,Tout968,Tout969,Tout970
            ,Tout971,Tout972,Tout973,Tout974,Tout975,Tout976,Tout977,Tout978,Tout979,Tout980
            ,Tout981,Tout982,Tout983,Tout984,Tout985,Tout986>(List<Func<Tin, object>> fs)
        {
            // The null test runs first because reading fs.Count on a null list would throw
            // NullReferenceException instead of the intended argument error. The count must match
            // exactly: a list of 985 or 987 getters is rejected here with ArgumentException, not
            // padded or trimmed. Both checks run eagerly, so a bad list fails at setup before any
            // row has been read. The ArgumentNullException carries no parameter name or message,
            // so a caller sees only the exception type.
            if (null == fs)
                throw new ArgumentNullException();
            else if(fs.Count != 986)
                throw new ArgumentException("Count of functor list is not 986.");
                
             // Every call allocates a new array, so arrays returned for different rows never share
             // storage and can be kept or changed independently. C# evaluates array initializer
             // elements left to right, so getters run in index order, each exactly once per row,
             // and getter k fills slot k. For example, fs[0] fills slot 0 and fs[985] fills the
             // last slot. If any getter throws, the exception leaves this call and no partial
             // array is returned. The getters that already ran for that row keep any side effects
             // they had. The count is not checked again here, so a list shortened after setup
             // makes the first missing index throw ArgumentOutOfRangeException.
             return r => new object[] {
                fs[0](r),fs[1](r),fs[2](r),fs[3](r),fs[4](r),fs[5](r),fs[6](r),fs[7](r),fs[8](r),fs[9](r),fs[10](r),fs[11](r),fs[12](r),fs[13](r),fs[14](r),fs[15](r),fs[16](r),fs[17](r),fs[18](r),fs[19](r),fs[20](r)
               ,fs[21](r),fs[22](r),fs[23](r),fs[24](r),fs[25](r),fs[26](r),fs[27](r),fs[28](r),fs[29](r),fs[30](r),fs[31](r),fs[32](r),fs[33](r),fs[34](r),fs[35](r),fs[36](r),fs[37](r),fs[38](r),fs[39](r),fs[40](r),fs[41](r)
               ,fs[42](r),fs[43](r),fs[44](r),fs[45](r),fs[46](r),fs[47](r),fs[48](r),fs[49](r),fs[50](r),fs[51](r),fs[52](r),fs[53](r),fs[54](r),fs[55](r),fs[56](r),fs[57](r),fs[58](r),fs[59](r),fs[60](r),fs[61](r),fs[62](r)
               ,fs[63](r),fs[64](r),fs[65](r),fs[66](r),fs[67](r),fs[68](r),fs[69](r),fs[70](r),fs[71](r),fs[72](r),fs[73](r),fs[74](r),fs[75](r),fs[76](r),fs[77](r),fs[78](r),fs[79](r),fs[80](r),fs[81](r),fs[82](r),fs[83](r)
               ,fs[84](r),fs[85](r),fs[86](r),fs[87](r),fs[88](r),fs[89](r),fs[90](r),fs[91](r),fs[92](r),fs[93](r),fs[94](r),fs[95](r),fs[96](r),fs[97](r),fs[98](r),fs[99](r),fs[100](r),fs[101](r),fs[102](r),fs[103](r),fs[104](r)
               ,fs[105](r),fs[106](r),fs[107](r),fs[108](r),fs[109](r),fs[110](r),fs[111](r),fs[112](r),fs[113](r),fs[114](r),fs[115](r),fs[116](r),fs[117](r),fs[118](r),fs[119](r),fs[120](r),fs[121](r),fs[122](r),fs[123](r),fs[124](r),fs[125](r)
               ,fs[126](r),fs[127](r),fs[128](r),fs[129](r),fs[130](r),fs[131](r),fs[132](r),fs[133](r),fs[134](r),fs[135](r),fs[136](r),fs[137](r),fs[138](r),fs[139](r),fs[140](r),fs[141](r),fs[142](r),fs[143](r),fs[144](r),fs[145](r),fs[146](r)
               ,fs[147](r),fs[148](r),fs[149](r),fs[150](r),fs[151](r),fs[152](r),fs[153](r),fs[154](r),fs[155](r),fs[156](r),fs[157](r),fs[158](r),fs[159](r),fs[160](r),fs[161](r),fs[162](r),fs[163](r),fs[164](r),fs[165](r),fs[166](r),fs[167](r)
               ,fs[168](r),fs[169](r),fs[170](r),fs[171](r),fs[172](r),fs[173](r),fs[174](r),fs[175](r),fs[176](r),fs[177](r),fs[178](r),fs[179](r),fs[180](r),fs[181](r),fs[182](r),fs[183](r),fs[184](r),fs[185](r),fs[186](r),fs[187](r),fs[188](r)
               ,fs[189](r),fs[190](r),fs[191](r),fs[192](r),fs[193](r),fs[194](r),fs[195](r),fs[196](r),fs[197](r),fs[198](r),fs[199](r),fs[200](r),fs[201](r),fs[202](r),fs[203](r),fs[204](r),fs[205](r),fs[206](r),fs[207](r),fs[208](r),fs[209](r)
               ,fs[210](r),fs[211](r),fs[212](r),fs[213](r),fs[214](r),fs[215](r),fs[216](r),fs[217](r),fs[218](r),fs[219](r),fs[220](r),fs[221](r),fs[222](r),fs[223](r),fs[224](r),fs[225](r),fs[226](r),fs[227](r),fs[228](r),fs[229](r),fs[230](r)
               ,fs[231](r),fs[232](r),fs[233](r),fs[234](r),fs[235](r),fs[236](r),fs[237](r),fs[238](r),fs[239](r),fs[240](r),fs[241](r),fs[242](r),fs[243](r),fs[244](r),fs[245](r),fs[246](r),fs[247](r),fs[248](r),fs[249](r),fs[250](r),fs[251](r)
               ,fs[252](r),fs[253](r),fs[254](r),fs[255](r),fs[256](r),fs[257](r),fs[258](r),fs[259](r),fs[260](r),fs[261](r),fs[262](r),fs[263](r),fs[264](r),fs[265](r),fs[266](r),fs[267](r),fs[268](r),fs[269](r),fs[270](r),fs[271](r),fs[272](r)
               ,fs[273](r),fs[274](r),fs[275](r),fs[276](r),fs[277](r),fs[278](r),fs[279](r),fs[280](r),fs[281](r),fs[282](r),fs[283](r),fs[284](r),fs[285](r),fs[286](r),fs[287](r),fs[288](r),fs[289](r),fs[290](r),fs[291](r),fs[292](r),fs[293](r)
               ,fs[294](r),fs[295](r),fs[296](r),fs[297](r),fs[298](r),fs[299](r),fs[300](r),fs[301](r),fs[302](r),fs[303](r),fs[304](r),fs[305](r),fs[306](r),fs[307](r),fs[308](r),fs[309](r),fs[310](r),fs[311](r),fs[312](r),fs[313](r),fs[314](r)
               ,fs[315](r),fs[316](r),fs[317](r),fs[318](r),fs[319](r),fs[320](r),fs[321](r),fs[322](r),fs[323](r),fs[324](r),fs[325](r),fs[326](r),fs[327](r),fs[328](r),fs[329](r),fs[330](r),fs[331](r),fs[332](r),fs[333](r),fs[334](r),fs[335](r)
               ,fs[336](r),fs[337](r),fs[338](r),fs[339](r),fs[340](r),fs[341](r),fs[342](r),fs[343](r),fs[344](r),fs[345](r),fs[346](r),fs[347](r),fs[348](r),fs[349](r),fs[350](r),fs[351](r),fs[352](r),fs[353](r),fs[354](r),fs[355](r),fs[356](r)
               ,fs[357](r),fs[358](r),fs[359](r),fs[360](r),fs[361](r),fs[362](r),fs[363](r),fs[364](r),fs[365](r),fs[366](r),fs[367](r),fs[368](r),fs[369](r),fs[370](r),fs[371](r),fs[372](r),fs[373](r),fs[374](r),fs[375](r),fs[376](r),fs[377](r)
               ,fs[378](r),fs[379](r),fs[380](r),fs[381](r),fs[382](r),fs[383](r),fs[384](r),fs[385](r),fs[386](r),fs[387](r),fs[388](r),fs[389](r),fs[390](r),fs[391](r),fs[392](r),fs[393](r),fs[394](r),fs[395](r),fs[396](r),fs[397](r),fs[398](r)
               ,fs[399](r),fs[400](r),fs[401](r),fs[402](r),fs[403](r),fs[404](r),fs[405](r),fs[406](r),fs[407](r),fs[408](r),fs[409](r),fs[410](r),fs[411](r),fs[412](r),fs[413](r),fs[414](r),fs[415](r),fs[416](r),fs[417](r),fs[418](r),fs[419](r)
               ,fs[420](r),fs[421](r),fs[422](r),fs[423](r),fs[424](r),fs[425](r),fs[426](r),fs[427](r),fs[428](r),fs[429](r),fs[430](r),fs[431](r),fs[432](r),fs[433](r),fs[434](r),fs[435](r),fs[436](r),fs[437](r),fs[438](r),fs[439](r),fs[440](r)
               ,fs[441](r),fs[442](r),fs[443](r),fs[444](r),fs[445](r),fs[446](r),fs[447](r),fs[448](r),fs[449](r),fs[450](r),fs[451](r),fs[452](r),fs[453](r),fs[454](r),fs[455](r),fs[456](r),fs[457](r),fs[458](r),fs[459](r),fs[460](r),fs[461](r)
               ,fs[462](r),fs[463](r),fs[464](r),fs[465](r),fs[466](r),fs[467](r),fs[468](r),fs[469](r),fs[470](r),fs[471](r),fs[472](r),fs[473](r),fs[474](r),fs[475](r),fs[476](r),fs[477](r),fs[478](r),fs[479](r),fs[480](r),fs[481](r),fs[482](r)
               ,fs[483](r),fs[484](r),fs[485](r),fs[486](r),fs[487](r),fs[488](r),fs[489](r),fs[490](r),fs[491](r),fs[492](r),fs[493](r),fs[494](r),fs[495](r),fs[496](r),fs[497](r),fs[498](r),fs[499](r),fs[500](r),fs[501](r),fs[502](r),fs[503](r)
               ,fs[504](r),fs[505](r),fs[506](r),fs[507](r),fs[508](r),fs[509](r),fs[510](r),fs[511](r),fs[512](r),fs[513](r),fs[514](r),fs[515](r),fs[516](r),fs[517](r),fs[518](r),fs[519](r),fs[520](r),fs[521](r),fs[522](r),fs[523](r),fs[524](r)
               ,fs[525](r),fs[526](r),fs[527](r),fs[528](r),fs[529](r),fs[530](r),fs[531](r),fs[532](r),fs[533](r),fs[534](r),fs[535](r),fs[536](r),fs[537](r),fs[538](r),fs[539](r),fs[540](r),fs[541](r),fs[542](r),fs[543](r),fs[544](r),fs[545](r)
               ,fs[546](r),fs[547](r),fs[548](r),fs[549](r),fs[550](r),fs[551](r),fs[552](r),fs[553](r),fs[554](r),fs[555](r),fs[556](r),fs[557](r),fs[558](r),fs[559](r),fs[560](r),fs[561](r),fs[562](r),fs[563](r),fs[564](r),fs[565](r),fs[566](r)
               ,fs[567](r),fs[568](r),fs[569](r),fs[570](r),fs[571](r),fs[572](r),fs[573](r),fs[574](r),fs[575](r),fs[576](r),fs[577](r),fs[578](r),fs[579](r),fs[580](r),fs[581](r),fs[582](r),fs[583](r),fs[584](r),fs[585](r),fs[586](r),fs[587](r)
               ,fs[588](r),fs[589](r),fs[590](r),fs[591](r),fs[592](r),fs[593](r),fs[594](r),fs[595](r),fs[596](r),fs[597](r),fs[598](r),fs[599](r),fs[600](r),fs[601](r),fs[602](r),fs[603](r),fs[604](r),fs[605](r),fs[606](r),fs[607](r),fs[608](r)
               ,fs[609](r),fs[610](r),fs[611](r),fs[612](r),fs[613](r),fs[614](r),fs[615](r),fs[616](r),fs[617](r),fs[618](r),fs[619](r),fs[620](r),fs[621](r),fs[622](r),fs[623](r),fs[624](r),fs[625](r),fs[626](r),fs[627](r),fs[628](r),fs[629](r)
               ,fs[630](r),fs[631](r),fs[632](r),fs[633](r),fs[634](r),fs[635](r),fs[636](r),fs[637](r),fs[638](r),fs[639](r),fs[640](r),fs[641](r),fs[642](r),fs[643](r),fs[644](r),fs[645](r),fs[646](r),fs[647](r),fs[648](r),fs[649](r),fs[650](r)
               ,fs[651](r),fs[652](r),fs[653](r),fs[654](r),fs[655](r),fs[656](r),fs[657](r),fs[658](r),fs[659](r),fs[660](r),fs[661](r),fs[662](r),fs[663](r),fs[664](r),fs[665](r),fs[666](r),fs[667](r),fs[668](r),fs[669](r),fs[670](r),fs[671](r)
               ,fs[672](r),fs[673](r),fs[674](r),fs[675](r),fs[676](r),fs[677](r),fs[678](r),fs[679](r),fs[680](r),fs[681](r),fs[682](r),fs[683](r),fs[684](r),fs[685](r),fs[686](r),fs[687](r),fs[688](r),fs[689](r),fs[690](r),fs[691](r),fs[692](r)
               ,fs[693](r),fs[694](r),fs[695](r),fs[696](r),fs[697](r),fs[698](r),fs[699](r),fs[700](r),fs[701](r),fs[702](r),fs[703](r),fs[704](r),fs[705](r),fs[706](r),fs[707](r),fs[708](r),fs[709](r),fs[710](r),fs[711](r),fs[712](r),fs[713](r)
               ,fs[714](r),fs[715](r),fs[716](r),fs[717](r),fs[718](r),fs[719](r),fs[720](r),fs[721](r),fs[722](r),fs[723](r),fs[724](r),fs[725](r),fs[726](r),fs[727](r),fs[728](r),fs[729](r),fs[730](r),fs[731](r),fs[732](r),fs[733](r),fs[734](r)
               ,fs[735](r),fs[736](r),fs[737](r),fs[738](r),fs[739](r),fs[740](r),fs[741](r),fs[742](r),fs[743](r),fs[744](r),fs[745](r),fs[746](r),fs[747](r),fs[748](r),fs[749](r),fs[750](r),fs[751](r),fs[752](r),fs[753](r),fs[754](r),fs[755](r)
               ,fs[756](r),fs[757](r),fs[758](r),fs[759](r),fs[760](r),fs[761](r),fs[762](r),fs[763](r),fs[764](r),fs[765](r),fs[766](r),fs[767](r),fs[768](r),fs[769](r),fs[770](r),fs[771](r),fs[772](r),fs[773](r),fs[774](r),fs[775](r),fs[776](r)
               ,fs[777](r),fs[778](r),fs[779](r),fs[780](r),fs[781](r),fs[782](r),fs[783](r),fs[784](r),fs[785](r),fs[786](r),fs[787](r),fs[788](r),fs[789](r),fs[790](r),fs[791](r),fs[792](r),fs[793](r),fs[794](r),fs[795](r),fs[796](r),fs[797](r)
               ,fs[798](r),fs[799](r),fs[800](r),fs[801](r),fs[802](r),fs[803](r),fs[804](r),fs[805](r),fs[806](r),fs[807](r),fs[808](r),fs[809](r),fs[810](r),fs[811](r),fs[812](r),fs[813](r),fs[814](r),fs[815](r),fs[816](r),fs[817](r),fs[818](r)
               ,fs[819](r),fs[820](r),fs[821](r),fs[822](r),fs[823](r),fs[824](r),fs[825](r),fs[826](r),fs[827](r),fs[828](r),fs[829](r),fs[830](r),fs[831](r),fs[832](r),fs[833](r),fs[834](r),fs[835](r),fs[836](r),fs[837](r),fs[838](r),fs[839](r)
               ,fs[840](r),fs[841](r),fs[842](r),fs[843](r),fs[844](r),fs[845](r),fs[846](r),fs[847](r),fs[848](r),fs[849](r),fs[850](r),fs[851](r),fs[852](r),fs[853](r),fs[854](r),fs[855](r),fs[856](r),fs[857](r),fs[858](r),fs[859](r),fs[860](r)
               ,fs[861](r),fs[862](r),fs[863](r),fs[864](r),fs[865](r),fs[866](r),fs[867](r),fs[868](r),fs[869](r),fs[870](r),fs[871](r),fs[872](r),fs[873](r),fs[874](r),fs[875](r),fs[876](r),fs[877](r),fs[878](r),fs[879](r),fs[880](r),fs[881](r)
               ,fs[882](r),fs[883](r),fs[884](r),fs[885](r),fs[886](r),fs[887](r),fs[888](r),fs[889](r),fs[890](r),fs[891](r),fs[892](r),fs[893](r),fs[894](r),fs[895](r),fs[896](r),fs[897](r),fs[898](r),fs[899](r),fs[900](r),fs[901](r),fs[902](r)
               ,fs[903](r),fs[904](r),fs[905](r),fs[906](r),fs[907](r),fs[908](r),fs[909](r),fs[910](r),fs[911](r),fs[912](r),fs[913](r),fs[914](r),fs[915](r),fs[916](r),fs[917](r),fs[918](r),fs[919](r),fs[920](r),fs[921](r),fs[922](r),fs[923](r)
               ,fs[924](r),fs[925](r),fs[926](r),fs[927](r),fs[928](r),fs[929](r),fs[930](r),fs[931](r),fs[932](r),fs[933](r),fs[934](r),fs[935](r),fs[936](r),fs[937](r),fs[938](r),fs[939](r),fs[940](r),fs[941](r),fs[942](r),fs[943](r),fs[944](r)
               ,fs[945](r),fs[946](r),fs[947](r),fs[948](r),fs[949](r),fs[950](r),fs[951](r),fs[952](r),fs[953](r),fs[954](r),fs[955](r),fs[956](r),fs[957](r),fs[958](r),fs[959](r),fs[960](r),fs[961](r),fs[962](r),fs[963](r),fs[964](r),fs[965](r)
               ,fs[966](r),fs[967](r),fs[968](r),fs[969](r),fs[970](r),fs[971](r),fs[972](r),fs[973](r),fs[974](r),fs[975](r),fs[976](r),fs[977](r),fs[978](r),fs[979](r),fs[980](r),fs[981](r),fs[982](r),fs[983](r),fs[984](r),fs[985](r)
            };
        }
    }
}
