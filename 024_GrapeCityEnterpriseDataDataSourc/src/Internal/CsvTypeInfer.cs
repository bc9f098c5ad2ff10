/*
 * Guesses a CSV value's type from its text: double first, then DateTime, otherwise string.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.Csv.Internal
{
    public class CsvTypeInfer
    {
        private static bool IsDouble(string input)
        {
            if (double.TryParse(input, out double value))
                return true;
            return false;
        }

        private static bool IsDateTime(string input)
        {
            if (DateTime.TryParse(input, out DateTime value))
                return true;
            return false;
        }

        /// <summary>
        /// Order matters: "12" parses as double and never reaches the DateTime check. Null or
        /// unparsable text falls through to string.
        /// </summary>
        public static Type Infer(string input)
        {
            if (IsDouble(input))
                return typeof(double);
            if (IsDateTime(input))
                return typeof(DateTime);
            return typeof(string);
        }
    }
}
