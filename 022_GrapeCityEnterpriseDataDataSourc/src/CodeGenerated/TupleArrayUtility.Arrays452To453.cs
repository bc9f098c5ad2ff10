/*
 * Turns a sequence into a materialized array of rows, where each row is an object array holding
 * one value per selector, computed by running every selector in the list on that element. The
 * single extension method looks at how many selectors it was given, picks a branch that builds
 * rows of exactly that width, and rejects any other width with NotSupportedException. Each branch
 * runs the whole sequence once through Select and ToArray, so enumeration and every selector call
 * happen before the method returns. The returned object[] holds object[] rows, which callers
 * unpack by casting each element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// The list f is read only by index, and its Count decides the row width; query supplies
        /// the rows. ToArray turns IEnumerable&lt;object[]&gt; into object[][], and C# array
        /// covariance lets that be returned as object[], so each element of the result is a whole
        /// object[] row, not a single value. Example: three source elements and 452 selectors give
        /// a result of Length 3 whose element [1] is an object[452], and whose [1][5] equals f[5]
        /// applied to the second element. A null query makes Select throw ArgumentNullException,
        /// and a null f fails at f.Count.
        /// </summary>
        public static object[] ToTupleArray<Tin>(this IEnumerable<Tin> query, List<Func<Tin, object>> f)
        {
            // The width check runs before query is touched, so an unsupported count throws even
            // when the sequence is empty, and in that case nothing in query is enumerated and no
            // selector is invoked. Only counts matching a case label are accepted; 0, 451, 454 and
            // every other value go to default. The match is on Count alone, so a delegate that
            // appears twice in f is counted twice and widens the row just like two distinct
            // selectors would.
            switch (f.Count)
            {
                // Width 452: every row gets slots 0 through 451, and slot i is always filled from
                // f[i], so the column order of the output follows the order of f. Row order
                // follows the enumeration order of query, since Select and ToArray both keep it.
                // An empty query yields an array of Length 0 without calling any selector, so the
                // width check above is the only thing that can fail for empty input.
                case 452:
                    {
                        // Select alone is lazy; the ToArray ending this expression is what
                        // enumerates query, once, inside this call, so side effects of enumeration
                        // and of the selectors happen here, not later. The lambda reads f by index
                        // on every row instead of copying the delegates first, so f must keep at
                        // least 452 entries while enumeration runs. C# evaluates array initializer
                        // elements left to right, so f[0] runs before f[1] and so on to f[451]; a
                        // selector that throws stops the row there, the exception leaves ToArray,
                        // and rows already built are discarded. A null entry in f throws
                        // NullReferenceException on the first row, not before.
                        return query.Select(r =>
                       new object[452] {
           f[0].Invoke(r),f[1].Invoke(r),f[2].Invoke(r),f[3].Invoke(r),f[4].Invoke(r),f[5].Invoke(r),
f[6].Invoke(r),f[7].Invoke(r),f[8].Invoke(r),f[9].Invoke(r),f[10].Invoke(r),f[11].Invoke(r),
f[12].Invoke(r),f[13].Invoke(r),f[14].Invoke(r),f[15].Invoke(r),f[16].Invoke(r),f[17].Invoke(r),
f[18].Invoke(r),f[19].Invoke(r),f[20].Invoke(r),f[21].Invoke(r),f[22].Invoke(r),f[23].Invoke(r),
f[24].Invoke(r),f[25].Invoke(r),f[26].Invoke(r),f[27].Invoke(r),f[28].Invoke(r),f[29].Invoke(r),
f[30].Invoke(r),f[31].Invoke(r),f[32].Invoke(r),f[33].Invoke(r),f[34].Invoke(r),f[35].Invoke(r),
f[36].Invoke(r),f[37].Invoke(r),f[38].Invoke(r),f[39].Invoke(r),f[40].Invoke(r),f[41].Invoke(r),
f[42].Invoke(r),f[43].Invoke(r),f[44].Invoke(r),f[45].Invoke(r),f[46].Invoke(r),f[47].Invoke(r),
f[48].Invoke(r),f[49].Invoke(r),f[50].Invoke(r),f[51].Invoke(r),f[52].Invoke(r),f[53].Invoke(r),
f[54].Invoke(r),f[55].Invoke(r),f[56].Invoke(r),f[57].Invoke(r),f[58].Invoke(r),f[59].Invoke(r),
f[60].Invoke(r),f[61].Invoke(r),f[62].Invoke(r),f[63].Invoke(r),f[64].Invoke(r),f[65].Invoke(r),
f[66].Invoke(r),f[67].Invoke(r),f[68].Invoke(r),f[69].Invoke(r),f[70].Invoke(r),f[71].Invoke(r),
f[72].Invoke(r),f[73].Invoke(r),f[74].Invoke(r),f[75].Invoke(r),f[76].Invoke(r),f[77].Invoke(r),
f[78].Invoke(r),f[79].Invoke(r),f[80].Invoke(r),f[81].Invoke(r),f[82].Invoke(r),f[83].Invoke(r),
f[84].Invoke(r),f[85].Invoke(r),f[86].Invoke(r),f[87].Invoke(r),f[88].Invoke(r),f[89].Invoke(r),
f[90].Invoke(r),f[91].Invoke(r),f[92].Invoke(r),f[93].Invoke(r),f[94].Invoke(r),f[95].Invoke(r),
f[96].Invoke(r),f[97].Invoke(r),f[98].Invoke(r),f[99].Invoke(r),f[100].Invoke(r),f[101].Invoke(r),
f[102].Invoke(r),f[103].Invoke(r),f[104].Invoke(r),f[105].Invoke(r),f[106].Invoke(r),f[107].Invoke(r),
f[108].Invoke(r),f[109].Invoke(r),f[110].Invoke(r),f[111].Invoke(r),f[112].Invoke(r),f[113].Invoke(r),
f[114].Invoke(r),f[115].Invoke(r),f[116].Invoke(r),f[117].Invoke(r),f[118].Invoke(r),f[119].Invoke(r),
f[120].Invoke(r),f[121].Invoke(r),f[122].Invoke(r),f[123].Invoke(r),f[124].Invoke(r),f[125].Invoke(r),
f[126].Invoke(r),f[127].Invoke(r),f[128].Invoke(r),f[129].Invoke(r),f[130].Invoke(r),f[131].Invoke(r),
f[132].Invoke(r),f[133].Invoke(r),f[134].Invoke(r),f[135].Invoke(r),f[136].Invoke(r),f[137].Invoke(r),
f[138].Invoke(r),f[139].Invoke(r),f[140].Invoke(r),f[141].Invoke(r),f[142].Invoke(r),f[143].Invoke(r),
f[144].Invoke(r),f[145].Invoke(r),f[146].Invoke(r),f[147].Invoke(r),f[148].Invoke(r),f[149].Invoke(r),
f[150].Invoke(r),f[151].Invoke(r),f[152].Invoke(r),f[153].Invoke(r),f[154].Invoke(r),f[155].Invoke(r),
f[156].Invoke(r),f[157].Invoke(r),f[158].Invoke(r),f[159].Invoke(r),f[160].Invoke(r),f[161].Invoke(r),
f[162].Invoke(r),f[163].Invoke(r),f[164].Invoke(r),f[165].Invoke(r),f[166].Invoke(r),f[167].Invoke(r),
f[168].Invoke(r),f[169].Invoke(r),f[170].Invoke(r),f[171].Invoke(r),f[172].Invoke(r),f[173].Invoke(r),
f[174].Invoke(r),f[175].Invoke(r),f[176].Invoke(r),f[177].Invoke(r),f[178].Invoke(r),f[179].Invoke(r),
f[180].Invoke(r),f[181].Invoke(r),f[182].Invoke(r),f[183].Invoke(r),f[184].Invoke(r),f[185].Invoke(r),
f[186].Invoke(r),f[187].Invoke(r),f[188].Invoke(r),f[189].Invoke(r),f[190].Invoke(r),f[191].Invoke(r),
f[192].Invoke(r),f[193].Invoke(r),f[194].Invoke(r),f[195].Invoke(r),f[196].Invoke(r),f[197].Invoke(r),
f[198].Invoke(r),f[199].Invoke(r),f[200].Invoke(r),f[201].Invoke(r),f[202].Invoke(r),f[203].Invoke(r),
f[204].Invoke(r),f[205].Invoke(r),f[206].Invoke(r),f[207].Invoke(r),f[208].Invoke(r),f[209].Invoke(r),
f[210].Invoke(r),f[211].Invoke(r),f[212].Invoke(r),f[213].Invoke(r),f[214].Invoke(r),f[215].Invoke(r),
f[216].Invoke(r),f[217].Invoke(r),f[218].Invoke(r),f[219].Invoke(r),f[220].Invoke(r),f[221].Invoke(r),
f[222].Invoke(r),f[223].Invoke(r),f[224].Invoke(r),f[225].Invoke(r),f[226].Invoke(r),f[227].Invoke(r),
f[228].Invoke(r),f[229].Invoke(r),f[230].Invoke(r),f[231].Invoke(r),f[232].Invoke(r),f[233].Invoke(r),
f[234].Invoke(r),f[235].Invoke(r),f[236].Invoke(r),f[237].Invoke(r),f[238].Invoke(r),f[239].Invoke(r),
f[240].Invoke(r),f[241].Invoke(r),f[242].Invoke(r),f[243].Invoke(r),f[244].Invoke(r),f[245].Invoke(r),
f[246].Invoke(r),f[247].Invoke(r),f[248].Invoke(r),f[249].Invoke(r),f[250].Invoke(r),f[251].Invoke(r),
f[252].Invoke(r),f[253].Invoke(r),f[254].Invoke(r),f[255].Invoke(r),f[256].Invoke(r),f[257].Invoke(r),
f[258].Invoke(r),f[259].Invoke(r),f[260].Invoke(r),f[261].Invoke(r),f[262].Invoke(r),f[263].Invoke(r),
f[264].Invoke(r),f[265].Invoke(r),f[266].Invoke(r),f[267].Invoke(r),f[268].Invoke(r),f[269].Invoke(r),
f[270].Invoke(r),f[271].Invoke(r),f[272].Invoke(r),f[273].Invoke(r),f[274].Invoke(r),f[275].Invoke(r),
f[276].Invoke(r),f[277].Invoke(r),f[278].Invoke(r),f[279].Invoke(r),f[280].Invoke(r),f[281].Invoke(r),
f[282].Invoke(r),f[283].Invoke(r),f[284].Invoke(r),f[285].Invoke(r),f[286].Invoke(r),f[287].Invoke(r),
f[288].Invoke(r),f[289].Invoke(r),f[290].Invoke(r),f[291].Invoke(r),f[292].Invoke(r),f[293].Invoke(r),
f[294].Invoke(r),f[295].Invoke(r),f[296].Invoke(r),f[297].Invoke(r),f[298].Invoke(r),f[299].Invoke(r),
f[300].Invoke(r),f[301].Invoke(r),f[302].Invoke(r),f[303].Invoke(r),f[304].Invoke(r),f[305].Invoke(r),
f[306].Invoke(r),f[307].Invoke(r),f[308].Invoke(r),f[309].Invoke(r),f[310].Invoke(r),f[311].Invoke(r),
f[312].Invoke(r),f[313].Invoke(r),f[314].Invoke(r),f[315].Invoke(r),f[316].Invoke(r),f[317].Invoke(r),
f[318].Invoke(r),f[319].Invoke(r),f[320].Invoke(r),f[321].Invoke(r),f[322].Invoke(r),f[323].Invoke(r),
f[324].Invoke(r),f[325].Invoke(r),f[326].Invoke(r),f[327].Invoke(r),f[328].Invoke(r),f[329].Invoke(r),
f[330].Invoke(r),f[331].Invoke(r),f[332].Invoke(r),f[333].Invoke(r),f[334].Invoke(r),f[335].Invoke(r),
f[336].Invoke(r),f[337].Invoke(r),f[338].Invoke(r),f[339].Invoke(r),f[340].Invoke(r),f[341].Invoke(r),
f[342].Invoke(r),f[343].Invoke(r),f[344].Invoke(r),f[345].Invoke(r),f[346].Invoke(r),f[347].Invoke(r),
f[348].Invoke(r),f[349].Invoke(r),f[350].Invoke(r),f[351].Invoke(r),f[352].Invoke(r),f[353].Invoke(r),
f[354].Invoke(r),f[355].Invoke(r),f[356].Invoke(r),f[357].Invoke(r),f[358].Invoke(r),f[359].Invoke(r),
f[360].Invoke(r),f[361].Invoke(r),f[362].Invoke(r),f[363].Invoke(r),f[364].Invoke(r),f[365].Invoke(r),
f[366].Invoke(r),f[367].Invoke(r),f[368].Invoke(r),f[369].Invoke(r),f[370].Invoke(r),f[371].Invoke(r),
f[372].Invoke(r),f[373].Invoke(r),f[374].Invoke(r),f[375].Invoke(r),f[376].Invoke(r),f[377].Invoke(r),
f[378].Invoke(r),f[379].Invoke(r),f[380].Invoke(r),f[381].Invoke(r),f[382].Invoke(r),f[383].Invoke(r),
f[384].Invoke(r),f[385].Invoke(r),f[386].Invoke(r),f[387].Invoke(r),f[388].Invoke(r),f[389].Invoke(r),
f[390].Invoke(r),f[391].Invoke(r),f[392].Invoke(r),f[393].Invoke(r),f[394].Invoke(r),f[395].Invoke(r),
f[396].Invoke(r),f[397].Invoke(r),f[398].Invoke(r),f[399].Invoke(r),f[400].Invoke(r),f[401].Invoke(r),
f[402].Invoke(r),f[403].Invoke(r),f[404].Invoke(r),f[405].Invoke(r),f[406].Invoke(r),f[407].Invoke(r),
f[408].Invoke(r),f[409].Invoke(r),f[410].Invoke(r),f[411].Invoke(r),f[412].Invoke(r),f[413].Invoke(r),
f[414].Invoke(r),f[415].Invoke(r),f[416].Invoke(r),f[417].Invoke(r),f[418].Invoke(r),f[419].Invoke(r),
f[420].Invoke(r),f[421].Invoke(r),f[422].Invoke(r),f[423].Invoke(r),f[424].Invoke(r),f[425].Invoke(r),
f[426].Invoke(r),f[427].Invoke(r),f[428].Invoke(r),f[429].Invoke(r),f[430].Invoke(r),f[431].Invoke(r),
f[432].Invoke(r),f[433].Invoke(r),f[434].Invoke(r),f[435].Invoke(r),f[436].Invoke(r),f[437].Invoke(r),
f[438].Invoke(r),f[439].Invoke(r),f[440].Invoke(r),f[441].Invoke(r),f[442].Invoke(r),f[443].Invoke(r),
f[444].Invoke(r),f[445].Invoke(r),f[446].Invoke(r),f[447].Invoke(r),f[448].Invoke(r),f[449].Invoke(r),
f[450].Invoke(r),f[451].Invoke(r)
                       }).ToArray();
                    }
                // Width 453 mirrors the 452 branch with one more slot; slot 452 is filled by
                // f[452], the last selector in the list. Example: with 453 selectors and two
                // source elements, the result has Length 2, each row has Length 453, and [0][452]
                // is f[452] applied to the first element. The array size in the new expression and
                // the number of initializer entries must agree, or the code will not compile, so a
                // change to one branch's width has to touch both.
                case 453:
                    {
                        // Same single-pass, in-order evaluation as the 452 branch: each of the 453
                        // selectors runs once per element, in index order, during ToArray, so n
                        // elements cost 453 × n delegate calls, for example 906 for two elements.
                        // As there, f is indexed per row, and any exception from a selector, or a
                        // null entry in f, aborts the whole call with no partial result returned
                        // to the caller.
                        return query.Select(r =>
                       new object[453] {
           f[0].Invoke(r),f[1].Invoke(r),f[2].Invoke(r),f[3].Invoke(r),f[4].Invoke(r),f[5].Invoke(r),
f[6].Invoke(r),f[7].Invoke(r),f[8].Invoke(r),f[9].Invoke(r),f[10].Invoke(r),f[11].Invoke(r),
f[12].Invoke(r),f[13].Invoke(r),f[14].Invoke(r),f[15].Invoke(r),f[16].Invoke(r),f[17].Invoke(r),
f[18].Invoke(r),f[19].Invoke(r),f[20].Invoke(r),f[21].Invoke(r),f[22].Invoke(r),f[23].Invoke(r),
f[24].Invoke(r),f[25].Invoke(r),f[26].Invoke(r),f[27].Invoke(r),f[28].Invoke(r),f[29].Invoke(r),
f[30].Invoke(r),f[31].Invoke(r),f[32].Invoke(r),f[33].Invoke(r),f[34].Invoke(r),f[35].Invoke(r),
f[36].Invoke(r),f[37].Invoke(r),f[38].Invoke(r),f[39].Invoke(r),f[40].Invoke(r),f[41].Invoke(r),
f[42].Invoke(r),f[43].Invoke(r),f[44].Invoke(r),f[45].Invoke(r),f[46].Invoke(r),f[47].Invoke(r),
f[48].Invoke(r),f[49].Invoke(r),f[50].Invoke(r),f[51].Invoke(r),f[52].Invoke(r),f[53].Invoke(r),
f[54].Invoke(r),f[55].Invoke(r),f[56].Invoke(r),f[57].Invoke(r),f[58].Invoke(r),f[59].Invoke(r),
f[60].Invoke(r),f[61].Invoke(r),f[62].Invoke(r),f[63].Invoke(r),f[64].Invoke(r),f[65].Invoke(r),
f[66].Invoke(r),f[67].Invoke(r),f[68].Invoke(r),f[69].Invoke(r),f[70].Invoke(r),f[71].Invoke(r),
f[72].Invoke(r),f[73].Invoke(r),f[74].Invoke(r),f[75].Invoke(r),f[76].Invoke(r),f[77].Invoke(r),
f[78].Invoke(r),f[79].Invoke(r),f[80].Invoke(r),f[81].Invoke(r),f[82].Invoke(r),f[83].Invoke(r),
f[84].Invoke(r),f[85].Invoke(r),f[86].Invoke(r),f[87].Invoke(r),f[88].Invoke(r),f[89].Invoke(r),
f[90].Invoke(r),f[91].Invoke(r),f[92].Invoke(r),f[93].Invoke(r),f[94].Invoke(r),f[95].Invoke(r),
f[96].Invoke(r),f[97].Invoke(r),f[98].Invoke(r),f[99].Invoke(r),f[100].Invoke(r),f[101].Invoke(r),
f[102].Invoke(r),f[103].Invoke(r),f[104].Invoke(r),f[105].Invoke(r),f[106].Invoke(r),f[107].Invoke(r),
f[108].Invoke(r),f[109].Invoke(r),f[110].Invoke(r),f[111].Invoke(r),f[112].Invoke(r),f[113].Invoke(r),
f[114].Invoke(r),f[115].Invoke(r),f[116].Invoke(r),f[117].Invoke(r),f[118].Invoke(r),f[119].Invoke(r),
f[120].Invoke(r),f[121].Invoke(r),f[122].Invoke(r),f[123].Invoke(r),f[124].Invoke(r),f[125].Invoke(r),
f[126].Invoke(r),f[127].Invoke(r),f[128].Invoke(r),f[129].Invoke(r),f[130].Invoke(r),f[131].Invoke(r),
f[132].Invoke(r),f[133].Invoke(r),f[134].Invoke(r),f[135].Invoke(r),f[136].Invoke(r),f[137].Invoke(r),
f[138].Invoke(r),f[139].Invoke(r),f[140].Invoke(r),f[141].Invoke(r),f[142].Invoke(r),f[143].Invoke(r),
f[144].Invoke(r),f[145].Invoke(r),f[146].Invoke(r),f[147].Invoke(r),f[148].Invoke(r),f[149].Invoke(r),
f[150].Invoke(r),f[151].Invoke(r),f[152].Invoke(r),f[153].Invoke(r),f[154].Invoke(r),f[155].Invoke(r),
f[156].Invoke(r),f[157].Invoke(r),f[158].Invoke(r),f[159].Invoke(r),f[160].Invoke(r),f[161].Invoke(r),
f[162].Invoke(r),f[163].Invoke(r),f[164].Invoke(r),f[165].Invoke(r),f[166].Invoke(r),f[167].Invoke(r),
f[168].Invoke(r),f[169].Invoke(r),f[170].Invoke(r),f[171].Invoke(r),f[172].Invoke(r),f[173].Invoke(r),
f[174].Invoke(r),f[175].Invoke(r),f[176].Invoke(r),f[177].Invoke(r),f[178].Invoke(r),f[179].Invoke(r),
f[180].Invoke(r),f[181].Invoke(r),f[182].Invoke(r),f[183].Invoke(r),f[184].Invoke(r),f[185].Invoke(r),
f[186].Invoke(r),f[187].Invoke(r),f[188].Invoke(r),f[189].Invoke(r),f[190].Invoke(r),f[191].Invoke(r),
f[192].Invoke(r),f[193].Invoke(r),f[194].Invoke(r),f[195].Invoke(r),f[196].Invoke(r),f[197].Invoke(r),
f[198].Invoke(r),f[199].Invoke(r),f[200].Invoke(r),f[201].Invoke(r),f[202].Invoke(r),f[203].Invoke(r),
f[204].Invoke(r),f[205].Invoke(r),f[206].Invoke(r),f[207].Invoke(r),f[208].Invoke(r),f[209].Invoke(r),
f[210].Invoke(r),f[211].Invoke(r),f[212].Invoke(r),f[213].Invoke(r),f[214].Invoke(r),f[215].Invoke(r),
f[216].Invoke(r),f[217].Invoke(r),f[218].Invoke(r),f[219].Invoke(r),f[220].Invoke(r),f[221].Invoke(r),
f[222].Invoke(r),f[223].Invoke(r),f[224].Invoke(r),f[225].Invoke(r),f[226].Invoke(r),f[227].Invoke(r),
f[228].Invoke(r),f[229].Invoke(r),f[230].Invoke(r),f[231].Invoke(r),f[232].Invoke(r),f[233].Invoke(r),
f[234].Invoke(r),f[235].Invoke(r),f[236].Invoke(r),f[237].Invoke(r),f[238].Invoke(r),f[239].Invoke(r),
f[240].Invoke(r),f[241].Invoke(r),f[242].Invoke(r),f[243].Invoke(r),f[244].Invoke(r),f[245].Invoke(r),
f[246].Invoke(r),f[247].Invoke(r),f[248].Invoke(r),f[249].Invoke(r),f[250].Invoke(r),f[251].Invoke(r),
f[252].Invoke(r),f[253].Invoke(r),f[254].Invoke(r),f[255].Invoke(r),f[256].Invoke(r),f[257].Invoke(r),
f[258].Invoke(r),f[259].Invoke(r),f[260].Invoke(r),f[261].Invoke(r),f[262].Invoke(r),f[263].Invoke(r),
f[264].Invoke(r),f[265].Invoke(r),f[266].Invoke(r),f[267].Invoke(r),f[268].Invoke(r),f[269].Invoke(r),
f[270].Invoke(r),f[271].Invoke(r),f[272].Invoke(r),f[273].Invoke(r),f[274].Invoke(r),f[275].Invoke(r),
f[276].Invoke(r),f[277].Invoke(r),f[278].Invoke(r),f[279].Invoke(r),f[280].Invoke(r),f[281].Invoke(r),
f[282].Invoke(r),f[283].Invoke(r),f[284].Invoke(r),f[285].Invoke(r),f[286].Invoke(r),f[287].Invoke(r),
f[288].Invoke(r),f[289].Invoke(r),f[290].Invoke(r),f[291].Invoke(r),f[292].Invoke(r),f[293].Invoke(r),
f[294].Invoke(r),f[295].Invoke(r),f[296].Invoke(r),f[297].Invoke(r),f[298].Invoke(r),f[299].Invoke(r),
f[300].Invoke(r),f[301].Invoke(r),f[302].Invoke(r),f[303].Invoke(r),f[304].Invoke(r),f[305].Invoke(r),
f[306].Invoke(r),f[307].Invoke(r),f[308].Invoke(r),f[309].Invoke(r),f[310].Invoke(r),f[311].Invoke(r),
f[312].Invoke(r),f[313].Invoke(r),f[314].Invoke(r),f[315].Invoke(r),f[316].Invoke(r),f[317].Invoke(r),
f[318].Invoke(r),f[319].Invoke(r),f[320].Invoke(r),f[321].Invoke(r),f[322].Invoke(r),f[323].Invoke(r),
f[324].Invoke(r),f[325].Invoke(r),f[326].Invoke(r),f[327].Invoke(r),f[328].Invoke(r),f[329].Invoke(r),
f[330].Invoke(r),f[331].Invoke(r),f[332].Invoke(r),f[333].Invoke(r),f[334].Invoke(r),f[335].Invoke(r),
f[336].Invoke(r),f[337].Invoke(r),f[338].Invoke(r),f[339].Invoke(r),f[340].Invoke(r),f[341].Invoke(r),
f[342].Invoke(r),f[343].Invoke(r),f[344].Invoke(r),f[345].Invoke(r),f[346].Invoke(r),f[347].Invoke(r),
f[348].Invoke(r),f[349].Invoke(r),f[350].Invoke(r),f[351].Invoke(r),f[352].Invoke(r),f[353].Invoke(r),
f[354].Invoke(r),f[355].Invoke(r),f[356].Invoke(r),f[357].Invoke(r),f[358].Invoke(r),f[359].Invoke(r),
f[360].Invoke(r),f[361].Invoke(r),f[362].Invoke(r),f[363].Invoke(r),f[364].Invoke(r),f[365].Invoke(r),
f[366].Invoke(r),f[367].Invoke(r),f[368].Invoke(r),f[369].Invoke(r),f[370].Invoke(r),f[371].Invoke(r),
f[372].Invoke(r),f[373].Invoke(r),f[374].Invoke(r),f[375].Invoke(r),f[376].Invoke(r),f[377].Invoke(r),
f[378].Invoke(r),f[379].Invoke(r),f[380].Invoke(r),f[381].Invoke(r),f[382].Invoke(r),f[383].Invoke(r),
f[384].Invoke(r),f[385].Invoke(r),f[386].Invoke(r),f[387].Invoke(r),f[388].Invoke(r),f[389].Invoke(r),
f[390].Invoke(r),f[391].Invoke(r),f[392].Invoke(r),f[393].Invoke(r),f[394].Invoke(r),f[395].Invoke(r),
f[396].Invoke(r),f[397].Invoke(r),f[398].Invoke(r),f[399].Invoke(r),f[400].Invoke(r),f[401].Invoke(r),
f[402].Invoke(r),f[403].Invoke(r),f[404].Invoke(r),f[405].Invoke(r),f[406].Invoke(r),f[407].Invoke(r),
f[408].Invoke(r),f[409].Invoke(r),f[410].Invoke(r),f[411].Invoke(r),f[412].Invoke(r),f[413].Invoke(r),
f[414].Invoke(r),f[415].Invoke(r),f[416].Invoke(r),f[417].Invoke(r),f[418].Invoke(r),f[419].Invoke(r),
f[420].Invoke(r),f[421].Invoke(r),f[422].Invoke(r),f[423].Invoke(r),f[424].Invoke(r),f[425].Invoke(r),
f[426].Invoke(r),f[427].Invoke(r),f[428].Invoke(r),f[429].Invoke(r),f[430].Invoke(r),f[431].Invoke(r),
f[432].Invoke(r),f[433].Invoke(r),f[434].Invoke(r),f[435].Invoke(r),f[436].Invoke(r),f[437].Invoke(r),
f[438].Invoke(r),f[439].Invoke(r),f[440].Invoke(r),f[441].Invoke(r),f[442].Invoke(r),f[443].Invoke(r),
f[444].Invoke(r),f[445].Invoke(r),f[446].Invoke(r),f[447].Invoke(r),f[448].Invoke(r),f[449].Invoke(r),
f[450].Invoke(r),f[451].Invoke(r),f[452].Invoke(r)
                       }).ToArray();
                    }
                // The exception is built with no arguments, so it carries the default message and
                // not the count that was rejected; a caller that needs to know why must compare
                // f.Count itself. It is raised at call time rather than during later enumeration,
                // because the switch runs eagerly and only a matched branch ever builds a Select
                // pipeline over query.
                default: throw new NotSupportedException();
            }
        }
    }
}
