using System;
using NNThemes.IslamicCalender;
using Xunit;

namespace Tests
{
    public class RenveNiaTests
    {
        // MonthDayCtrlModel draws with WPF colours, so its Islamic date is built here as it builds
        // it: "day month".
        [Theory]
        [InlineData(2023, 7, 19, 1, "1 Muharram")]
        [InlineData(2024, 6, 16, 10, "10 Dhu al-Hijjah")]
        public void IslamicDayAndMonthOfKnownDates(int year, int month, int day, int islamicDay, string islamicMonth)
        {
            var date = new DateTime(year, month, day);
            Assert.Equal(islamicDay, Calender.Day(date));
            Assert.Equal(islamicMonth, string.Format("{0} {1}", Calender.Day(date), Calender.MonthName(date)));
        }
    }
}
