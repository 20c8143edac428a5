// Stand-in for NNThemes.IslamicCalender.Calender, the maker's Islamic calendar, which no registry
// serves: the Hijri day and month name of a date, from the framework's Umm al-Qura calendar.
using System;
using System.Globalization;

namespace NNThemes.IslamicCalender
{
    /// <summary>
    /// Islamic (Hijri) dates by the Umm al-Qura calendar, which covers 1900 to 2077.
    /// </summary>
    public static class Calender
    {
        private static readonly UmAlQuraCalendar Hijri = new UmAlQuraCalendar();

        private static readonly string[] MonthNames =
        {
            "Muharram", "Safar", "Rabi al-Awwal", "Rabi al-Thani", "Jumada al-Ula", "Jumada al-Akhirah",
            "Rajab", "Shaban", "Ramadan", "Shawwal", "Dhu al-Qadah", "Dhu al-Hijjah"
        };

        public static int Day(DateTime date)
        {
            return Hijri.GetDayOfMonth(date);
        }

        public static string MonthName(DateTime date)
        {
            return MonthNames[Hijri.GetMonth(date) - 1];
        }
    }
}
