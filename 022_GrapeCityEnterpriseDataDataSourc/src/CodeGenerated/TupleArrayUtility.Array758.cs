/*
 * Turns a list of rows into a jagged object array in which each inner array holds 758 values, one
 * per column, read from the row by caller-supplied selectors. The selectors are first copied into
 * a list, which enumerates the caller's sequence once and fixes their order. A single lambda built
 * on that list reads every column of one row by fixed index. A loop then applies that lambda to
 * each row in list order. The only ordering rule is that selector i yields column i, since a
 * selector's position in the sequence becomes its position in every inner array.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 将T类型的集合转换为具有MaxParamCount个类型的数组的集合，
        /// 只为复合主键和缺省查询条件服务，
        /// 生成的代码需要在调用该方法时传入keys（lambda表达式数组），
        /// 在生成的代码中已经设置keys的MaxParamCount数目的值。
        /// </summary>
        /// <typeparam name="Tin">一个rows行</typeparam>
        /// <param name="rows">要匹配条件的所有行</param>
        /// <param name="keys">每列一个取值lambda，顺序即列序</param>
        public static object[][] ToObjectArray<Tin>(List<Tin> rows, IEnumerable<Func<Tin, object>> keys)
        {
            // 根据每个mapKeys得到一个object，由object[]组成的object[]来返回
            var mapKeys = new List<Func<Tin, object>>(keys);

            // Builds one row's values by calling selectors 0 through 757 by fixed index, so every
            // inner array has 758 slots whatever mapKeys.Count is. Array initializer elements are
            // evaluated left to right, so for a given row the selectors run in column order, and
            // side effects or exceptions occur in that order. If fewer than 758 selectors were
            // passed, the List indexer throws ArgumentOutOfRangeException at the first missing
            // index, but only once the lambda runs on a row. Selectors past index 757 are never
            // called, and value-type results arrive boxed as object.
            Func<Tin, object[]> toObjects = (r) => new object[]
            {
               mapKeys[0].Invoke(r),mapKeys[1].Invoke(r),mapKeys[2].Invoke(r),mapKeys[3].Invoke(r),mapKeys[4].Invoke(r),mapKeys[5].Invoke(r),mapKeys[6].Invoke(r),mapKeys[7].Invoke(r),mapKeys[8].Invoke(r),mapKeys[9].Invoke(r),
               mapKeys[10].Invoke(r),mapKeys[11].Invoke(r),mapKeys[12].Invoke(r),mapKeys[13].Invoke(r),mapKeys[14].Invoke(r),mapKeys[15].Invoke(r),mapKeys[16].Invoke(r),mapKeys[17].Invoke(r),mapKeys[18].Invoke(r),mapKeys[19].Invoke(r),
               mapKeys[20].Invoke(r),mapKeys[21].Invoke(r),mapKeys[22].Invoke(r),mapKeys[23].Invoke(r),mapKeys[24].Invoke(r),mapKeys[25].Invoke(r),mapKeys[26].Invoke(r),mapKeys[27].Invoke(r),mapKeys[28].Invoke(r),mapKeys[29].Invoke(r),
               mapKeys[30].Invoke(r),mapKeys[31].Invoke(r),mapKeys[32].Invoke(r),mapKeys[33].Invoke(r),mapKeys[34].Invoke(r),mapKeys[35].Invoke(r),mapKeys[36].Invoke(r),mapKeys[37].Invoke(r),mapKeys[38].Invoke(r),mapKeys[39].Invoke(r),
               mapKeys[40].Invoke(r),mapKeys[41].Invoke(r),mapKeys[42].Invoke(r),mapKeys[43].Invoke(r),mapKeys[44].Invoke(r),mapKeys[45].Invoke(r),mapKeys[46].Invoke(r),mapKeys[47].Invoke(r),mapKeys[48].Invoke(r),mapKeys[49].Invoke(r),
               mapKeys[50].Invoke(r),mapKeys[51].Invoke(r),mapKeys[52].Invoke(r),mapKeys[53].Invoke(r),mapKeys[54].Invoke(r),mapKeys[55].Invoke(r),mapKeys[56].Invoke(r),mapKeys[57].Invoke(r),mapKeys[58].Invoke(r),mapKeys[59].Invoke(r),
               mapKeys[60].Invoke(r),mapKeys[61].Invoke(r),mapKeys[62].Invoke(r),mapKeys[63].Invoke(r),mapKeys[64].Invoke(r),mapKeys[65].Invoke(r),mapKeys[66].Invoke(r),mapKeys[67].Invoke(r),mapKeys[68].Invoke(r),mapKeys[69].Invoke(r),
               mapKeys[70].Invoke(r),mapKeys[71].Invoke(r),mapKeys[72].Invoke(r),mapKeys[73].Invoke(r),mapKeys[74].Invoke(r),mapKeys[75].Invoke(r),mapKeys[76].Invoke(r),mapKeys[77].Invoke(r),mapKeys[78].Invoke(r),mapKeys[79].Invoke(r),
               mapKeys[80].Invoke(r),mapKeys[81].Invoke(r),mapKeys[82].Invoke(r),mapKeys[83].Invoke(r),mapKeys[84].Invoke(r),mapKeys[85].Invoke(r),mapKeys[86].Invoke(r),mapKeys[87].Invoke(r),mapKeys[88].Invoke(r),mapKeys[89].Invoke(r),
               mapKeys[90].Invoke(r),mapKeys[91].Invoke(r),mapKeys[92].Invoke(r),mapKeys[93].Invoke(r),mapKeys[94].Invoke(r),mapKeys[95].Invoke(r),mapKeys[96].Invoke(r),mapKeys[97].Invoke(r),mapKeys[98].Invoke(r),mapKeys[99].Invoke(r),
               mapKeys[100].Invoke(r),mapKeys[101].Invoke(r),mapKeys[102].Invoke(r),mapKeys[103].Invoke(r),mapKeys[104].Invoke(r),mapKeys[105].Invoke(r),mapKeys[106].Invoke(r),mapKeys[107].Invoke(r),mapKeys[108].Invoke(r),mapKeys[109].Invoke(r),
               mapKeys[110].Invoke(r),mapKeys[111].Invoke(r),mapKeys[112].Invoke(r),mapKeys[113].Invoke(r),mapKeys[114].Invoke(r),mapKeys[115].Invoke(r),mapKeys[116].Invoke(r),mapKeys[117].Invoke(r),mapKeys[118].Invoke(r),mapKeys[119].Invoke(r),
               mapKeys[120].Invoke(r),mapKeys[121].Invoke(r),mapKeys[122].Invoke(r),mapKeys[123].Invoke(r),mapKeys[124].Invoke(r),mapKeys[125].Invoke(r),mapKeys[126].Invoke(r),mapKeys[127].Invoke(r),mapKeys[128].Invoke(r),mapKeys[129].Invoke(r),
               mapKeys[130].Invoke(r),mapKeys[131].Invoke(r),mapKeys[132].Invoke(r),mapKeys[133].Invoke(r),mapKeys[134].Invoke(r),mapKeys[135].Invoke(r),mapKeys[136].Invoke(r),mapKeys[137].Invoke(r),mapKeys[138].Invoke(r),mapKeys[139].Invoke(r),
               mapKeys[140].Invoke(r),mapKeys[141].Invoke(r),mapKeys[142].Invoke(r),mapKeys[143].Invoke(r),mapKeys[144].Invoke(r),mapKeys[145].Invoke(r),mapKeys[146].Invoke(r),mapKeys[147].Invoke(r),mapKeys[148].Invoke(r),mapKeys[149].Invoke(r),
               mapKeys[150].Invoke(r),mapKeys[151].Invoke(r),mapKeys[152].Invoke(r),mapKeys[153].Invoke(r),mapKeys[154].Invoke(r),mapKeys[155].Invoke(r),mapKeys[156].Invoke(r),mapKeys[157].Invoke(r),mapKeys[158].Invoke(r),mapKeys[159].Invoke(r),
               mapKeys[160].Invoke(r),mapKeys[161].Invoke(r),mapKeys[162].Invoke(r),mapKeys[163].Invoke(r),mapKeys[164].Invoke(r),mapKeys[165].Invoke(r),mapKeys[166].Invoke(r),mapKeys[167].Invoke(r),mapKeys[168].Invoke(r),mapKeys[169].Invoke(r),
               mapKeys[170].Invoke(r),mapKeys[171].Invoke(r),mapKeys[172].Invoke(r),mapKeys[173].Invoke(r),mapKeys[174].Invoke(r),mapKeys[175].Invoke(r),mapKeys[176].Invoke(r),mapKeys[177].Invoke(r),mapKeys[178].Invoke(r),mapKeys[179].Invoke(r),
               mapKeys[180].Invoke(r),mapKeys[181].Invoke(r),mapKeys[182].Invoke(r),mapKeys[183].Invoke(r),mapKeys[184].Invoke(r),mapKeys[185].Invoke(r),mapKeys[186].Invoke(r),mapKeys[187].Invoke(r),mapKeys[188].Invoke(r),mapKeys[189].Invoke(r),
               mapKeys[190].Invoke(r),mapKeys[191].Invoke(r),mapKeys[192].Invoke(r),mapKeys[193].Invoke(r),mapKeys[194].Invoke(r),mapKeys[195].Invoke(r),mapKeys[196].Invoke(r),mapKeys[197].Invoke(r),mapKeys[198].Invoke(r),mapKeys[199].Invoke(r),
               mapKeys[200].Invoke(r),mapKeys[201].Invoke(r),mapKeys[202].Invoke(r),mapKeys[203].Invoke(r),mapKeys[204].Invoke(r),mapKeys[205].Invoke(r),mapKeys[206].Invoke(r),mapKeys[207].Invoke(r),mapKeys[208].Invoke(r),mapKeys[209].Invoke(r),
               mapKeys[210].Invoke(r),mapKeys[211].Invoke(r),mapKeys[212].Invoke(r),mapKeys[213].Invoke(r),mapKeys[214].Invoke(r),mapKeys[215].Invoke(r),mapKeys[216].Invoke(r),mapKeys[217].Invoke(r),mapKeys[218].Invoke(r),mapKeys[219].Invoke(r),
               mapKeys[220].Invoke(r),mapKeys[221].Invoke(r),mapKeys[222].Invoke(r),mapKeys[223].Invoke(r),mapKeys[224].Invoke(r),mapKeys[225].Invoke(r),mapKeys[226].Invoke(r),mapKeys[227].Invoke(r),mapKeys[228].Invoke(r),mapKeys[229].Invoke(r),
               mapKeys[230].Invoke(r),mapKeys[231].Invoke(r),mapKeys[232].Invoke(r),mapKeys[233].Invoke(r),mapKeys[234].Invoke(r),mapKeys[235].Invoke(r),mapKeys[236].Invoke(r),mapKeys[237].Invoke(r),mapKeys[238].Invoke(r),mapKeys[239].Invoke(r),
               mapKeys[240].Invoke(r),mapKeys[241].Invoke(r),mapKeys[242].Invoke(r),mapKeys[243].Invoke(r),mapKeys[244].Invoke(r),mapKeys[245].Invoke(r),mapKeys[246].Invoke(r),mapKeys[247].Invoke(r),mapKeys[248].Invoke(r),mapKeys[249].Invoke(r),
               mapKeys[250].Invoke(r),mapKeys[251].Invoke(r),mapKeys[252].Invoke(r),mapKeys[253].Invoke(r),mapKeys[254].Invoke(r),mapKeys[255].Invoke(r),mapKeys[256].Invoke(r),mapKeys[257].Invoke(r),mapKeys[258].Invoke(r),mapKeys[259].Invoke(r),
               mapKeys[260].Invoke(r),mapKeys[261].Invoke(r),mapKeys[262].Invoke(r),mapKeys[263].Invoke(r),mapKeys[264].Invoke(r),mapKeys[265].Invoke(r),mapKeys[266].Invoke(r),mapKeys[267].Invoke(r),mapKeys[268].Invoke(r),mapKeys[269].Invoke(r),
               mapKeys[270].Invoke(r),mapKeys[271].Invoke(r),mapKeys[272].Invoke(r),mapKeys[273].Invoke(r),mapKeys[274].Invoke(r),mapKeys[275].Invoke(r),mapKeys[276].Invoke(r),mapKeys[277].Invoke(r),mapKeys[278].Invoke(r),mapKeys[279].Invoke(r),
               mapKeys[280].Invoke(r),mapKeys[281].Invoke(r),mapKeys[282].Invoke(r),mapKeys[283].Invoke(r),mapKeys[284].Invoke(r),mapKeys[285].Invoke(r),mapKeys[286].Invoke(r),mapKeys[287].Invoke(r),mapKeys[288].Invoke(r),mapKeys[289].Invoke(r),
               mapKeys[290].Invoke(r),mapKeys[291].Invoke(r),mapKeys[292].Invoke(r),mapKeys[293].Invoke(r),mapKeys[294].Invoke(r),mapKeys[295].Invoke(r),mapKeys[296].Invoke(r),mapKeys[297].Invoke(r),mapKeys[298].Invoke(r),mapKeys[299].Invoke(r),
               mapKeys[300].Invoke(r),mapKeys[301].Invoke(r),mapKeys[302].Invoke(r),mapKeys[303].Invoke(r),mapKeys[304].Invoke(r),mapKeys[305].Invoke(r),mapKeys[306].Invoke(r),mapKeys[307].Invoke(r),mapKeys[308].Invoke(r),mapKeys[309].Invoke(r),
               mapKeys[310].Invoke(r),mapKeys[311].Invoke(r),mapKeys[312].Invoke(r),mapKeys[313].Invoke(r),mapKeys[314].Invoke(r),mapKeys[315].Invoke(r),mapKeys[316].Invoke(r),mapKeys[317].Invoke(r),mapKeys[318].Invoke(r),mapKeys[319].Invoke(r),
               mapKeys[320].Invoke(r),mapKeys[321].Invoke(r),mapKeys[322].Invoke(r),mapKeys[323].Invoke(r),mapKeys[324].Invoke(r),mapKeys[325].Invoke(r),mapKeys[326].Invoke(r),mapKeys[327].Invoke(r),mapKeys[328].Invoke(r),mapKeys[329].Invoke(r),
               mapKeys[330].Invoke(r),mapKeys[331].Invoke(r),mapKeys[332].Invoke(r),mapKeys[333].Invoke(r),mapKeys[334].Invoke(r),mapKeys[335].Invoke(r),mapKeys[336].Invoke(r),mapKeys[337].Invoke(r),mapKeys[338].Invoke(r),mapKeys[339].Invoke(r),
               mapKeys[340].Invoke(r),mapKeys[341].Invoke(r),mapKeys[342].Invoke(r),mapKeys[343].Invoke(r),mapKeys[344].Invoke(r),mapKeys[345].Invoke(r),mapKeys[346].Invoke(r),mapKeys[347].Invoke(r),mapKeys[348].Invoke(r),mapKeys[349].Invoke(r),
               mapKeys[350].Invoke(r),mapKeys[351].Invoke(r),mapKeys[352].Invoke(r),mapKeys[353].Invoke(r),mapKeys[354].Invoke(r),mapKeys[355].Invoke(r),mapKeys[356].Invoke(r),mapKeys[357].Invoke(r),mapKeys[358].Invoke(r),mapKeys[359].Invoke(r),
               mapKeys[360].Invoke(r),mapKeys[361].Invoke(r),mapKeys[362].Invoke(r),mapKeys[363].Invoke(r),mapKeys[364].Invoke(r),mapKeys[365].Invoke(r),mapKeys[366].Invoke(r),mapKeys[367].Invoke(r),mapKeys[368].Invoke(r),mapKeys[369].Invoke(r),
               mapKeys[370].Invoke(r),mapKeys[371].Invoke(r),mapKeys[372].Invoke(r),mapKeys[373].Invoke(r),mapKeys[374].Invoke(r),mapKeys[375].Invoke(r),mapKeys[376].Invoke(r),mapKeys[377].Invoke(r),mapKeys[378].Invoke(r),mapKeys[379].Invoke(r),
               mapKeys[380].Invoke(r),mapKeys[381].Invoke(r),mapKeys[382].Invoke(r),mapKeys[383].Invoke(r),mapKeys[384].Invoke(r),mapKeys[385].Invoke(r),mapKeys[386].Invoke(r),mapKeys[387].Invoke(r),mapKeys[388].Invoke(r),mapKeys[389].Invoke(r),
               mapKeys[390].Invoke(r),mapKeys[391].Invoke(r),mapKeys[392].Invoke(r),mapKeys[393].Invoke(r),mapKeys[394].Invoke(r),mapKeys[395].Invoke(r),mapKeys[396].Invoke(r),mapKeys[397].Invoke(r),mapKeys[398].Invoke(r),mapKeys[399].Invoke(r),
               mapKeys[400].Invoke(r),mapKeys[401].Invoke(r),mapKeys[402].Invoke(r),mapKeys[403].Invoke(r),mapKeys[404].Invoke(r),mapKeys[405].Invoke(r),mapKeys[406].Invoke(r),mapKeys[407].Invoke(r),mapKeys[408].Invoke(r),mapKeys[409].Invoke(r),
               mapKeys[410].Invoke(r),mapKeys[411].Invoke(r),mapKeys[412].Invoke(r),mapKeys[413].Invoke(r),mapKeys[414].Invoke(r),mapKeys[415].Invoke(r),mapKeys[416].Invoke(r),mapKeys[417].Invoke(r),mapKeys[418].Invoke(r),mapKeys[419].Invoke(r),
               mapKeys[420].Invoke(r),mapKeys[421].Invoke(r),mapKeys[422].Invoke(r),mapKeys[423].Invoke(r),mapKeys[424].Invoke(r),mapKeys[425].Invoke(r),mapKeys[426].Invoke(r),mapKeys[427].Invoke(r),mapKeys[428].Invoke(r),mapKeys[429].Invoke(r),
               mapKeys[430].Invoke(r),mapKeys[431].Invoke(r),mapKeys[432].Invoke(r),mapKeys[433].Invoke(r),mapKeys[434].Invoke(r),mapKeys[435].Invoke(r),mapKeys[436].Invoke(r),mapKeys[437].Invoke(r),mapKeys[438].Invoke(r),mapKeys[439].Invoke(r),
               mapKeys[440].Invoke(r),mapKeys[441].Invoke(r),mapKeys[442].Invoke(r),mapKeys[443].Invoke(r),mapKeys[444].Invoke(r),mapKeys[445].Invoke(r),mapKeys[446].Invoke(r),mapKeys[447].Invoke(r),mapKeys[448].Invoke(r),mapKeys[449].Invoke(r),
               mapKeys[450].Invoke(r),mapKeys[451].Invoke(r),mapKeys[452].Invoke(r),mapKeys[453].Invoke(r),mapKeys[454].Invoke(r),mapKeys[455].Invoke(r),mapKeys[456].Invoke(r),mapKeys[457].Invoke(r),mapKeys[458].Invoke(r),mapKeys[459].Invoke(r),
               mapKeys[460].Invoke(r),mapKeys[461].Invoke(r),mapKeys[462].Invoke(r),mapKeys[463].Invoke(r),mapKeys[464].Invoke(r),mapKeys[465].Invoke(r),mapKeys[466].Invoke(r),mapKeys[467].Invoke(r),mapKeys[468].Invoke(r),mapKeys[469].Invoke(r),
               mapKeys[470].Invoke(r),mapKeys[471].Invoke(r),mapKeys[472].Invoke(r),mapKeys[473].Invoke(r),mapKeys[474].Invoke(r),mapKeys[475].Invoke(r),mapKeys[476].Invoke(r),mapKeys[477].Invoke(r),mapKeys[478].Invoke(r),mapKeys[479].Invoke(r),
               mapKeys[480].Invoke(r),mapKeys[481].Invoke(r),mapKeys[482].Invoke(r),mapKeys[483].Invoke(r),mapKeys[484].Invoke(r),mapKeys[485].Invoke(r),mapKeys[486].Invoke(r),mapKeys[487].Invoke(r),mapKeys[488].Invoke(r),mapKeys[489].Invoke(r),
               mapKeys[490].Invoke(r),mapKeys[491].Invoke(r),mapKeys[492].Invoke(r),mapKeys[493].Invoke(r),mapKeys[494].Invoke(r),mapKeys[495].Invoke(r),mapKeys[496].Invoke(r),mapKeys[497].Invoke(r),mapKeys[498].Invoke(r),mapKeys[499].Invoke(r),
               mapKeys[500].Invoke(r),mapKeys[501].Invoke(r),mapKeys[502].Invoke(r),mapKeys[503].Invoke(r),mapKeys[504].Invoke(r),mapKeys[505].Invoke(r),mapKeys[506].Invoke(r),mapKeys[507].Invoke(r),mapKeys[508].Invoke(r),mapKeys[509].Invoke(r),
               mapKeys[510].Invoke(r),mapKeys[511].Invoke(r),mapKeys[512].Invoke(r),mapKeys[513].Invoke(r),mapKeys[514].Invoke(r),mapKeys[515].Invoke(r),mapKeys[516].Invoke(r),mapKeys[517].Invoke(r),mapKeys[518].Invoke(r),mapKeys[519].Invoke(r),
               mapKeys[520].Invoke(r),mapKeys[521].Invoke(r),mapKeys[522].Invoke(r),mapKeys[523].Invoke(r),mapKeys[524].Invoke(r),mapKeys[525].Invoke(r),mapKeys[526].Invoke(r),mapKeys[527].Invoke(r),mapKeys[528].Invoke(r),mapKeys[529].Invoke(r),
               mapKeys[530].Invoke(r),mapKeys[531].Invoke(r),mapKeys[532].Invoke(r),mapKeys[533].Invoke(r),mapKeys[534].Invoke(r),mapKeys[535].Invoke(r),mapKeys[536].Invoke(r),mapKeys[537].Invoke(r),mapKeys[538].Invoke(r),mapKeys[539].Invoke(r),
               mapKeys[540].Invoke(r),mapKeys[541].Invoke(r),mapKeys[542].Invoke(r),mapKeys[543].Invoke(r),mapKeys[544].Invoke(r),mapKeys[545].Invoke(r),mapKeys[546].Invoke(r),mapKeys[547].Invoke(r),mapKeys[548].Invoke(r),mapKeys[549].Invoke(r),
               mapKeys[550].Invoke(r),mapKeys[551].Invoke(r),mapKeys[552].Invoke(r),mapKeys[553].Invoke(r),mapKeys[554].Invoke(r),mapKeys[555].Invoke(r),mapKeys[556].Invoke(r),mapKeys[557].Invoke(r),mapKeys[558].Invoke(r),mapKeys[559].Invoke(r),
               mapKeys[560].Invoke(r),mapKeys[561].Invoke(r),mapKeys[562].Invoke(r),mapKeys[563].Invoke(r),mapKeys[564].Invoke(r),mapKeys[565].Invoke(r),mapKeys[566].Invoke(r),mapKeys[567].Invoke(r),mapKeys[568].Invoke(r),mapKeys[569].Invoke(r),
               mapKeys[570].Invoke(r),mapKeys[571].Invoke(r),mapKeys[572].Invoke(r),mapKeys[573].Invoke(r),mapKeys[574].Invoke(r),mapKeys[575].Invoke(r),mapKeys[576].Invoke(r),mapKeys[577].Invoke(r),mapKeys[578].Invoke(r),mapKeys[579].Invoke(r),
               mapKeys[580].Invoke(r),mapKeys[581].Invoke(r),mapKeys[582].Invoke(r),mapKeys[583].Invoke(r),mapKeys[584].Invoke(r),mapKeys[585].Invoke(r),mapKeys[586].Invoke(r),mapKeys[587].Invoke(r),mapKeys[588].Invoke(r),mapKeys[589].Invoke(r),
               mapKeys[590].Invoke(r),mapKeys[591].Invoke(r),mapKeys[592].Invoke(r),mapKeys[593].Invoke(r),mapKeys[594].Invoke(r),mapKeys[595].Invoke(r),mapKeys[596].Invoke(r),mapKeys[597].Invoke(r),mapKeys[598].Invoke(r),mapKeys[599].Invoke(r),
               mapKeys[600].Invoke(r),mapKeys[601].Invoke(r),mapKeys[602].Invoke(r),mapKeys[603].Invoke(r),mapKeys[604].Invoke(r),mapKeys[605].Invoke(r),mapKeys[606].Invoke(r),mapKeys[607].Invoke(r),mapKeys[608].Invoke(r),mapKeys[609].Invoke(r),
               mapKeys[610].Invoke(r),mapKeys[611].Invoke(r),mapKeys[612].Invoke(r),mapKeys[613].Invoke(r),mapKeys[614].Invoke(r),mapKeys[615].Invoke(r),mapKeys[616].Invoke(r),mapKeys[617].Invoke(r),mapKeys[618].Invoke(r),mapKeys[619].Invoke(r),
               mapKeys[620].Invoke(r),mapKeys[621].Invoke(r),mapKeys[622].Invoke(r),mapKeys[623].Invoke(r),mapKeys[624].Invoke(r),mapKeys[625].Invoke(r),mapKeys[626].Invoke(r),mapKeys[627].Invoke(r),mapKeys[628].Invoke(r),mapKeys[629].Invoke(r),
               mapKeys[630].Invoke(r),mapKeys[631].Invoke(r),mapKeys[632].Invoke(r),mapKeys[633].Invoke(r),mapKeys[634].Invoke(r),mapKeys[635].Invoke(r),mapKeys[636].Invoke(r),mapKeys[637].Invoke(r),mapKeys[638].Invoke(r),mapKeys[639].Invoke(r),
               mapKeys[640].Invoke(r),mapKeys[641].Invoke(r),mapKeys[642].Invoke(r),mapKeys[643].Invoke(r),mapKeys[644].Invoke(r),mapKeys[645].Invoke(r),mapKeys[646].Invoke(r),mapKeys[647].Invoke(r),mapKeys[648].Invoke(r),mapKeys[649].Invoke(r),
               mapKeys[650].Invoke(r),mapKeys[651].Invoke(r),mapKeys[652].Invoke(r),mapKeys[653].Invoke(r),mapKeys[654].Invoke(r),mapKeys[655].Invoke(r),mapKeys[656].Invoke(r),mapKeys[657].Invoke(r),mapKeys[658].Invoke(r),mapKeys[659].Invoke(r),
               mapKeys[660].Invoke(r),mapKeys[661].Invoke(r),mapKeys[662].Invoke(r),mapKeys[663].Invoke(r),mapKeys[664].Invoke(r),mapKeys[665].Invoke(r),mapKeys[666].Invoke(r),mapKeys[667].Invoke(r),mapKeys[668].Invoke(r),mapKeys[669].Invoke(r),
               mapKeys[670].Invoke(r),mapKeys[671].Invoke(r),mapKeys[672].Invoke(r),mapKeys[673].Invoke(r),mapKeys[674].Invoke(r),mapKeys[675].Invoke(r),mapKeys[676].Invoke(r),mapKeys[677].Invoke(r),mapKeys[678].Invoke(r),mapKeys[679].Invoke(r),
               mapKeys[680].Invoke(r),mapKeys[681].Invoke(r),mapKeys[682].Invoke(r),mapKeys[683].Invoke(r),mapKeys[684].Invoke(r),mapKeys[685].Invoke(r),mapKeys[686].Invoke(r),mapKeys[687].Invoke(r),mapKeys[688].Invoke(r),mapKeys[689].Invoke(r),
               mapKeys[690].Invoke(r),mapKeys[691].Invoke(r),mapKeys[692].Invoke(r),mapKeys[693].Invoke(r),mapKeys[694].Invoke(r),mapKeys[695].Invoke(r),mapKeys[696].Invoke(r),mapKeys[697].Invoke(r),mapKeys[698].Invoke(r),mapKeys[699].Invoke(r),
               mapKeys[700].Invoke(r),mapKeys[701].Invoke(r),mapKeys[702].Invoke(r),mapKeys[703].Invoke(r),mapKeys[704].Invoke(r),mapKeys[705].Invoke(r),mapKeys[706].Invoke(r),mapKeys[707].Invoke(r),mapKeys[708].Invoke(r),mapKeys[709].Invoke(r),
               mapKeys[710].Invoke(r),mapKeys[711].Invoke(r),mapKeys[712].Invoke(r),mapKeys[713].Invoke(r),mapKeys[714].Invoke(r),mapKeys[715].Invoke(r),mapKeys[716].Invoke(r),mapKeys[717].Invoke(r),mapKeys[718].Invoke(r),mapKeys[719].Invoke(r),
               mapKeys[720].Invoke(r),mapKeys[721].Invoke(r),mapKeys[722].Invoke(r),mapKeys[723].Invoke(r),mapKeys[724].Invoke(r),mapKeys[725].Invoke(r),mapKeys[726].Invoke(r),mapKeys[727].Invoke(r),mapKeys[728].Invoke(r),mapKeys[729].Invoke(r),
               mapKeys[730].Invoke(r),mapKeys[731].Invoke(r),mapKeys[732].Invoke(r),mapKeys[733].Invoke(r),mapKeys[734].Invoke(r),mapKeys[735].Invoke(r),mapKeys[736].Invoke(r),mapKeys[737].Invoke(r),mapKeys[738].Invoke(r),mapKeys[739].Invoke(r),
               mapKeys[740].Invoke(r),mapKeys[741].Invoke(r),mapKeys[742].Invoke(r),mapKeys[743].Invoke(r),mapKeys[744].Invoke(r),mapKeys[745].Invoke(r),mapKeys[746].Invoke(r),mapKeys[747].Invoke(r),mapKeys[748].Invoke(r),mapKeys[749].Invoke(r),
               mapKeys[750].Invoke(r),mapKeys[751].Invoke(r),mapKeys[752].Invoke(r),mapKeys[753].Invoke(r),mapKeys[754].Invoke(r),mapKeys[755].Invoke(r),mapKeys[756].Invoke(r),mapKeys[757].Invoke(r)
            };

            // The outer array is sized from rows.Count, so its slots line up one to one with the
            // input rows. For an empty list it has length zero and the loop below never runs.
            // Because toObjects is never invoked in that case, even a short or empty selector list
            // returns an empty array without error. A null rows argument fails here with
            // NullReferenceException, after the selector copy has already been made, because
            // nothing above touches rows.
            var objArr = new object[rows.Count][];
            // Index j is used both to read rows and to write objArr, which keeps the output in the
            // same order as the input. The loop bound is rows.Count, the same value that sized
            // objArr. So each slot from 0 to rows.Count - 1 is filled exactly once, and no slot is
            // left null as long as every call of toObjects returns. Rows are processed strictly
            // one after another; there is no batching or parallel work, so selectors see rows in
            // list order.
            for (var j = 0; j < rows.Count; j++)
            {
                // Worked example: for a list of three rows, j takes 0, 1 and 2. On j = 2 the row
                // is rows[2], and after the next two steps objArr[2][0] holds mapKeys[0](rows[2])
                // and objArr[2][757] holds mapKeys[757](rows[2]). A null element in rows is handed
                // to the selectors as it is; whether that throws or yields values depends only on
                // what each selector does with a null argument.
                var row = rows[j];
                // Each call returns a newly allocated 758-slot array, so inner arrays are never
                // shared between rows, and changing one does not affect another. All 758 selectors
                // run for this row before the next row is touched. If any selector throws, the
                // exception leaves this method at once, and the partly filled objArr goes with it.
                // The caller therefore gets either the full result or an exception, never a
                // partial array.
                var objects = toObjects(row);

                // Stores the row's array at the same index as its source row. The reference itself
                // is stored, not a copy, and toObjects created that array for this slot alone.
                objArr[j] = objects;
            }

            // The result has rows.Count inner arrays of 758 values each, ordered by row and then
            // by selector. For three rows that is three arrays and 2,274 values in all. Any
            // element may be null wherever the matching selector returned null, since nothing here
            // filters, converts or checks the values before they are returned.
            return objArr;
        }
    }
}
