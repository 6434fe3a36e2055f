namespace Talneren.Loyalty.BpmCrm.Import.Parser
{
    using System;
    using System.Globalization;

    public class ExcelParsingUtils : IExcelParsingUtils
    {
        /// <summary>
        /// Any number style is accepted under the server's current culture, so the decimal
        /// separator depends on that culture. Unparsable input gives null.
        /// </summary>
        public double? GetDouble(string input)
        {
            bool success = double.TryParse(input, NumberStyles.Any,
                CultureInfo.CurrentCulture, out double result);
            if (success)
            {
                return result;
            }

            return null;
        }

        public DateTime? GetDateTime(string input)
        {
            bool success = DateTime.TryParse(input, out DateTime result);
            if (success)
            {
                return result;
            }

            // A date cell may arrive as its serial number. For example, "45000" parses as a double
            // and becomes the matching date through FromOADate. A number outside the serial date
            // range, such as a phone number, gives null.
            success = double.TryParse(input, NumberStyles.Any,
                CultureInfo.CurrentCulture, out double oaDate);
            if (success)
            {
                try
                {
                    return DateTime.FromOADate(oaDate);
                }
                catch (ArgumentException)
                {
                }
            }

            return null;
        }
    }
}
