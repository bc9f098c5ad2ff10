/*
 * Turns an array of per-field selector delegates into one delegate that maps an input value to an
 * object array of fixed width 781, with one slot per selector. ToObjects copies the selectors into
 * a list once and returns a lambda that captures that list. Each call of the lambda runs selectors
 * 0 through 780 against the same input and stores their results in index order. The copied list is
 * the only state; every call of the returned delegate shares it and only reads it. Too few
 * selectors, or a null one, fails only when the returned delegate runs, not when ToObjects is
 * called.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {
  /// <summary>
  /// Holds only the ToObjects extension method and has no fields, so the only thing that outlives a
  /// call is the list captured inside each returned delegate. Because the class is static and
  /// non-generic, ToObjects can be called as an extension on any Func&lt;Tin, object&gt;[] wherever
  /// this namespace is imported.
  /// </summary>
  public static class TupleArrayUtility {
    #region ConvertToObjets
    #region Delegate Extension
    /// <summary>
    /// Builds the input-to-array delegate, whose width is always 781 whatever funcArray.Length is.
    /// Example: with 781 selectors where selector i returns field i of a record, calling the result
    /// on record x gives an object[781] whose slot 5 holds funcArray[5](x). With 800 entries,
    /// entries 781 to 799 are never called. With 780 entries, ToObjects still returns, but each
    /// call of the delegate runs selectors 0 to 779 and then throws ArgumentOutOfRangeException
    /// when it reads index 780. A null funcArray throws ArgumentNullException here, from the List
    /// constructor.
    /// </summary>
    public static Func<Tin, object[]> ToObjects<Tin>(this Func<Tin, object>[] funcArray) {
      // Copying into a new list gives the returned delegate its own snapshot of the selectors, so
      // replacing an element of the caller's array afterwards does not change which selector runs
      // for that slot. Nothing modifies this list after this line, so concurrent calls of the
      // returned delegate only read it.
      var result = new List<Func<Tin, object>>(funcArray);
      // Each call allocates a fresh object[781], so a caller can keep or change the array it gets
      // without affecting later calls. The array initializer evaluates its elements left to right,
      // so selectors run strictly in index order 0, 1, 2 up to 780, and any side effects they have
      // happen in that order. A null selector throws NullReferenceException when its slot is
      // reached, after the earlier selectors have run. If any selector throws, no array is
      // returned and the later selectors do not run. Value-type results are boxed into their
      // slots.
      return r => new object[] {
        result [0] (r), result [1] (r), result [2] (r), result [3] (r), result [4] (r), result [5] (r), result [6] (r), result [7] (r), result [8] (r), result [9] (r),
        result [10] (r), result [11] (r), result [12] (r), result [13] (r), result [14] (r), result [15] (r), result [16] (r), result [17] (r), result [18] (r), result [19] (r),
        result [20] (r), result [21] (r), result [22] (r), result [23] (r), result [24] (r), result [25] (r), result [26] (r), result [27] (r), result [28] (r), result [29] (r),
        result [30] (r), result [31] (r), result [32] (r), result [33] (r), result [34] (r), result [35] (r), result [36] (r), result [37] (r), result [38] (r), result [39] (r),
        result [40] (r), result [41] (r), result [42] (r), result [43] (r), result [44] (r), result [45] (r), result [46] (r), result [47] (r), result [48] (r), result [49] (r),
        result [50] (r), result [51] (r), result [52] (r), result [53] (r), result [54] (r), result [55] (r), result [56] (r), result [57] (r), result [58] (r), result [59] (r),
        result [60] (r), result [61] (r), result [62] (r), result [63] (r), result [64] (r), result [65] (r), result [66] (r), result [67] (r), result [68] (r), result [69] (r),
        result [70] (r), result [71] (r), result [72] (r), result [73] (r), result [74] (r), result [75] (r), result [76] (r), result [77] (r), result [78] (r), result [79] (r),
        result [80] (r), result [81] (r), result [82] (r), result [83] (r), result [84] (r), result [85] (r), result [86] (r), result [87] (r), result [88] (r), result [89] (r),
        result [90] (r), result [91] (r), result [92] (r), result [93] (r), result [94] (r), result [95] (r), result [96] (r), result [97] (r), result [98] (r), result [99] (r),
        result [100] (r), result [101] (r), result [102] (r), result [103] (r), result [104] (r), result [105] (r), result [106] (r), result [107] (r), result [108] (r), result [109] (r),
        result [110] (r), result [111] (r), result [112] (r), result [113] (r), result [114] (r), result [115] (r), result [116] (r), result [117] (r), result [118] (r), result [119] (r),
        result [120] (r), result [121] (r), result [122] (r), result [123] (r), result [124] (r), result [125] (r), result [126] (r), result [127] (r), result [128] (r), result [129] (r),
        result [130] (r), result [131] (r), result [132] (r), result [133] (r), result [134] (r), result [135] (r), result [136] (r), result [137] (r), result [138] (r), result [139] (r),
        result [140] (r), result [141] (r), result [142] (r), result [143] (r), result [144] (r), result [145] (r), result [146] (r), result [147] (r), result [148] (r), result [149] (r),
        result [150] (r), result [151] (r), result [152] (r), result [153] (r), result [154] (r), result [155] (r), result [156] (r), result [157] (r), result [158] (r), result [159] (r),
        result [160] (r), result [161] (r), result [162] (r), result [163] (r), result [164] (r), result [165] (r), result [166] (r), result [167] (r), result [168] (r), result [169] (r),
        result [170] (r), result [171] (r), result [172] (r), result [173] (r), result [174] (r), result [175] (r), result [176] (r), result [177] (r), result [178] (r), result [179] (r),
        result [180] (r), result [181] (r), result [182] (r), result [183] (r), result [184] (r), result [185] (r), result [186] (r), result [187] (r), result [188] (r), result [189] (r),
        result [190] (r), result [191] (r), result [192] (r), result [193] (r), result [194] (r), result [195] (r), result [196] (r), result [197] (r), result [198] (r), result [199] (r),
        result [200] (r), result [201] (r), result [202] (r), result [203] (r), result [204] (r), result [205] (r), result [206] (r), result [207] (r), result [208] (r), result [209] (r),
        result [210] (r), result [211] (r), result [212] (r), result [213] (r), result [214] (r), result [215] (r), result [216] (r), result [217] (r), result [218] (r), result [219] (r),
        result [220] (r), result [221] (r), result [222] (r), result [223] (r), result [224] (r), result [225] (r), result [226] (r), result [227] (r), result [228] (r), result [229] (r),
        result [230] (r), result [231] (r), result [232] (r), result [233] (r), result [234] (r), result [235] (r), result [236] (r), result [237] (r), result [238] (r), result [239] (r),
        result [240] (r), result [241] (r), result [242] (r), result [243] (r), result [244] (r), result [245] (r), result [246] (r), result [247] (r), result [248] (r), result [249] (r),
        result [250] (r), result [251] (r), result [252] (r), result [253] (r), result [254] (r), result [255] (r), result [256] (r), result [257] (r), result [258] (r), result [259] (r),
        result [260] (r), result [261] (r), result [262] (r), result [263] (r), result [264] (r), result [265] (r), result [266] (r), result [267] (r), result [268] (r), result [269] (r),
        result [270] (r), result [271] (r), result [272] (r), result [273] (r), result [274] (r), result [275] (r), result [276] (r), result [277] (r), result [278] (r), result [279] (r),
        result [280] (r), result [281] (r), result [282] (r), result [283] (r), result [284] (r), result [285] (r), result [286] (r), result [287] (r), result [288] (r), result [289] (r),
        result [290] (r), result [291] (r), result [292] (r), result [293] (r), result [294] (r), result [295] (r), result [296] (r), result [297] (r), result [298] (r), result [299] (r),
        result [300] (r), result [301] (r), result [302] (r), result [303] (r), result [304] (r), result [305] (r), result [306] (r), result [307] (r), result [308] (r), result [309] (r),
        result [310] (r), result [311] (r), result [312] (r), result [313] (r), result [314] (r), result [315] (r), result [316] (r), result [317] (r), result [318] (r), result [319] (r),
        result [320] (r), result [321] (r), result [322] (r), result [323] (r), result [324] (r), result [325] (r), result [326] (r), result [327] (r), result [328] (r), result [329] (r),
        result [330] (r), result [331] (r), result [332] (r), result [333] (r), result [334] (r), result [335] (r), result [336] (r), result [337] (r), result [338] (r), result [339] (r),
        result [340] (r), result [341] (r), result [342] (r), result [343] (r), result [344] (r), result [345] (r), result [346] (r), result [347] (r), result [348] (r), result [349] (r),
        result [350] (r), result [351] (r), result [352] (r), result [353] (r), result [354] (r), result [355] (r), result [356] (r), result [357] (r), result [358] (r), result [359] (r),
        result [360] (r), result [361] (r), result [362] (r), result [363] (r), result [364] (r), result [365] (r), result [366] (r), result [367] (r), result [368] (r), result [369] (r),
        result [370] (r), result [371] (r), result [372] (r), result [373] (r), result [374] (r), result [375] (r), result [376] (r), result [377] (r), result [378] (r), result [379] (r),
        result [380] (r), result [381] (r), result [382] (r), result [383] (r), result [384] (r), result [385] (r), result [386] (r), result [387] (r), result [388] (r), result [389] (r),
        result [390] (r), result [391] (r), result [392] (r), result [393] (r), result [394] (r), result [395] (r), result [396] (r), result [397] (r), result [398] (r), result [399] (r),
        result [400] (r), result [401] (r), result [402] (r), result [403] (r), result [404] (r), result [405] (r), result [406] (r), result [407] (r), result [408] (r), result [409] (r),
        result [410] (r), result [411] (r), result [412] (r), result [413] (r), result [414] (r), result [415] (r), result [416] (r), result [417] (r), result [418] (r), result [419] (r),
        result [420] (r), result [421] (r), result [422] (r), result [423] (r), result [424] (r), result [425] (r), result [426] (r), result [427] (r), result [428] (r), result [429] (r),
        result [430] (r), result [431] (r), result [432] (r), result [433] (r), result [434] (r), result [435] (r), result [436] (r), result [437] (r), result [438] (r), result [439] (r),
        result [440] (r), result [441] (r), result [442] (r), result [443] (r), result [444] (r), result [445] (r), result [446] (r), result [447] (r), result [448] (r), result [449] (r),
        result [450] (r), result [451] (r), result [452] (r), result [453] (r), result [454] (r), result [455] (r), result [456] (r), result [457] (r), result [458] (r), result [459] (r),
        result [460] (r), result [461] (r), result [462] (r), result [463] (r), result [464] (r), result [465] (r), result [466] (r), result [467] (r), result [468] (r), result [469] (r),
        result [470] (r), result [471] (r), result [472] (r), result [473] (r), result [474] (r), result [475] (r), result [476] (r), result [477] (r), result [478] (r), result [479] (r),
        result [480] (r), result [481] (r), result [482] (r), result [483] (r), result [484] (r), result [485] (r), result [486] (r), result [487] (r), result [488] (r), result [489] (r),
        result [490] (r), result [491] (r), result [492] (r), result [493] (r), result [494] (r), result [495] (r), result [496] (r), result [497] (r), result [498] (r), result [499] (r),
        result [500] (r), result [501] (r), result [502] (r), result [503] (r), result [504] (r), result [505] (r), result [506] (r), result [507] (r), result [508] (r), result [509] (r),
        result [510] (r), result [511] (r), result [512] (r), result [513] (r), result [514] (r), result [515] (r), result [516] (r), result [517] (r), result [518] (r), result [519] (r),
        result [520] (r), result [521] (r), result [522] (r), result [523] (r), result [524] (r), result [525] (r), result [526] (r), result [527] (r), result [528] (r), result [529] (r),
        result [530] (r), result [531] (r), result [532] (r), result [533] (r), result [534] (r), result [535] (r), result [536] (r), result [537] (r), result [538] (r), result [539] (r),
        result [540] (r), result [541] (r), result [542] (r), result [543] (r), result [544] (r), result [545] (r), result [546] (r), result [547] (r), result [548] (r), result [549] (r),
        result [550] (r), result [551] (r), result [552] (r), result [553] (r), result [554] (r), result [555] (r), result [556] (r), result [557] (r), result [558] (r), result [559] (r),
        result [560] (r), result [561] (r), result [562] (r), result [563] (r), result [564] (r), result [565] (r), result [566] (r), result [567] (r), result [568] (r), result [569] (r),
        result [570] (r), result [571] (r), result [572] (r), result [573] (r), result [574] (r), result [575] (r), result [576] (r), result [577] (r), result [578] (r), result [579] (r),
        result [580] (r), result [581] (r), result [582] (r), result [583] (r), result [584] (r), result [585] (r), result [586] (r), result [587] (r), result [588] (r), result [589] (r),
        result [590] (r), result [591] (r), result [592] (r), result [593] (r), result [594] (r), result [595] (r), result [596] (r), result [597] (r), result [598] (r), result [599] (r),
        result [600] (r), result [601] (r), result [602] (r), result [603] (r), result [604] (r), result [605] (r), result [606] (r), result [607] (r), result [608] (r), result [609] (r),
        result [610] (r), result [611] (r), result [612] (r), result [613] (r), result [614] (r), result [615] (r), result [616] (r), result [617] (r), result [618] (r), result [619] (r),
        result [620] (r), result [621] (r), result [622] (r), result [623] (r), result [624] (r), result [625] (r), result [626] (r), result [627] (r), result [628] (r), result [629] (r),
        result [630] (r), result [631] (r), result [632] (r), result [633] (r), result [634] (r), result [635] (r), result [636] (r), result [637] (r), result [638] (r), result [639] (r),
        result [640] (r), result [641] (r), result [642] (r), result [643] (r), result [644] (r), result [645] (r), result [646] (r), result [647] (r), result [648] (r), result [649] (r),
        result [650] (r), result [651] (r), result [652] (r), result [653] (r), result [654] (r), result [655] (r), result [656] (r), result [657] (r), result [658] (r), result [659] (r),
        result [660] (r), result [661] (r), result [662] (r), result [663] (r), result [664] (r), result [665] (r), result [666] (r), result [667] (r), result [668] (r), result [669] (r),
        result [670] (r), result [671] (r), result [672] (r), result [673] (r), result [674] (r), result [675] (r), result [676] (r), result [677] (r), result [678] (r), result [679] (r),
        result [680] (r), result [681] (r), result [682] (r), result [683] (r), result [684] (r), result [685] (r), result [686] (r), result [687] (r), result [688] (r), result [689] (r),
        result [690] (r), result [691] (r), result [692] (r), result [693] (r), result [694] (r), result [695] (r), result [696] (r), result [697] (r), result [698] (r), result [699] (r),
        result [700] (r), result [701] (r), result [702] (r), result [703] (r), result [704] (r), result [705] (r), result [706] (r), result [707] (r), result [708] (r), result [709] (r),
        result [710] (r), result [711] (r), result [712] (r), result [713] (r), result [714] (r), result [715] (r), result [716] (r), result [717] (r), result [718] (r), result [719] (r),
        result [720] (r), result [721] (r), result [722] (r), result [723] (r), result [724] (r), result [725] (r), result [726] (r), result [727] (r), result [728] (r), result [729] (r),
        result [730] (r), result [731] (r), result [732] (r), result [733] (r), result [734] (r), result [735] (r), result [736] (r), result [737] (r), result [738] (r), result [739] (r),
        result [740] (r), result [741] (r), result [742] (r), result [743] (r), result [744] (r), result [745] (r), result [746] (r), result [747] (r), result [748] (r), result [749] (r),
        result [750] (r), result [751] (r), result [752] (r), result [753] (r), result [754] (r), result [755] (r), result [756] (r), result [757] (r), result [758] (r), result [759] (r),
        result [760] (r), result [761] (r), result [762] (r), result [763] (r), result [764] (r), result [765] (r), result [766] (r), result [767] (r), result [768] (r), result [769] (r),
        result [770] (r), result [771] (r), result [772] (r), result [773] (r), result [774] (r), result [775] (r), result [776] (r), result [777] (r), result [778] (r), result [779] (r),
        result [780] (r)
      };
    }
    #endregion
    #endregion
  }

}
