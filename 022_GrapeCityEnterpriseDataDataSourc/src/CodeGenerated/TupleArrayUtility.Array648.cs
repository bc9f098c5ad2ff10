/*
 * Turns a function that yields an object with numbered "Item" properties into a function that
 * yields those property values as a 648-slot object array. Reflection runs once, when the wrapper
 * is built: the properties are found, sorted by their numeric suffix, and each gets its own getter
 * closure. Calling the returned delegate fills the array in slot order by running each getter.
 * Each getter calls the wrapped function again, so one input leads to 648 calls of that function.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		/// <summary>
		/// Builds the converter without calling func; errors about the shape of Tout show up only
		/// when the returned delegate runs. Tout must expose at least 648 properties whose names
		/// begin with "Item". Any extra ones are ignored.
		/// </summary>
		public static Func<Tin, object[]> Unsafe<Tin, Tout>(Func<Tin, Tout> func)
		{
			// The property scan runs on the static type Tout, not on the runtime type of the value
			// func returns.
			var tupleType = typeof(Tout);
			// GetProperties gives no set order, so the properties are sorted by the number after
			// the first four characters. Item1, Item2, Item10 sort as 1, 2, 10, not the text order
			// 1, 10, 2. The text after "Item" must parse as an integer, or Convert.ToInt32 throws
			// here, at build time.
			var indexProps = tupleType.GetProperties().Where(property => property.Name.StartsWith("Item")).OrderBy(property => Convert.ToInt32(property.Name.Remove(0, 4))).ToArray();
			// The loop below uses this count to decide how many getters to build. The array built
			// later always reads exactly 648 of them.
			var columnCount = indexProps.Length;
			// Position k in this list holds the getter for the k-th property in sorted order, and
			// slot k of the output array reads it.
			var f = new List<Func<Tin, object>>();
			// Each pass does reflection work only. Nothing here calls func or reads a tuple value.
			for (int i = 0; i < columnCount; i++)
			{
				// item and itemType are declared inside the loop body, so each closure captures
				// its own copy. If the closure captured the shared loop counter i, every getter
				// would see its final value.
				var item = indexProps[i];
				// The declared property type is the target of the conversion, even when the stored
				// value's runtime type is more derived.
				var itemType = item.PropertyType;
				// The method group binds to the PropertyInfo.GetValue(object) overload, so each
				// call reads the property from whatever object it is given.
				Func<object, object> itemValueGetter = item.GetValue;
				// Each getter is self-contained. It runs the wrapped function and then reads one
				// property from the new result, so getters share no tuple between them.
				Func<Tin, object> itemFunc = delegate (Tin tin)
				{
					// func is called again here for every column. A func with side effects, or one
					// that returns different values per call, can give an array whose slots come
					// from different results.
					var rawValue = itemValueGetter(func(tin));
					// Convert.ChangeType returns a value already of itemType unchanged. A null raw
					// value converts only when itemType is a reference type; otherwise it throws.
					// Other type pairs need IConvertible support or the call throws.
					var result = Convert.ChangeType(rawValue, itemType);
					// A value type is returned boxed, since the getter's return type is object.
					return result;
				};
				// The list index matches the sorted position, which the fixed indices in the
				// returned delegate rely on.
				f.Add(itemFunc);
			}
			// The returned delegate holds on to f and func. One converter can be reused for many
			// inputs without repeating the reflection.
			return delegate (Tin tin)
			{
				// The array initializer evaluates f[0] through f[647] left to right, so the
				// getters run in slot order. If the list holds fewer than 648 getters, the first
				// missing index throws ArgumentOutOfRangeException when the delegate is called,
				// not when it is built.
				var result64 = new object[] { f[0](tin), f[1](tin), f[2](tin), f[3](tin), f[4](tin), f[5](tin), f[6](tin), f[7](tin), f[8](tin), f[9](tin), f[10](tin), f[11](tin), f[12](tin), f[13](tin), f[14](tin), f[15](tin), f[16](tin), f[17](tin), f[18](tin), f[19](tin), f[20](tin), f[21](tin), f[22](tin), f[23](tin), f[24](tin), f[25](tin), f[26](tin), f[27](tin), f[28](tin), f[29](tin), f[30](tin), f[31](tin), f[32](tin), f[33](tin), f[34](tin), f[35](tin), f[36](tin), f[37](tin), f[38](tin), f[39](tin), f[40](tin), f[41](tin), f[42](tin), f[43](tin), f[44](tin), f[45](tin), f[46](tin), f[47](tin), f[48](tin), f[49](tin), f[50](tin), f[51](tin), f[52](tin), f[53](tin), f[54](tin), f[55](tin), f[56](tin), f[57](tin), f[58](tin), f[59](tin), f[60](tin), f[61](tin), f[62](tin), f[63](tin), f[64](tin), f[65](tin), f[66](tin), f[67](tin), f[68](tin), f[69](tin), f[70](tin), f[71](tin), f[72](tin), f[73](tin), f[74](tin), f[75](tin), f[76](tin), f[77](tin), f[78](tin), f[79](tin), f[80](tin), f[81](tin), f[82](tin), f[83](tin), f[84](tin), f[85](tin), f[86](tin), f[87](tin), f[88](tin), f[89](tin), f[90](tin), f[91](tin), f[92](tin), f[93](tin), f[94](tin), f[95](tin), f[96](tin), f[97](tin), f[98](tin), f[99](tin), f[100](tin), f[101](tin), f[102](tin), f[103](tin), f[104](tin), f[105](tin), f[106](tin), f[107](tin), f[108](tin), f[109](tin), f[110](tin), f[111](tin), f[112](tin), f[113](tin), f[114](tin), f[115](tin), f[116](tin), f[117](tin), f[118](tin), f[119](tin), f[120](tin), f[121](tin), f[122](tin), f[123](tin), f[124](tin), f[125](tin), f[126](tin), f[127](tin), f[128](tin), f[129](tin), f[130](tin), f[131](tin), f[132](tin), f[133](tin), f[134](tin), f[135](tin), f[136](tin), f[137](tin), f[138](tin), f[139](tin), f[140](tin), f[141](tin), f[142](tin), f[143](tin), f[144](tin), f[145](tin), f[146](tin), f[147](tin), f[148](tin), f[149](tin), f[150](tin), f[151](tin), f[152](tin), f[153](tin), f[154](tin), f[155](tin), f[156](tin), f[157](tin), f[158](tin), f[159](tin), f[160](tin), f[161](tin), f[162](tin), f[163](tin), f[164](tin), f[165](tin), f[166](tin), f[167](tin), f[168](tin), f[169](tin), f[170](tin), f[171](tin), f[172](tin), f[173](tin), f[174](tin), f[175](tin), f[176](tin), f[177](tin), f[178](tin), f[179](tin), f[180](tin), f[181](tin), f[182](tin), f[183](tin), f[184](tin), f[185](tin), f[186](tin), f[187](tin), f[188](tin), f[189](tin), f[190](tin), f[191](tin), f[192](tin), f[193](tin), f[194](tin), f[195](tin), f[196](tin), f[197](tin), f[198](tin), f[199](tin), f[200](tin), f[201](tin), f[202](tin), f[203](tin), f[204](tin), f[205](tin), f[206](tin), f[207](tin), f[208](tin), f[209](tin), f[210](tin), f[211](tin), f[212](tin), f[213](tin), f[214](tin), f[215](tin), f[216](tin), f[217](tin), f[218](tin), f[219](tin), f[220](tin), f[221](tin), f[222](tin), f[223](tin), f[224](tin), f[225](tin), f[226](tin), f[227](tin), f[228](tin), f[229](tin), f[230](tin), f[231](tin), f[232](tin), f[233](tin), f[234](tin), f[235](tin), f[236](tin), f[237](tin), f[238](tin), f[239](tin), f[240](tin), f[241](tin), f[242](tin), f[243](tin), f[244](tin), f[245](tin), f[246](tin), f[247](tin), f[248](tin), f[249](tin), f[250](tin), f[251](tin), f[252](tin), f[253](tin), f[254](tin), f[255](tin), f[256](tin), f[257](tin), f[258](tin), f[259](tin), f[260](tin), f[261](tin), f[262](tin), f[263](tin), f[264](tin), f[265](tin), f[266](tin), f[267](tin), f[268](tin), f[269](tin), f[270](tin), f[271](tin), f[272](tin), f[273](tin), f[274](tin), f[275](tin), f[276](tin), f[277](tin), f[278](tin), f[279](tin), f[280](tin), f[281](tin), f[282](tin), f[283](tin), f[284](tin), f[285](tin), f[286](tin), f[287](tin), f[288](tin), f[289](tin), f[290](tin), f[291](tin), f[292](tin), f[293](tin), f[294](tin), f[295](tin), f[296](tin), f[297](tin), f[298](tin), f[299](tin), f[300](tin), f[301](tin), f[302](tin), f[303](tin), f[304](tin), f[305](tin), f[306](tin), f[307](tin), f[308](tin), f[309](tin), f[310](tin), f[311](tin), f[312](tin), f[313](tin), f[314](tin), f[315](tin), f[316](tin), f[317](tin), f[318](tin), f[319](tin), f[320](tin), f[321](tin), f[322](tin), f[323](tin), f[324](tin), f[325](tin), f[326](tin), f[327](tin), f[328](tin), f[329](tin), f[330](tin), f[331](tin), f[332](tin), f[333](tin), f[334](tin), f[335](tin), f[336](tin), f[337](tin), f[338](tin), f[339](tin), f[340](tin), f[341](tin), f[342](tin), f[343](tin), f[344](tin), f[345](tin), f[346](tin), f[347](tin), f[348](tin), f[349](tin), f[350](tin), f[351](tin), f[352](tin), f[353](tin), f[354](tin), f[355](tin), f[356](tin), f[357](tin), f[358](tin), f[359](tin), f[360](tin), f[361](tin), f[362](tin), f[363](tin), f[364](tin), f[365](tin), f[366](tin), f[367](tin), f[368](tin), f[369](tin), f[370](tin), f[371](tin), f[372](tin), f[373](tin), f[374](tin), f[375](tin), f[376](tin), f[377](tin), f[378](tin), f[379](tin), f[380](tin), f[381](tin), f[382](tin), f[383](tin), f[384](tin), f[385](tin), f[386](tin), f[387](tin), f[388](tin), f[389](tin), f[390](tin), f[391](tin), f[392](tin), f[393](tin), f[394](tin), f[395](tin), f[396](tin), f[397](tin), f[398](tin), f[399](tin), f[400](tin), f[401](tin), f[402](tin), f[403](tin), f[404](tin), f[405](tin), f[406](tin), f[407](tin), f[408](tin), f[409](tin), f[410](tin), f[411](tin), f[412](tin), f[413](tin), f[414](tin), f[415](tin), f[416](tin), f[417](tin), f[418](tin), f[419](tin), f[420](tin), f[421](tin), f[422](tin), f[423](tin), f[424](tin), f[425](tin), f[426](tin), f[427](tin), f[428](tin), f[429](tin), f[430](tin), f[431](tin), f[432](tin), f[433](tin), f[434](tin), f[435](tin), f[436](tin), f[437](tin), f[438](tin), f[439](tin), f[440](tin), f[441](tin), f[442](tin), f[443](tin), f[444](tin), f[445](tin), f[446](tin), f[447](tin), f[448](tin), f[449](tin), f[450](tin), f[451](tin), f[452](tin), f[453](tin), f[454](tin), f[455](tin), f[456](tin), f[457](tin), f[458](tin), f[459](tin), f[460](tin), f[461](tin), f[462](tin), f[463](tin), f[464](tin), f[465](tin), f[466](tin), f[467](tin), f[468](tin), f[469](tin), f[470](tin), f[471](tin), f[472](tin), f[473](tin), f[474](tin), f[475](tin), f[476](tin), f[477](tin), f[478](tin), f[479](tin), f[480](tin), f[481](tin), f[482](tin), f[483](tin), f[484](tin), f[485](tin), f[486](tin), f[487](tin), f[488](tin), f[489](tin), f[490](tin), f[491](tin), f[492](tin), f[493](tin), f[494](tin), f[495](tin), f[496](tin), f[497](tin), f[498](tin), f[499](tin), f[500](tin), f[501](tin), f[502](tin), f[503](tin), f[504](tin), f[505](tin), f[506](tin), f[507](tin), f[508](tin), f[509](tin), f[510](tin), f[511](tin), f[512](tin), f[513](tin), f[514](tin), f[515](tin), f[516](tin), f[517](tin), f[518](tin), f[519](tin), f[520](tin), f[521](tin), f[522](tin), f[523](tin), f[524](tin), f[525](tin), f[526](tin), f[527](tin), f[528](tin), f[529](tin), f[530](tin), f[531](tin), f[532](tin), f[533](tin), f[534](tin), f[535](tin), f[536](tin), f[537](tin), f[538](tin), f[539](tin), f[540](tin), f[541](tin), f[542](tin), f[543](tin), f[544](tin), f[545](tin), f[546](tin), f[547](tin), f[548](tin), f[549](tin), f[550](tin), f[551](tin), f[552](tin), f[553](tin), f[554](tin), f[555](tin), f[556](tin), f[557](tin), f[558](tin), f[559](tin), f[560](tin), f[561](tin), f[562](tin), f[563](tin), f[564](tin), f[565](tin), f[566](tin), f[567](tin), f[568](tin), f[569](tin), f[570](tin), f[571](tin), f[572](tin), f[573](tin), f[574](tin), f[575](tin), f[576](tin), f[577](tin), f[578](tin), f[579](tin), f[580](tin), f[581](tin), f[582](tin), f[583](tin), f[584](tin), f[585](tin), f[586](tin), f[587](tin), f[588](tin), f[589](tin), f[590](tin), f[591](tin), f[592](tin), f[593](tin), f[594](tin), f[595](tin), f[596](tin), f[597](tin), f[598](tin), f[599](tin), f[600](tin), f[601](tin), f[602](tin), f[603](tin), f[604](tin), f[605](tin), f[606](tin), f[607](tin), f[608](tin), f[609](tin), f[610](tin), f[611](tin), f[612](tin), f[613](tin), f[614](tin), f[615](tin), f[616](tin), f[617](tin), f[618](tin), f[619](tin), f[620](tin), f[621](tin), f[622](tin), f[623](tin), f[624](tin), f[625](tin), f[626](tin), f[627](tin), f[628](tin), f[629](tin), f[630](tin), f[631](tin), f[632](tin), f[633](tin), f[634](tin), f[635](tin), f[636](tin), f[637](tin), f[638](tin), f[639](tin), f[640](tin), f[641](tin), f[642](tin), f[643](tin), f[644](tin), f[645](tin), f[646](tin), f[647](tin) };
				// A new array is made on every call, so callers may keep or change it without
				// affecting later calls.
				return result64;
			};
		}
	}
}
