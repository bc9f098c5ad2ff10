/*
 * Holds one fixed, process-wide table that maps a place name (each U.S. state, the District of
 * Columbia, "United States" and "World") to a hyphenated identifier string, filled once when the
 * class is first used and read by other code through direct key lookup.
 */
using System.Collections.Generic;

namespace Belrovan.SharedResources.Plugin
{
    /// <summary>
    /// Being static, the class has no instances; the table is built by the static initializer the
    /// first time any member is touched, and every caller shares that single instance.
    /// </summary>
    internal static class BuiltInGeoJsons
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparer, so "New York" matches but "new
        /// york" or "NewYork" does not; the indexer throws KeyNotFoundException for an unknown
        /// name, while TryGetValue returns false instead. The collection initializer calls Add for
        /// each pair, so adding a duplicate name would throw during type initialization and surface
        /// as a TypeInitializationException on first access. The alphabetical order below is only
        /// for reading, since lookups do not depend on it. The readonly modifier fixes only the
        /// field's reference, so Add, Remove or indexer writes on it still change the one table
        /// that every caller sees.
        /// </summary>
        public static readonly Dictionary<string, string> ENGeoJsonId = new()
        {
            { "Alabama", "017857c5-3cac-48af-af72-5e96c1829c40" },
            { "Alaska", "b741d6da-47d9-42fc-bb9c-6386d45b7537" },
            { "Arizona", "96036edd-40bd-44d4-8a7d-9cf4eb0170c1" },
            { "Arkansas", "41160f30-e45a-48df-898b-75ffbf446c2a" },
            { "California", "bd917d19-1a08-4ba8-b65a-cd6631cc22df" },
            { "Colorado", "1a9ca402-e455-4e76-849d-b8b0e9e0e3ab" },
            { "Connecticut", "679b9af7-73b5-4dab-8eac-5224592b52ec" },
            { "Delaware", "5ada0f54-40f6-4671-9119-17a3d54082c4" },
            { "District of Columbia", "898cf04f-c940-4f5d-b35d-eddb354d3a93" },
            { "Florida", "ca7f7f2f-b066-4b19-9307-73f91f487b97" },
            { "Georgia", "ed9ba1f6-6d9f-4154-8aa6-7453f1fae594" },
            { "Hawaii", "fc982c24-bf30-4804-92c3-cb57252ff291" },
            { "Idaho", "bc3d6600-a1a0-4959-805d-d80bfdce0e88" },
            { "Illinois", "a1915324-fe4c-4f72-a286-5083439865e4" },
            { "Indiana", "a3801d62-525b-44f8-8360-eccecf7e68e4" },
            { "Iowa", "b1dce6a5-eecc-4484-b175-2825197802ef" },
            { "Kansas", "9a689b84-2ac4-43ce-90e6-86d441cd03f3" },
            { "Kentucky", "618d7c05-9ac3-4c84-b79f-b3390ca48cc0" },
            { "Louisiana", "d6cd32f7-b584-483f-8121-b32b2902ec5a" },
            { "Maine", "1ac2b002-a559-4252-ae39-be78cf73983f" },
            { "Maryland", "6886402a-70cd-4cda-a647-53a3ba0846a7" },
            { "Massachusetts", "656cafb6-01ed-4435-88c8-79735a66fa77" },
            { "Michigan", "734ee567-8870-4da6-bff5-14791843baac" },
            { "Minnesota", "65143750-63de-4ad8-a944-a46d9b1d2676" },
            { "Mississippi", "2b75f644-1330-4697-abe2-a48c1b747e49" },
            { "Missouri", "a89bb319-4246-40d4-aacd-cf7618b807f7" },
            { "Montana", "5f824e2d-8ad4-4c8d-b004-02f70f6aee65" },
            { "Nebraska", "202f082f-54cd-4b7f-9295-22603ae259f0" },
            { "Nevada", "11d85322-6a91-468f-a4d9-f83f5e73fcb5" },
            { "New Hampshire", "60eccbad-a806-4239-b168-a73b3db31bee" },
            { "New Jersey", "a6dbb614-ecc5-4e88-bc6e-001a39df80db" },
            { "New Mexico", "4520207a-be0a-4c2b-9984-5b8f0e6e2c4f" },
            { "New York", "a6b0deda-e5d5-4450-a78a-ef97f78802cc" },
            { "North Carolina", "001898d1-2ce2-4ccd-9e09-46c691331086" },
            { "North Dakota", "45fe706c-5c77-49b9-9b0a-833c635e6f1b" },
            { "Ohio", "8ed9f12d-21dd-4674-b656-9ee27b982233" },
            { "Oklahoma", "9dd52737-c546-463b-a8c5-790c42e45548" },
            { "Oregon", "58f4e777-fd4c-4852-b9a7-f89e47428b4a" },
            { "Pennsylvania", "98f3e165-a94f-4633-a81b-285777f9b7d9" },
            { "Rhode Island", "33ed54b1-644d-4d4d-8a8e-4edbd2751cac" },
            { "South Carolina", "0a7a532f-1f83-48f6-b627-6196417e5004" },
            { "South Dakota", "1af51eb3-71e0-4f7e-bdec-57aec3f47418" },
            { "Tennessee", "52e72f33-2fd4-4d40-9314-b706a60c31d9" },
            { "Texas", "de364c12-6a6c-434c-8822-48cc8ca66c9d" },
            { "United States", "d3a3430e-af3f-4b3e-9cfc-e0fb6c20c45e" },
            { "Utah", "513c75aa-02bf-428d-9f1d-487090e6f539" },
            { "Vermont", "46f7999e-8c00-4e11-a184-908d526151fb" },
            { "Virginia", "ffb17f98-1c6b-4ec6-934e-3e8012bec792" },
            { "Washington", "c4cfb39a-c370-45e9-8b56-6dfb6812bcd3" },
            { "West Virginia", "e7f4774a-14ee-4774-8a06-51c2f00a2914" },
            { "Wisconsin", "f6c03fb0-f14b-481f-9b02-8c9d06061b67" },
            { "World", "83481122-c801-419a-b776-5dbbb77f3931" },
            { "Wyoming", "703ff5b2-ba1e-4227-b1fb-b458b21c0ebc" }
        };
    }
}
