/*
 * Declares the text, start and end times, brushes, font size and height of a calendar entry.
 */
using System;
using System.Windows.Media;

namespace RenveNia
{
    public interface ICalender
    {
        string Description { get; set; }
        string Information { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        Brush Background { get; set; }
        Brush Foreground { get; set; }
        double FontSize { get; set; }
        double Height { get; set; }
    }
}
