/*
 * Flattens a sequence of records into one object array by applying 854 selector delegates to every
 * record. The extension method first copies the selectors into an indexed list. It then maps each
 * record to an 854-slot block, calling every selector in column order. Finally it joins the blocks
 * in source order and builds the result eagerly with ToArray. Record i, column k ends up at index
 * i * 854 + k, so a returned array's length is a multiple of 854. No state survives between calls:
 * the selector list is built once per call and shared by every record in that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// The method returns the values row by row in one flat array. The selectors are read
        /// before src, so a null selectors argument throws ArgumentNullException from the List
        /// constructor before src is looked at. An empty src gives an empty array, and no selector
        /// is invoked or index-checked. A short selector list therefore fails only once a record
        /// exists: that first record throws ArgumentOutOfRangeException at the first missing index.
        /// A null entry throws NullReferenceException when its slot is reached. Any exception from
        /// a selector passes out of ToArray, and no partial array is returned. Example: 3 records
        /// give 3 * 854 = 2562 elements.
        /// </summary>
        public static object[] AsObjectArray<Tin>(this IEnumerable<Tin> src, IEnumerable<Func<Tin, object>> selectors)
        {
            // Position in this list is the output column, so act[k] fills slot k of every record's
            // block. The body reads only indices 0 through 853, so the list must hold at least 854
            // entries by the time the first record is read. Any entries past 853 are never used.
            // Each selector returns dynamic, and the result is stored as object, so value-type
            // results end up boxed in the returned array. The selectors are copied once, here.
            var act = new List<Func<Tin, dynamic>>(selectors);
            // Select by itself is lazy, but the pipeline ends in ToArray, so src is enumerated a
            // single time inside this call. Every selector therefore runs before the method
            // returns, and the returned array is a snapshot that does not follow later changes to
            // src. The lambda captures act, so all records read the same list built above. Records
            // are handled in the order src yields them, and that order fixes the order of the
            // blocks in the output. SelectMany then concatenates the blocks without gaps or
            // separators, so the only way to find record boundaries in the result is the fixed
            // stride of 854.
            return src.Select(r =>
            {
                // Array initializer elements are evaluated left to right. For each record, the
                // selectors therefore run in index order from 0 to 853, and all calls for one
                // record finish before the next record starts. If a selector throws partway
                // through, the earlier selectors for that record have already run. Each record
                // gets its own new 854-element array, which SelectMany copies into the final
                // result, so slot k of record i lands at i * 854 + k. Example: the third record (i
                // = 2), slot 5, lands at 2 * 854 + 5 = 1713. Going back, 1713 / 854 = 2 with
                // remainder 5.
                return new object[]
                {
                        act[0].Invoke(r), act[1].Invoke(r), act[2].Invoke(r), act[3].Invoke(r), act[4].Invoke(r), act[5].Invoke(r), act[6].Invoke(r), act[7].Invoke(r), act[8].Invoke(r), act[9].Invoke(r),
            act[10].Invoke(r), act[11].Invoke(r), act[12].Invoke(r), act[13].Invoke(r), act[14].Invoke(r), act[15].Invoke(r), act[16].Invoke(r), act[17].Invoke(r), act[18].Invoke(r), act[19].Invoke(r),
            act[20].Invoke(r), act[21].Invoke(r), act[22].Invoke(r), act[23].Invoke(r), act[24].Invoke(r), act[25].Invoke(r), act[26].Invoke(r), act[27].Invoke(r), act[28].Invoke(r), act[29].Invoke(r),
            act[30].Invoke(r), act[31].Invoke(r), act[32].Invoke(r), act[33].Invoke(r), act[34].Invoke(r), act[35].Invoke(r), act[36].Invoke(r), act[37].Invoke(r), act[38].Invoke(r), act[39].Invoke(r),
            act[40].Invoke(r), act[41].Invoke(r), act[42].Invoke(r), act[43].Invoke(r), act[44].Invoke(r), act[45].Invoke(r), act[46].Invoke(r), act[47].Invoke(r), act[48].Invoke(r), act[49].Invoke(r),
            act[50].Invoke(r), act[51].Invoke(r), act[52].Invoke(r), act[53].Invoke(r), act[54].Invoke(r), act[55].Invoke(r), act[56].Invoke(r), act[57].Invoke(r), act[58].Invoke(r), act[59].Invoke(r),
            act[60].Invoke(r), act[61].Invoke(r), act[62].Invoke(r), act[63].Invoke(r), act[64].Invoke(r), act[65].Invoke(r), act[66].Invoke(r), act[67].Invoke(r), act[68].Invoke(r), act[69].Invoke(r),
            act[70].Invoke(r), act[71].Invoke(r), act[72].Invoke(r), act[73].Invoke(r), act[74].Invoke(r), act[75].Invoke(r), act[76].Invoke(r), act[77].Invoke(r), act[78].Invoke(r), act[79].Invoke(r),
            act[80].Invoke(r), act[81].Invoke(r), act[82].Invoke(r), act[83].Invoke(r), act[84].Invoke(r), act[85].Invoke(r), act[86].Invoke(r), act[87].Invoke(r), act[88].Invoke(r), act[89].Invoke(r),
            act[90].Invoke(r), act[91].Invoke(r), act[92].Invoke(r), act[93].Invoke(r), act[94].Invoke(r), act[95].Invoke(r), act[96].Invoke(r), act[97].Invoke(r), act[98].Invoke(r), act[99].Invoke(r),
            act[100].Invoke(r), act[101].Invoke(r), act[102].Invoke(r), act[103].Invoke(r), act[104].Invoke(r), act[105].Invoke(r), act[106].Invoke(r), act[107].Invoke(r), act[108].Invoke(r), act[109].Invoke(r),
            act[110].Invoke(r), act[111].Invoke(r), act[112].Invoke(r), act[113].Invoke(r), act[114].Invoke(r), act[115].Invoke(r), act[116].Invoke(r), act[117].Invoke(r), act[118].Invoke(r), act[119].Invoke(r),
            act[120].Invoke(r), act[121].Invoke(r), act[122].Invoke(r), act[123].Invoke(r), act[124].Invoke(r), act[125].Invoke(r), act[126].Invoke(r), act[127].Invoke(r), act[128].Invoke(r), act[129].Invoke(r),
            act[130].Invoke(r), act[131].Invoke(r), act[132].Invoke(r), act[133].Invoke(r), act[134].Invoke(r), act[135].Invoke(r), act[136].Invoke(r), act[137].Invoke(r), act[138].Invoke(r), act[139].Invoke(r),
            act[140].Invoke(r), act[141].Invoke(r), act[142].Invoke(r), act[143].Invoke(r), act[144].Invoke(r), act[145].Invoke(r), act[146].Invoke(r), act[147].Invoke(r), act[148].Invoke(r), act[149].Invoke(r),
            act[150].Invoke(r), act[151].Invoke(r), act[152].Invoke(r), act[153].Invoke(r), act[154].Invoke(r), act[155].Invoke(r), act[156].Invoke(r), act[157].Invoke(r), act[158].Invoke(r), act[159].Invoke(r),
            act[160].Invoke(r), act[161].Invoke(r), act[162].Invoke(r), act[163].Invoke(r), act[164].Invoke(r), act[165].Invoke(r), act[166].Invoke(r), act[167].Invoke(r), act[168].Invoke(r), act[169].Invoke(r),
            act[170].Invoke(r), act[171].Invoke(r), act[172].Invoke(r), act[173].Invoke(r), act[174].Invoke(r), act[175].Invoke(r), act[176].Invoke(r), act[177].Invoke(r), act[178].Invoke(r), act[179].Invoke(r),
            act[180].Invoke(r), act[181].Invoke(r), act[182].Invoke(r), act[183].Invoke(r), act[184].Invoke(r), act[185].Invoke(r), act[186].Invoke(r), act[187].Invoke(r), act[188].Invoke(r), act[189].Invoke(r),
            act[190].Invoke(r), act[191].Invoke(r), act[192].Invoke(r), act[193].Invoke(r), act[194].Invoke(r), act[195].Invoke(r), act[196].Invoke(r), act[197].Invoke(r), act[198].Invoke(r), act[199].Invoke(r),
            act[200].Invoke(r), act[201].Invoke(r), act[202].Invoke(r), act[203].Invoke(r), act[204].Invoke(r), act[205].Invoke(r), act[206].Invoke(r), act[207].Invoke(r), act[208].Invoke(r), act[209].Invoke(r),
            act[210].Invoke(r), act[211].Invoke(r), act[212].Invoke(r), act[213].Invoke(r), act[214].Invoke(r), act[215].Invoke(r), act[216].Invoke(r), act[217].Invoke(r), act[218].Invoke(r), act[219].Invoke(r),
            act[220].Invoke(r), act[221].Invoke(r), act[222].Invoke(r), act[223].Invoke(r), act[224].Invoke(r), act[225].Invoke(r), act[226].Invoke(r), act[227].Invoke(r), act[228].Invoke(r), act[229].Invoke(r),
            act[230].Invoke(r), act[231].Invoke(r), act[232].Invoke(r), act[233].Invoke(r), act[234].Invoke(r), act[235].Invoke(r), act[236].Invoke(r), act[237].Invoke(r), act[238].Invoke(r), act[239].Invoke(r),
            act[240].Invoke(r), act[241].Invoke(r), act[242].Invoke(r), act[243].Invoke(r), act[244].Invoke(r), act[245].Invoke(r), act[246].Invoke(r), act[247].Invoke(r), act[248].Invoke(r), act[249].Invoke(r),
            act[250].Invoke(r), act[251].Invoke(r), act[252].Invoke(r), act[253].Invoke(r), act[254].Invoke(r), act[255].Invoke(r), act[256].Invoke(r), act[257].Invoke(r), act[258].Invoke(r), act[259].Invoke(r),
            act[260].Invoke(r), act[261].Invoke(r), act[262].Invoke(r), act[263].Invoke(r), act[264].Invoke(r), act[265].Invoke(r), act[266].Invoke(r), act[267].Invoke(r), act[268].Invoke(r), act[269].Invoke(r),
            act[270].Invoke(r), act[271].Invoke(r), act[272].Invoke(r), act[273].Invoke(r), act[274].Invoke(r), act[275].Invoke(r), act[276].Invoke(r), act[277].Invoke(r), act[278].Invoke(r), act[279].Invoke(r),
            act[280].Invoke(r), act[281].Invoke(r), act[282].Invoke(r), act[283].Invoke(r), act[284].Invoke(r), act[285].Invoke(r), act[286].Invoke(r), act[287].Invoke(r), act[288].Invoke(r), act[289].Invoke(r),
            act[290].Invoke(r), act[291].Invoke(r), act[292].Invoke(r), act[293].Invoke(r), act[294].Invoke(r), act[295].Invoke(r), act[296].Invoke(r), act[297].Invoke(r), act[298].Invoke(r), act[299].Invoke(r),
            act[300].Invoke(r), act[301].Invoke(r), act[302].Invoke(r), act[303].Invoke(r), act[304].Invoke(r), act[305].Invoke(r), act[306].Invoke(r), act[307].Invoke(r), act[308].Invoke(r), act[309].Invoke(r),
            act[310].Invoke(r), act[311].Invoke(r), act[312].Invoke(r), act[313].Invoke(r), act[314].Invoke(r), act[315].Invoke(r), act[316].Invoke(r), act[317].Invoke(r), act[318].Invoke(r), act[319].Invoke(r),
            act[320].Invoke(r), act[321].Invoke(r), act[322].Invoke(r), act[323].Invoke(r), act[324].Invoke(r), act[325].Invoke(r), act[326].Invoke(r), act[327].Invoke(r), act[328].Invoke(r), act[329].Invoke(r),
            act[330].Invoke(r), act[331].Invoke(r), act[332].Invoke(r), act[333].Invoke(r), act[334].Invoke(r), act[335].Invoke(r), act[336].Invoke(r), act[337].Invoke(r), act[338].Invoke(r), act[339].Invoke(r),
            act[340].Invoke(r), act[341].Invoke(r), act[342].Invoke(r), act[343].Invoke(r), act[344].Invoke(r), act[345].Invoke(r), act[346].Invoke(r), act[347].Invoke(r), act[348].Invoke(r), act[349].Invoke(r),
            act[350].Invoke(r), act[351].Invoke(r), act[352].Invoke(r), act[353].Invoke(r), act[354].Invoke(r), act[355].Invoke(r), act[356].Invoke(r), act[357].Invoke(r), act[358].Invoke(r), act[359].Invoke(r),
            act[360].Invoke(r), act[361].Invoke(r), act[362].Invoke(r), act[363].Invoke(r), act[364].Invoke(r), act[365].Invoke(r), act[366].Invoke(r), act[367].Invoke(r), act[368].Invoke(r), act[369].Invoke(r),
            act[370].Invoke(r), act[371].Invoke(r), act[372].Invoke(r), act[373].Invoke(r), act[374].Invoke(r), act[375].Invoke(r), act[376].Invoke(r), act[377].Invoke(r), act[378].Invoke(r), act[379].Invoke(r),
            act[380].Invoke(r), act[381].Invoke(r), act[382].Invoke(r), act[383].Invoke(r), act[384].Invoke(r), act[385].Invoke(r), act[386].Invoke(r), act[387].Invoke(r), act[388].Invoke(r), act[389].Invoke(r),
            act[390].Invoke(r), act[391].Invoke(r), act[392].Invoke(r), act[393].Invoke(r), act[394].Invoke(r), act[395].Invoke(r), act[396].Invoke(r), act[397].Invoke(r), act[398].Invoke(r), act[399].Invoke(r),
            act[400].Invoke(r), act[401].Invoke(r), act[402].Invoke(r), act[403].Invoke(r), act[404].Invoke(r), act[405].Invoke(r), act[406].Invoke(r), act[407].Invoke(r), act[408].Invoke(r), act[409].Invoke(r),
            act[410].Invoke(r), act[411].Invoke(r), act[412].Invoke(r), act[413].Invoke(r), act[414].Invoke(r), act[415].Invoke(r), act[416].Invoke(r), act[417].Invoke(r), act[418].Invoke(r), act[419].Invoke(r),
            act[420].Invoke(r), act[421].Invoke(r), act[422].Invoke(r), act[423].Invoke(r), act[424].Invoke(r), act[425].Invoke(r), act[426].Invoke(r), act[427].Invoke(r), act[428].Invoke(r), act[429].Invoke(r),
            act[430].Invoke(r), act[431].Invoke(r), act[432].Invoke(r), act[433].Invoke(r), act[434].Invoke(r), act[435].Invoke(r), act[436].Invoke(r), act[437].Invoke(r), act[438].Invoke(r), act[439].Invoke(r),
            act[440].Invoke(r), act[441].Invoke(r), act[442].Invoke(r), act[443].Invoke(r), act[444].Invoke(r), act[445].Invoke(r), act[446].Invoke(r), act[447].Invoke(r), act[448].Invoke(r), act[449].Invoke(r),
            act[450].Invoke(r), act[451].Invoke(r), act[452].Invoke(r), act[453].Invoke(r), act[454].Invoke(r), act[455].Invoke(r), act[456].Invoke(r), act[457].Invoke(r), act[458].Invoke(r), act[459].Invoke(r),
            act[460].Invoke(r), act[461].Invoke(r), act[462].Invoke(r), act[463].Invoke(r), act[464].Invoke(r), act[465].Invoke(r), act[466].Invoke(r), act[467].Invoke(r), act[468].Invoke(r), act[469].Invoke(r),
            act[470].Invoke(r), act[471].Invoke(r), act[472].Invoke(r), act[473].Invoke(r), act[474].Invoke(r), act[475].Invoke(r), act[476].Invoke(r), act[477].Invoke(r), act[478].Invoke(r), act[479].Invoke(r),
            act[480].Invoke(r), act[481].Invoke(r), act[482].Invoke(r), act[483].Invoke(r), act[484].Invoke(r), act[485].Invoke(r), act[486].Invoke(r), act[487].Invoke(r), act[488].Invoke(r), act[489].Invoke(r),
            act[490].Invoke(r), act[491].Invoke(r), act[492].Invoke(r), act[493].Invoke(r), act[494].Invoke(r), act[495].Invoke(r), act[496].Invoke(r), act[497].Invoke(r), act[498].Invoke(r), act[499].Invoke(r),
            act[500].Invoke(r), act[501].Invoke(r), act[502].Invoke(r), act[503].Invoke(r), act[504].Invoke(r), act[505].Invoke(r), act[506].Invoke(r), act[507].Invoke(r), act[508].Invoke(r), act[509].Invoke(r),
            act[510].Invoke(r), act[511].Invoke(r), act[512].Invoke(r), act[513].Invoke(r), act[514].Invoke(r), act[515].Invoke(r), act[516].Invoke(r), act[517].Invoke(r), act[518].Invoke(r), act[519].Invoke(r),
            act[520].Invoke(r), act[521].Invoke(r), act[522].Invoke(r), act[523].Invoke(r), act[524].Invoke(r), act[525].Invoke(r), act[526].Invoke(r), act[527].Invoke(r), act[528].Invoke(r), act[529].Invoke(r),
            act[530].Invoke(r), act[531].Invoke(r), act[532].Invoke(r), act[533].Invoke(r), act[534].Invoke(r), act[535].Invoke(r), act[536].Invoke(r), act[537].Invoke(r), act[538].Invoke(r), act[539].Invoke(r),
            act[540].Invoke(r), act[541].Invoke(r), act[542].Invoke(r), act[543].Invoke(r), act[544].Invoke(r), act[545].Invoke(r), act[546].Invoke(r), act[547].Invoke(r), act[548].Invoke(r), act[549].Invoke(r),
            act[550].Invoke(r), act[551].Invoke(r), act[552].Invoke(r), act[553].Invoke(r), act[554].Invoke(r), act[555].Invoke(r), act[556].Invoke(r), act[557].Invoke(r), act[558].Invoke(r), act[559].Invoke(r),
            act[560].Invoke(r), act[561].Invoke(r), act[562].Invoke(r), act[563].Invoke(r), act[564].Invoke(r), act[565].Invoke(r), act[566].Invoke(r), act[567].Invoke(r), act[568].Invoke(r), act[569].Invoke(r),
            act[570].Invoke(r), act[571].Invoke(r), act[572].Invoke(r), act[573].Invoke(r), act[574].Invoke(r), act[575].Invoke(r), act[576].Invoke(r), act[577].Invoke(r), act[578].Invoke(r), act[579].Invoke(r),
            act[580].Invoke(r), act[581].Invoke(r), act[582].Invoke(r), act[583].Invoke(r), act[584].Invoke(r), act[585].Invoke(r), act[586].Invoke(r), act[587].Invoke(r), act[588].Invoke(r), act[589].Invoke(r),
            act[590].Invoke(r), act[591].Invoke(r), act[592].Invoke(r), act[593].Invoke(r), act[594].Invoke(r), act[595].Invoke(r), act[596].Invoke(r), act[597].Invoke(r), act[598].Invoke(r), act[599].Invoke(r),
            act[600].Invoke(r), act[601].Invoke(r), act[602].Invoke(r), act[603].Invoke(r), act[604].Invoke(r), act[605].Invoke(r), act[606].Invoke(r), act[607].Invoke(r), act[608].Invoke(r), act[609].Invoke(r),
            act[610].Invoke(r), act[611].Invoke(r), act[612].Invoke(r), act[613].Invoke(r), act[614].Invoke(r), act[615].Invoke(r), act[616].Invoke(r), act[617].Invoke(r), act[618].Invoke(r), act[619].Invoke(r),
            act[620].Invoke(r), act[621].Invoke(r), act[622].Invoke(r), act[623].Invoke(r), act[624].Invoke(r), act[625].Invoke(r), act[626].Invoke(r), act[627].Invoke(r), act[628].Invoke(r), act[629].Invoke(r),
            act[630].Invoke(r), act[631].Invoke(r), act[632].Invoke(r), act[633].Invoke(r), act[634].Invoke(r), act[635].Invoke(r), act[636].Invoke(r), act[637].Invoke(r), act[638].Invoke(r), act[639].Invoke(r),
            act[640].Invoke(r), act[641].Invoke(r), act[642].Invoke(r), act[643].Invoke(r), act[644].Invoke(r), act[645].Invoke(r), act[646].Invoke(r), act[647].Invoke(r), act[648].Invoke(r), act[649].Invoke(r),
            act[650].Invoke(r), act[651].Invoke(r), act[652].Invoke(r), act[653].Invoke(r), act[654].Invoke(r), act[655].Invoke(r), act[656].Invoke(r), act[657].Invoke(r), act[658].Invoke(r), act[659].Invoke(r),
            act[660].Invoke(r), act[661].Invoke(r), act[662].Invoke(r), act[663].Invoke(r), act[664].Invoke(r), act[665].Invoke(r), act[666].Invoke(r), act[667].Invoke(r), act[668].Invoke(r), act[669].Invoke(r),
            act[670].Invoke(r), act[671].Invoke(r), act[672].Invoke(r), act[673].Invoke(r), act[674].Invoke(r), act[675].Invoke(r), act[676].Invoke(r), act[677].Invoke(r), act[678].Invoke(r), act[679].Invoke(r),
            act[680].Invoke(r), act[681].Invoke(r), act[682].Invoke(r), act[683].Invoke(r), act[684].Invoke(r), act[685].Invoke(r), act[686].Invoke(r), act[687].Invoke(r), act[688].Invoke(r), act[689].Invoke(r),
            act[690].Invoke(r), act[691].Invoke(r), act[692].Invoke(r), act[693].Invoke(r), act[694].Invoke(r), act[695].Invoke(r), act[696].Invoke(r), act[697].Invoke(r), act[698].Invoke(r), act[699].Invoke(r),
            act[700].Invoke(r), act[701].Invoke(r), act[702].Invoke(r), act[703].Invoke(r), act[704].Invoke(r), act[705].Invoke(r), act[706].Invoke(r), act[707].Invoke(r), act[708].Invoke(r), act[709].Invoke(r),
            act[710].Invoke(r), act[711].Invoke(r), act[712].Invoke(r), act[713].Invoke(r), act[714].Invoke(r), act[715].Invoke(r), act[716].Invoke(r), act[717].Invoke(r), act[718].Invoke(r), act[719].Invoke(r),
            act[720].Invoke(r), act[721].Invoke(r), act[722].Invoke(r), act[723].Invoke(r), act[724].Invoke(r), act[725].Invoke(r), act[726].Invoke(r), act[727].Invoke(r), act[728].Invoke(r), act[729].Invoke(r),
            act[730].Invoke(r), act[731].Invoke(r), act[732].Invoke(r), act[733].Invoke(r), act[734].Invoke(r), act[735].Invoke(r), act[736].Invoke(r), act[737].Invoke(r), act[738].Invoke(r), act[739].Invoke(r),
            act[740].Invoke(r), act[741].Invoke(r), act[742].Invoke(r), act[743].Invoke(r), act[744].Invoke(r), act[745].Invoke(r), act[746].Invoke(r), act[747].Invoke(r), act[748].Invoke(r), act[749].Invoke(r),
            act[750].Invoke(r), act[751].Invoke(r), act[752].Invoke(r), act[753].Invoke(r), act[754].Invoke(r), act[755].Invoke(r), act[756].Invoke(r), act[757].Invoke(r), act[758].Invoke(r), act[759].Invoke(r),
            act[760].Invoke(r), act[761].Invoke(r), act[762].Invoke(r), act[763].Invoke(r), act[764].Invoke(r), act[765].Invoke(r), act[766].Invoke(r), act[767].Invoke(r), act[768].Invoke(r), act[769].Invoke(r),
            act[770].Invoke(r), act[771].Invoke(r), act[772].Invoke(r), act[773].Invoke(r), act[774].Invoke(r), act[775].Invoke(r), act[776].Invoke(r), act[777].Invoke(r), act[778].Invoke(r), act[779].Invoke(r),
            act[780].Invoke(r), act[781].Invoke(r), act[782].Invoke(r), act[783].Invoke(r), act[784].Invoke(r), act[785].Invoke(r), act[786].Invoke(r), act[787].Invoke(r), act[788].Invoke(r), act[789].Invoke(r),
            act[790].Invoke(r), act[791].Invoke(r), act[792].Invoke(r), act[793].Invoke(r), act[794].Invoke(r), act[795].Invoke(r), act[796].Invoke(r), act[797].Invoke(r), act[798].Invoke(r), act[799].Invoke(r),
            act[800].Invoke(r), act[801].Invoke(r), act[802].Invoke(r), act[803].Invoke(r), act[804].Invoke(r), act[805].Invoke(r), act[806].Invoke(r), act[807].Invoke(r), act[808].Invoke(r), act[809].Invoke(r),
            act[810].Invoke(r), act[811].Invoke(r), act[812].Invoke(r), act[813].Invoke(r), act[814].Invoke(r), act[815].Invoke(r), act[816].Invoke(r), act[817].Invoke(r), act[818].Invoke(r), act[819].Invoke(r),
            act[820].Invoke(r), act[821].Invoke(r), act[822].Invoke(r), act[823].Invoke(r), act[824].Invoke(r), act[825].Invoke(r), act[826].Invoke(r), act[827].Invoke(r), act[828].Invoke(r), act[829].Invoke(r),
            act[830].Invoke(r), act[831].Invoke(r), act[832].Invoke(r), act[833].Invoke(r), act[834].Invoke(r), act[835].Invoke(r), act[836].Invoke(r), act[837].Invoke(r), act[838].Invoke(r), act[839].Invoke(r),
            act[840].Invoke(r), act[841].Invoke(r), act[842].Invoke(r), act[843].Invoke(r), act[844].Invoke(r), act[845].Invoke(r), act[846].Invoke(r), act[847].Invoke(r), act[848].Invoke(r), act[849].Invoke(r),
            act[850].Invoke(r), act[851].Invoke(r), act[852].Invoke(r), act[853].Invoke(r),
                };
            }).SelectMany(r => r).ToArray();
        }
    }
}
