/*
 * Carries one calendar event. MonthDayCtrlModel shows its Description with its two brushes on
 * every day from StartDate through EndDate, inclusive.
 */
using System;
using System.Windows.Media;

namespace RenveNia
{
    public class MonthEvent : ICalender
    {
        public string Description { get; set; }

        public string Information { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public Brush Background { get; set; }

        public Brush Foreground { get; set; }

        public double FontSize { get; set; }

        public double Height { get; set; }
    }
}
