using System;

namespace Grapecity.Enterprise.Server.Dataset.Utils
{
    /// <summary>
    /// Holds a date string in two forms: the text exactly as received, and the parsed value.
    /// </summary>
    class DateTimeEx
    {
        public DateTime DateValue { get; set; }
        public string StrValue { get; set; }

        public DateTimeEx() { }

        /// <summary>
        /// A null formatter gives the general "G" format of the current culture, so StrValue
        /// depends on the culture of the thread.
        /// </summary>
        public DateTimeEx(DateTime dateValue, string formatter = null)
        {
            DateValue = dateValue;
            StrValue = DateValue.ToString(formatter);
        }

        public DateTimeEx(string strValue)
        {
            DateTimeOffset dto;
            // If parsing fails, DateValue stays at default(DateTime), which is 0001-01-01, while
            // StrValue still keeps the input. Parsing uses the current culture, so a string such
            // as "03/04/2022" can give different dates on different machines.
            if (DateTimeOffset.TryParse(strValue, out dto))
            {
                // dto.DateTime drops the offset and keeps the clock time as written. For example,
                // "2022-07-03T11:12:03+08:00" gives 11:12:03 with Kind Unspecified, not a time
                // converted to UTC or local time.
                DateValue = dto.DateTime;
            }
            StrValue = strValue;
        }
    }
}
