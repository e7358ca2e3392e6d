using System;
using System.Globalization;

namespace Alchemy.Helpers
{
    public static class TimeHelper
    {
        /// <summary>
        /// The current time in UTC.
        /// </summary>
        public static DateTime GetTimeStamp
        {
            get { return DateTime.UtcNow; }
        }

        /// <summary>
        /// The current culture's name of the day, where day 0 is Sunday.
        /// </summary>
        public static string GetDayName(bool isAbbreviated, int day)
        {
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            return isAbbreviated ? format.AbbreviatedDayNames[day] : format.DayNames[day];
        }
    }
}
