/*
 * Turns a single input value of type Tin into a fixed-width object array by running a row of
 * per-position selectors over it. The selectors come from f, and toTuple never writes to f. The
 * value that f[k] returns for the input is stored at index k of the result. Every call allocates
 * and returns a new 894-element array, so callers can keep or change one result without affecting
 * the next call. No other state is touched here.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static partial class TupleArrayUtility{

    private sealed partial class TupleSelector<Tin>{

    /// <summary>
    /// Builds one tuple from r by calling every selector at indices 0 through 893 of f and storing
    /// each return value at the same index. For example, result[0] is f[0].Invoke(r) and
    /// result[893] is f[893].Invoke(r). The result length is always 894, whatever the length of f.
    /// Entries of f past index 893 are never read, so f must supply at least 894 selectors. The
    /// same r is handed unchanged to every selector. toTuple does no null check on r, so a null
    /// input goes straight to the selectors.
    /// </summary>
    internal object[] toTuple(Tin r){
    // C# evaluates array initializer elements from left to right, so f[0] runs first and f[893]
    // last, and any side effects of the selectors happen in that order. If one selector throws,
    // none of the later ones run and the partly built array is never returned to the caller. The
    // initializer has 89 rows of ten selectors and a last row of four (890 to 893), which gives 89
    // × 10 + 4 = 894 elements. To change the width, the count of entries here and the index range
    // both have to change together.
    return new object[]{
        f[0 ].Invoke(r),f[1 ].Invoke(r),f[2 ].Invoke(r),f[3 ].Invoke(r),f[4 ].Invoke(r),f[5 ].Invoke(r),f[6 ].Invoke(r),f[7 ].Invoke(r),f[8 ].Invoke(r),f[9 ].Invoke(r),
        f[10].Invoke(r),f[11].Invoke(r),f[12].Invoke(r),f[13].Invoke(r),f[14].Invoke(r),f[15].Invoke(r),f[16].Invoke(r),f[17].Invoke(r),f[18].Invoke(r),f[19].Invoke(r),
        f[20].Invoke(r),f[21].Invoke(r),f[22].Invoke(r),f[23].Invoke(r),f[24].Invoke(r),f[25].Invoke(r),f[26].Invoke(r),f[27].Invoke(r),f[28].Invoke(r),f[29].Invoke(r),
        f[30].Invoke(r),f[31].Invoke(r),f[32].Invoke(r),f[33].Invoke(r),f[34].Invoke(r),f[35].Invoke(r),f[36].Invoke(r),f[37].Invoke(r),f[38].Invoke(r),f[39].Invoke(r),
        f[40].Invoke(r),f[41].Invoke(r),f[42].Invoke(r),f[43].Invoke(r),f[44].Invoke(r),f[45].Invoke(r),f[46].Invoke(r),f[47].Invoke(r),f[48].Invoke(r),f[49].Invoke(r),
        f[50].Invoke(r),f[51].Invoke(r),f[52].Invoke(r),f[53].Invoke(r),f[54].Invoke(r),f[55].Invoke(r),f[56].Invoke(r),f[57].Invoke(r),f[58].Invoke(r),f[59].Invoke(r),
        f[60].Invoke(r),f[61].Invoke(r),f[62].Invoke(r),f[63].Invoke(r),f[64].Invoke(r),f[65].Invoke(r),f[66].Invoke(r),f[67].Invoke(r),f[68].Invoke(r),f[69].Invoke(r),
        f[70].Invoke(r),f[71].Invoke(r),f[72].Invoke(r),f[73].Invoke(r),f[74].Invoke(r),f[75].Invoke(r),f[76].Invoke(r),f[77].Invoke(r),f[78].Invoke(r),f[79].Invoke(r),
        f[80].Invoke(r),f[81].Invoke(r),f[82].Invoke(r),f[83].Invoke(r),f[84].Invoke(r),f[85].Invoke(r),f[86].Invoke(r),f[87].Invoke(r),f[88].Invoke(r),f[89].Invoke(r),
        f[90].Invoke(r),f[91].Invoke(r),f[92].Invoke(r),f[93].Invoke(r),f[94].Invoke(r),f[95].Invoke(r),f[96].Invoke(r),f[97].Invoke(r),f[98].Invoke(r),f[99].Invoke(r),
        f[100].Invoke(r),f[101].Invoke(r),f[102].Invoke(r),f[103].Invoke(r),f[104].Invoke(r),f[105].Invoke(r),f[106].Invoke(r),f[107].Invoke(r),f[108].Invoke(r),f[109].Invoke(r),
        f[110].Invoke(r),f[111].Invoke(r),f[112].Invoke(r),f[113].Invoke(r),f[114].Invoke(r),f[115].Invoke(r),f[116].Invoke(r),f[117].Invoke(r),f[118].Invoke(r),f[119].Invoke(r),
        f[120].Invoke(r),f[121].Invoke(r),f[122].Invoke(r),f[123].Invoke(r),f[124].Invoke(r),f[125].Invoke(r),f[126].Invoke(r),f[127].Invoke(r),f[128].Invoke(r),f[129].Invoke(r),
        f[130].Invoke(r),f[131].Invoke(r),f[132].Invoke(r),f[133].Invoke(r),f[134].Invoke(r),f[135].Invoke(r),f[136].Invoke(r),f[137].Invoke(r),f[138].Invoke(r),f[139].Invoke(r),
        f[140].Invoke(r),f[141].Invoke(r),f[142].Invoke(r),f[143].Invoke(r),f[144].Invoke(r),f[145].Invoke(r),f[146].Invoke(r),f[147].Invoke(r),f[148].Invoke(r),f[149].Invoke(r),
        f[150].Invoke(r),f[151].Invoke(r),f[152].Invoke(r),f[153].Invoke(r),f[154].Invoke(r),f[155].Invoke(r),f[156].Invoke(r),f[157].Invoke(r),f[158].Invoke(r),f[159].Invoke(r),
        f[160].Invoke(r),f[161].Invoke(r),f[162].Invoke(r),f[163].Invoke(r),f[164].Invoke(r),f[165].Invoke(r),f[166].Invoke(r),f[167].Invoke(r),f[168].Invoke(r),f[169].Invoke(r),
        f[170].Invoke(r),f[171].Invoke(r),f[172].Invoke(r),f[173].Invoke(r),f[174].Invoke(r),f[175].Invoke(r),f[176].Invoke(r),f[177].Invoke(r),f[178].Invoke(r),f[179].Invoke(r),
        f[180].Invoke(r),f[181].Invoke(r),f[182].Invoke(r),f[183].Invoke(r),f[184].Invoke(r),f[185].Invoke(r),f[186].Invoke(r),f[187].Invoke(r),f[188].Invoke(r),f[189].Invoke(r),
        f[190].Invoke(r),f[191].Invoke(r),f[192].Invoke(r),f[193].Invoke(r),f[194].Invoke(r),f[195].Invoke(r),f[196].Invoke(r),f[197].Invoke(r),f[198].Invoke(r),f[199].Invoke(r),
        f[200].Invoke(r),f[201].Invoke(r),f[202].Invoke(r),f[203].Invoke(r),f[204].Invoke(r),f[205].Invoke(r),f[206].Invoke(r),f[207].Invoke(r),f[208].Invoke(r),f[209].Invoke(r),
        f[210].Invoke(r),f[211].Invoke(r),f[212].Invoke(r),f[213].Invoke(r),f[214].Invoke(r),f[215].Invoke(r),f[216].Invoke(r),f[217].Invoke(r),f[218].Invoke(r),f[219].Invoke(r),
        f[220].Invoke(r),f[221].Invoke(r),f[222].Invoke(r),f[223].Invoke(r),f[224].Invoke(r),f[225].Invoke(r),f[226].Invoke(r),f[227].Invoke(r),f[228].Invoke(r),f[229].Invoke(r),
        f[230].Invoke(r),f[231].Invoke(r),f[232].Invoke(r),f[233].Invoke(r),f[234].Invoke(r),f[235].Invoke(r),f[236].Invoke(r),f[237].Invoke(r),f[238].Invoke(r),f[239].Invoke(r),
        f[240].Invoke(r),f[241].Invoke(r),f[242].Invoke(r),f[243].Invoke(r),f[244].Invoke(r),f[245].Invoke(r),f[246].Invoke(r),f[247].Invoke(r),f[248].Invoke(r),f[249].Invoke(r),
        f[250].Invoke(r),f[251].Invoke(r),f[252].Invoke(r),f[253].Invoke(r),f[254].Invoke(r),f[255].Invoke(r),f[256].Invoke(r),f[257].Invoke(r),f[258].Invoke(r),f[259].Invoke(r),
        f[260].Invoke(r),f[261].Invoke(r),f[262].Invoke(r),f[263].Invoke(r),f[264].Invoke(r),f[265].Invoke(r),f[266].Invoke(r),f[267].Invoke(r),f[268].Invoke(r),f[269].Invoke(r),
        f[270].Invoke(r),f[271].Invoke(r),f[272].Invoke(r),f[273].Invoke(r),f[274].Invoke(r),f[275].Invoke(r),f[276].Invoke(r),f[277].Invoke(r),f[278].Invoke(r),f[279].Invoke(r),
        f[280].Invoke(r),f[281].Invoke(r),f[282].Invoke(r),f[283].Invoke(r),f[284].Invoke(r),f[285].Invoke(r),f[286].Invoke(r),f[287].Invoke(r),f[288].Invoke(r),f[289].Invoke(r),
        f[290].Invoke(r),f[291].Invoke(r),f[292].Invoke(r),f[293].Invoke(r),f[294].Invoke(r),f[295].Invoke(r),f[296].Invoke(r),f[297].Invoke(r),f[298].Invoke(r),f[299].Invoke(r),
        f[300].Invoke(r),f[301].Invoke(r),f[302].Invoke(r),f[303].Invoke(r),f[304].Invoke(r),f[305].Invoke(r),f[306].Invoke(r),f[307].Invoke(r),f[308].Invoke(r),f[309].Invoke(r),
        f[310].Invoke(r),f[311].Invoke(r),f[312].Invoke(r),f[313].Invoke(r),f[314].Invoke(r),f[315].Invoke(r),f[316].Invoke(r),f[317].Invoke(r),f[318].Invoke(r),f[319].Invoke(r),
        f[320].Invoke(r),f[321].Invoke(r),f[322].Invoke(r),f[323].Invoke(r),f[324].Invoke(r),f[325].Invoke(r),f[326].Invoke(r),f[327].Invoke(r),f[328].Invoke(r),f[329].Invoke(r),
        f[330].Invoke(r),f[331].Invoke(r),f[332].Invoke(r),f[333].Invoke(r),f[334].Invoke(r),f[335].Invoke(r),f[336].Invoke(r),f[337].Invoke(r),f[338].Invoke(r),f[339].Invoke(r),
        f[340].Invoke(r),f[341].Invoke(r),f[342].Invoke(r),f[343].Invoke(r),f[344].Invoke(r),f[345].Invoke(r),f[346].Invoke(r),f[347].Invoke(r),f[348].Invoke(r),f[349].Invoke(r),
        f[350].Invoke(r),f[351].Invoke(r),f[352].Invoke(r),f[353].Invoke(r),f[354].Invoke(r),f[355].Invoke(r),f[356].Invoke(r),f[357].Invoke(r),f[358].Invoke(r),f[359].Invoke(r),
        f[360].Invoke(r),f[361].Invoke(r),f[362].Invoke(r),f[363].Invoke(r),f[364].Invoke(r),f[365].Invoke(r),f[366].Invoke(r),f[367].Invoke(r),f[368].Invoke(r),f[369].Invoke(r),
        f[370].Invoke(r),f[371].Invoke(r),f[372].Invoke(r),f[373].Invoke(r),f[374].Invoke(r),f[375].Invoke(r),f[376].Invoke(r),f[377].Invoke(r),f[378].Invoke(r),f[379].Invoke(r),
        f[380].Invoke(r),f[381].Invoke(r),f[382].Invoke(r),f[383].Invoke(r),f[384].Invoke(r),f[385].Invoke(r),f[386].Invoke(r),f[387].Invoke(r),f[388].Invoke(r),f[389].Invoke(r),
        f[390].Invoke(r),f[391].Invoke(r),f[392].Invoke(r),f[393].Invoke(r),f[394].Invoke(r),f[395].Invoke(r),f[396].Invoke(r),f[397].Invoke(r),f[398].Invoke(r),f[399].Invoke(r),
        f[400].Invoke(r),f[401].Invoke(r),f[402].Invoke(r),f[403].Invoke(r),f[404].Invoke(r),f[405].Invoke(r),f[406].Invoke(r),f[407].Invoke(r),f[408].Invoke(r),f[409].Invoke(r),
        f[410].Invoke(r),f[411].Invoke(r),f[412].Invoke(r),f[413].Invoke(r),f[414].Invoke(r),f[415].Invoke(r),f[416].Invoke(r),f[417].Invoke(r),f[418].Invoke(r),f[419].Invoke(r),
        f[420].Invoke(r),f[421].Invoke(r),f[422].Invoke(r),f[423].Invoke(r),f[424].Invoke(r),f[425].Invoke(r),f[426].Invoke(r),f[427].Invoke(r),f[428].Invoke(r),f[429].Invoke(r),
        f[430].Invoke(r),f[431].Invoke(r),f[432].Invoke(r),f[433].Invoke(r),f[434].Invoke(r),f[435].Invoke(r),f[436].Invoke(r),f[437].Invoke(r),f[438].Invoke(r),f[439].Invoke(r),
        f[440].Invoke(r),f[441].Invoke(r),f[442].Invoke(r),f[443].Invoke(r),f[444].Invoke(r),f[445].Invoke(r),f[446].Invoke(r),f[447].Invoke(r),f[448].Invoke(r),f[449].Invoke(r),
        f[450].Invoke(r),f[451].Invoke(r),f[452].Invoke(r),f[453].Invoke(r),f[454].Invoke(r),f[455].Invoke(r),f[456].Invoke(r),f[457].Invoke(r),f[458].Invoke(r),f[459].Invoke(r),
        f[460].Invoke(r),f[461].Invoke(r),f[462].Invoke(r),f[463].Invoke(r),f[464].Invoke(r),f[465].Invoke(r),f[466].Invoke(r),f[467].Invoke(r),f[468].Invoke(r),f[469].Invoke(r),
        f[470].Invoke(r),f[471].Invoke(r),f[472].Invoke(r),f[473].Invoke(r),f[474].Invoke(r),f[475].Invoke(r),f[476].Invoke(r),f[477].Invoke(r),f[478].Invoke(r),f[479].Invoke(r),
        f[480].Invoke(r),f[481].Invoke(r),f[482].Invoke(r),f[483].Invoke(r),f[484].Invoke(r),f[485].Invoke(r),f[486].Invoke(r),f[487].Invoke(r),f[488].Invoke(r),f[489].Invoke(r),
        f[490].Invoke(r),f[491].Invoke(r),f[492].Invoke(r),f[493].Invoke(r),f[494].Invoke(r),f[495].Invoke(r),f[496].Invoke(r),f[497].Invoke(r),f[498].Invoke(r),f[499].Invoke(r),
        f[500].Invoke(r),f[501].Invoke(r),f[502].Invoke(r),f[503].Invoke(r),f[504].Invoke(r),f[505].Invoke(r),f[506].Invoke(r),f[507].Invoke(r),f[508].Invoke(r),f[509].Invoke(r),
        f[510].Invoke(r),f[511].Invoke(r),f[512].Invoke(r),f[513].Invoke(r),f[514].Invoke(r),f[515].Invoke(r),f[516].Invoke(r),f[517].Invoke(r),f[518].Invoke(r),f[519].Invoke(r),
        f[520].Invoke(r),f[521].Invoke(r),f[522].Invoke(r),f[523].Invoke(r),f[524].Invoke(r),f[525].Invoke(r),f[526].Invoke(r),f[527].Invoke(r),f[528].Invoke(r),f[529].Invoke(r),
        f[530].Invoke(r),f[531].Invoke(r),f[532].Invoke(r),f[533].Invoke(r),f[534].Invoke(r),f[535].Invoke(r),f[536].Invoke(r),f[537].Invoke(r),f[538].Invoke(r),f[539].Invoke(r),
        f[540].Invoke(r),f[541].Invoke(r),f[542].Invoke(r),f[543].Invoke(r),f[544].Invoke(r),f[545].Invoke(r),f[546].Invoke(r),f[547].Invoke(r),f[548].Invoke(r),f[549].Invoke(r),
        f[550].Invoke(r),f[551].Invoke(r),f[552].Invoke(r),f[553].Invoke(r),f[554].Invoke(r),f[555].Invoke(r),f[556].Invoke(r),f[557].Invoke(r),f[558].Invoke(r),f[559].Invoke(r),
        f[560].Invoke(r),f[561].Invoke(r),f[562].Invoke(r),f[563].Invoke(r),f[564].Invoke(r),f[565].Invoke(r),f[566].Invoke(r),f[567].Invoke(r),f[568].Invoke(r),f[569].Invoke(r),
        f[570].Invoke(r),f[571].Invoke(r),f[572].Invoke(r),f[573].Invoke(r),f[574].Invoke(r),f[575].Invoke(r),f[576].Invoke(r),f[577].Invoke(r),f[578].Invoke(r),f[579].Invoke(r),
        f[580].Invoke(r),f[581].Invoke(r),f[582].Invoke(r),f[583].Invoke(r),f[584].Invoke(r),f[585].Invoke(r),f[586].Invoke(r),f[587].Invoke(r),f[588].Invoke(r),f[589].Invoke(r),
        f[590].Invoke(r),f[591].Invoke(r),f[592].Invoke(r),f[593].Invoke(r),f[594].Invoke(r),f[595].Invoke(r),f[596].Invoke(r),f[597].Invoke(r),f[598].Invoke(r),f[599].Invoke(r),
        f[600].Invoke(r),f[601].Invoke(r),f[602].Invoke(r),f[603].Invoke(r),f[604].Invoke(r),f[605].Invoke(r),f[606].Invoke(r),f[607].Invoke(r),f[608].Invoke(r),f[609].Invoke(r),
        f[610].Invoke(r),f[611].Invoke(r),f[612].Invoke(r),f[613].Invoke(r),f[614].Invoke(r),f[615].Invoke(r),f[616].Invoke(r),f[617].Invoke(r),f[618].Invoke(r),f[619].Invoke(r),
        f[620].Invoke(r),f[621].Invoke(r),f[622].Invoke(r),f[623].Invoke(r),f[624].Invoke(r),f[625].Invoke(r),f[626].Invoke(r),f[627].Invoke(r),f[628].Invoke(r),f[629].Invoke(r),
        f[630].Invoke(r),f[631].Invoke(r),f[632].Invoke(r),f[633].Invoke(r),f[634].Invoke(r),f[635].Invoke(r),f[636].Invoke(r),f[637].Invoke(r),f[638].Invoke(r),f[639].Invoke(r),
        f[640].Invoke(r),f[641].Invoke(r),f[642].Invoke(r),f[643].Invoke(r),f[644].Invoke(r),f[645].Invoke(r),f[646].Invoke(r),f[647].Invoke(r),f[648].Invoke(r),f[649].Invoke(r),
        f[650].Invoke(r),f[651].Invoke(r),f[652].Invoke(r),f[653].Invoke(r),f[654].Invoke(r),f[655].Invoke(r),f[656].Invoke(r),f[657].Invoke(r),f[658].Invoke(r),f[659].Invoke(r),
        f[660].Invoke(r),f[661].Invoke(r),f[662].Invoke(r),f[663].Invoke(r),f[664].Invoke(r),f[665].Invoke(r),f[666].Invoke(r),f[667].Invoke(r),f[668].Invoke(r),f[669].Invoke(r),
        f[670].Invoke(r),f[671].Invoke(r),f[672].Invoke(r),f[673].Invoke(r),f[674].Invoke(r),f[675].Invoke(r),f[676].Invoke(r),f[677].Invoke(r),f[678].Invoke(r),f[679].Invoke(r),
        f[680].Invoke(r),f[681].Invoke(r),f[682].Invoke(r),f[683].Invoke(r),f[684].Invoke(r),f[685].Invoke(r),f[686].Invoke(r),f[687].Invoke(r),f[688].Invoke(r),f[689].Invoke(r),
        f[690].Invoke(r),f[691].Invoke(r),f[692].Invoke(r),f[693].Invoke(r),f[694].Invoke(r),f[695].Invoke(r),f[696].Invoke(r),f[697].Invoke(r),f[698].Invoke(r),f[699].Invoke(r),
        f[700].Invoke(r),f[701].Invoke(r),f[702].Invoke(r),f[703].Invoke(r),f[704].Invoke(r),f[705].Invoke(r),f[706].Invoke(r),f[707].Invoke(r),f[708].Invoke(r),f[709].Invoke(r),
        f[710].Invoke(r),f[711].Invoke(r),f[712].Invoke(r),f[713].Invoke(r),f[714].Invoke(r),f[715].Invoke(r),f[716].Invoke(r),f[717].Invoke(r),f[718].Invoke(r),f[719].Invoke(r),
        f[720].Invoke(r),f[721].Invoke(r),f[722].Invoke(r),f[723].Invoke(r),f[724].Invoke(r),f[725].Invoke(r),f[726].Invoke(r),f[727].Invoke(r),f[728].Invoke(r),f[729].Invoke(r),
        f[730].Invoke(r),f[731].Invoke(r),f[732].Invoke(r),f[733].Invoke(r),f[734].Invoke(r),f[735].Invoke(r),f[736].Invoke(r),f[737].Invoke(r),f[738].Invoke(r),f[739].Invoke(r),
        f[740].Invoke(r),f[741].Invoke(r),f[742].Invoke(r),f[743].Invoke(r),f[744].Invoke(r),f[745].Invoke(r),f[746].Invoke(r),f[747].Invoke(r),f[748].Invoke(r),f[749].Invoke(r),
        f[750].Invoke(r),f[751].Invoke(r),f[752].Invoke(r),f[753].Invoke(r),f[754].Invoke(r),f[755].Invoke(r),f[756].Invoke(r),f[757].Invoke(r),f[758].Invoke(r),f[759].Invoke(r),
        f[760].Invoke(r),f[761].Invoke(r),f[762].Invoke(r),f[763].Invoke(r),f[764].Invoke(r),f[765].Invoke(r),f[766].Invoke(r),f[767].Invoke(r),f[768].Invoke(r),f[769].Invoke(r),
        f[770].Invoke(r),f[771].Invoke(r),f[772].Invoke(r),f[773].Invoke(r),f[774].Invoke(r),f[775].Invoke(r),f[776].Invoke(r),f[777].Invoke(r),f[778].Invoke(r),f[779].Invoke(r),
        f[780].Invoke(r),f[781].Invoke(r),f[782].Invoke(r),f[783].Invoke(r),f[784].Invoke(r),f[785].Invoke(r),f[786].Invoke(r),f[787].Invoke(r),f[788].Invoke(r),f[789].Invoke(r),
        f[790].Invoke(r),f[791].Invoke(r),f[792].Invoke(r),f[793].Invoke(r),f[794].Invoke(r),f[795].Invoke(r),f[796].Invoke(r),f[797].Invoke(r),f[798].Invoke(r),f[799].Invoke(r),
        f[800].Invoke(r),f[801].Invoke(r),f[802].Invoke(r),f[803].Invoke(r),f[804].Invoke(r),f[805].Invoke(r),f[806].Invoke(r),f[807].Invoke(r),f[808].Invoke(r),f[809].Invoke(r),
        f[810].Invoke(r),f[811].Invoke(r),f[812].Invoke(r),f[813].Invoke(r),f[814].Invoke(r),f[815].Invoke(r),f[816].Invoke(r),f[817].Invoke(r),f[818].Invoke(r),f[819].Invoke(r),
        f[820].Invoke(r),f[821].Invoke(r),f[822].Invoke(r),f[823].Invoke(r),f[824].Invoke(r),f[825].Invoke(r),f[826].Invoke(r),f[827].Invoke(r),f[828].Invoke(r),f[829].Invoke(r),
        f[830].Invoke(r),f[831].Invoke(r),f[832].Invoke(r),f[833].Invoke(r),f[834].Invoke(r),f[835].Invoke(r),f[836].Invoke(r),f[837].Invoke(r),f[838].Invoke(r),f[839].Invoke(r),
        f[840].Invoke(r),f[841].Invoke(r),f[842].Invoke(r),f[843].Invoke(r),f[844].Invoke(r),f[845].Invoke(r),f[846].Invoke(r),f[847].Invoke(r),f[848].Invoke(r),f[849].Invoke(r),
        f[850].Invoke(r),f[851].Invoke(r),f[852].Invoke(r),f[853].Invoke(r),f[854].Invoke(r),f[855].Invoke(r),f[856].Invoke(r),f[857].Invoke(r),f[858].Invoke(r),f[859].Invoke(r),
        f[860].Invoke(r),f[861].Invoke(r),f[862].Invoke(r),f[863].Invoke(r),f[864].Invoke(r),f[865].Invoke(r),f[866].Invoke(r),f[867].Invoke(r),f[868].Invoke(r),f[869].Invoke(r),
        f[870].Invoke(r),f[871].Invoke(r),f[872].Invoke(r),f[873].Invoke(r),f[874].Invoke(r),f[875].Invoke(r),f[876].Invoke(r),f[877].Invoke(r),f[878].Invoke(r),f[879].Invoke(r),
        f[880].Invoke(r),f[881].Invoke(r),f[882].Invoke(r),f[883].Invoke(r),f[884].Invoke(r),f[885].Invoke(r),f[886].Invoke(r),f[887].Invoke(r),f[888].Invoke(r),f[889].Invoke(r),
        f[890].Invoke(r),f[891].Invoke(r),f[892].Invoke(r),f[893].Invoke(r)
    };
    }
    }
}
