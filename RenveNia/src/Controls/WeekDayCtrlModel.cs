/*
 * Draws one day as a WPF Canvas of 24 stacked hour rows, places booking elements inside those
 * rows, and shows a red current-time line when the day is today. UpdateView rebuilds the canvas
 * from cached per-hour borders and labels. Double-clicking a row raises a selection with that
 * row's time. AddBooking(DateTime, element) puts an element into a row's inner grid, grows the row
 * when its contents overflow, and restacks every row. The time line reads the rendered row
 * heights, so it follows rows that have grown.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TallaRio;

namespace RenveNia.Controls
{
    public class WeekDayCtrlModel : ViewModel
    {
        private Canvas _canvas = new Canvas();
        private Ellipse _timeLinecircle;
        private Border _timeLineborder;
        private const double HourHeight = 60;
        /// <summary>
        /// Border and label for each hour are created once and reused across rebuilds, indexed by
        /// row 0 to 23.
        /// </summary>
        private Border[] _hourBorders = new Border[24];
        private TextBlock[] _hourText = new TextBlock[24];

        public WeekDayCtrlModel()
        {
            // Default width used until SetDate(date, width) or SetWidth supplies the real width.
            ActualWidth = 200;
        }

        public WeekDayCtrlModel(DateTime date) : this()
        {
            SetDate(date);
        }

        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            // The line is redrawn on each idle pass so it follows the clock.
            if (ToDay)
            {
                SetTimeLine(DateTime.Now, ActualWidth, 10, 1, Brushes.Red, Brushes.Black);
            }
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);
        }


        public void SetDate(DateTime date)
        {
            SelectedDate = date;
            // For example, "Monday (5)".
            DayName = $"{date.DayOfWeek} ({date.Day})";
            UpdateView(ActualWidth);
        }

        public void SetDate(DateTime date, double width)
        {
            ActualWidth = width;
            SetDate(date);
        }

        public void SetWidth(double width)
        {
            ActualWidth = width;
            UpdateView(ActualWidth);
        }

        /// <summary>
        /// Only a double argument changes the width. Any other argument rebuilds at the current
        /// width.
        /// </summary>
        public override void UpdateView<T>(T item)
        {
            if (item is double)
            {
                ActualWidth = double.Parse(item.ToString());
            }

            // The canvas is cleared below, so the time-line shapes are dropped and SetTimeLine
            // creates new ones on its next call.
            _timeLinecircle = null;
            _timeLineborder = null;
            // Clearing first matters because a WPF element can have only one parent, and the
            // cached borders and labels are added to the canvas again.
            _canvas.Children.Clear();
            CanvasItems?.Clear();

            for (var hour = 0; hour < 24; hour++)
            {
                // Row h is labelled h+1, so row 0 reads "01" and row 23 reads "24".
                AddHour(hour, ActualWidth, $"{hour + 1:00}");
            }

            CanvasItems = new ObservableCollection<object> {_canvas};
        }

        private void AddHour(int hour, double width, string text)
        {
            if (_hourBorders[hour] == null)
            {
                _hourBorders[hour] = new Border();
                _hourBorders[hour].PreviewMouseLeftButtonDown += BorderPreviewMouseLeftButtonDown;
            }
            else
            {
                // Reusing a row removes its bookings, so callers must add them again after each
                // rebuild.
                GetPanel(hour).Children.Clear();
            }

            _hourBorders[hour].Tag = hour;
            _hourBorders[hour].BorderThickness = new Thickness(0.2, 0, 0, 1.2);
            _hourBorders[hour].BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#000");

            // Weekend rows are grey, today's rows light blue, and other weekdays light cyan.
            _hourBorders[hour].Background =
                SelectedDate.DayOfWeek == DayOfWeek.Saturday || SelectedDate.DayOfWeek == DayOfWeek.Sunday
                    ? Brushes.LightGray
                    : ToDay ? Brushes.LightBlue : Brushes.LightCyan;

            _hourBorders[hour].Width = width;
            // Resets any row that AddBooking enlarged back to 60.
            _hourBorders[hour].Height = HourHeight;
            _canvas.Children.Add(_hourBorders[hour]);
            var top = hour * _hourBorders[hour].Height;
            // The cast in SetHourText needs a SolidColorBrush, and every brush chosen above is
            // one.
            SetHourText(hour, 10, top + 10, text, "", _hourBorders[hour].Background ?? Brushes.Transparent, Brushes.Black);
            SetHourLocation(hour, top, _hourBorders[hour].Height);
        }

        private Border SetHourLocation(int hour, double top, double height)
        {
            Canvas.SetLeft(_hourBorders[hour], 0);
            Canvas.SetTop(_hourBorders[hour], top);
            Canvas.SetLeft(_hourText[hour], 10);
            Canvas.SetTop(_hourText[hour], top + 10);
            // Each call overwrites the canvas height, so the last row placed, hour 23, sets the
            // final total height.
            _canvas.Height = top + height;
            return _hourBorders[hour];
        }

        private void BorderPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click books. Single clicks pass through untouched.
            if (e.ClickCount < 2)
            {
                return;
            }
            // Marking the preview event handled stops the click from routing further.
            e.Handled = true;
            AddBooking(sender as Border);
        }

        private void AddBooking(Border border)
        {
            // The Tag holds the row index, and adding one matches the row label: row 8 gives 09:00
            // on the selected day. The last row (24) would be the next day's midnight, so it gives
            // 23:00.
            var hour = Math.Min((int)border.Tag + 1, 23);
            PropertyCollection.FireSelectionChanged(new CalenderTime(this) { Date = SelectedDate.Date + new TimeSpan(hour, 0, 0) });
            DispatchService.DoEvents();
        }

        public void AddBooking(DateTime date, FrameworkElement element)
        {
            // Uses the same row mapping as the labels. A 09:30 booking goes in row 8, labelled
            // "09", and hour 0 is clamped to row 0.
            var hour = date.Hour - 1;
            if (hour < 0)
            {
                hour = 0;
            }
            // With the default width of 200 the element is 145 wide.
            element.Width = ActualWidth - 5 - 50;
            var panel = GetPanel(hour);
            double top = 0;
            double height = element.Height;

            // Stacks below the existing elements with a 3-unit gap. Two 30-high bookings put the
            // second at top 33 with a total height of 60.
            foreach (FrameworkElement ctrl in panel.Children)
            {
                top += ctrl.Height + 3;
                height += ctrl.Height;
            }

            element.Margin = new Thickness(3, top, 3, 3);
            element.VerticalAlignment = VerticalAlignment.Top;
            element.HorizontalAlignment = HorizontalAlignment.Left;
            panel.Children.Add(element);

            // With that total, 60 + 10 > 60, so the row grows to 80.
            if (height + 10 > HourHeight)
            {
                _hourBorders[hour].Height = height + 20;
            }

            top = 0;
            // Restacks all rows from the top so the rows below an enlarged row move down.
            for (int i = 0; i < 24; i++)
            {
                var border = SetHourLocation(i, top, _hourBorders[i].Height);
                top += border.Height;
            }
        }

        private Grid GetPanel(int hour)
        {
            if (hour < 0)
            {
                hour = 0;
            }

            // The row's ScrollViewer and Grid are created on first use. The Grid's left margin of
            // 25 leaves room for the hour label at left 10.
            var scroll = _hourBorders[hour].Child as ScrollViewer;

            if (scroll == null)
            {
                scroll = new ScrollViewer {VerticalScrollBarVisibility = ScrollBarVisibility.Visible};
                scroll.Content = new Grid
                {
                    Margin = new Thickness(25, 3, 0, 3),
                    Background = Brushes.Transparent
                };
                _hourBorders[hour].Child = scroll;
            }

            return scroll.Content as Grid;
        }

        private TextBlock SetHourText(int hour, double left, double top, string text, string toolTip, Brush background, Brush foreground)
        {
            var color = (background as SolidColorBrush).Color;

            // The label is built only once, so its text and translucent row colour (alpha 0x34)
            // come from the first call. Later calls only put it back on the canvas.
            if (_hourText[hour] == null)
            {
                _hourText[hour] = new TextBlock
                {
                    Text = text,
                    Background = new SolidColorBrush(Color.FromArgb(0x34, color.R, color.G, color.B)),
                    Foreground = foreground,
                    Height = 20
                };
            }

            if (!string.IsNullOrEmpty(toolTip))
            {
                _hourText[hour].ToolTip = toolTip;
            }

            _canvas.Children.Add(_hourText[hour]);

            return _hourText[hour];
        }

        private void SetTimeLine(DateTime date, double width, double left, double height, Brush background,
            Brush foreground)
        {
            if (width < 1)
            {
                return;
            }

            if (_timeLinecircle == null)
            {
                _canvas.Children.Add(_timeLinecircle = new Ellipse());
            }

            if (_timeLineborder == null)
            {
                _canvas.Children.Add(_timeLineborder = new Border());
            }

            _timeLineborder.Background = background;

            // Outlines the bar only when it is thicker than 5. The idle call passes 1, so it draws
            // a plain bar.
            if (height > 5)
            {
                _timeLineborder.BorderThickness = new Thickness(0.5);
                _timeLineborder.BorderBrush = foreground;
            }

            _timeLineborder.Width = width;
            _timeLineborder.Height = height;
            // With height 1 the circle is 11 across, and its top is set half of that above the
            // line so the line crosses its centre.
            _timeLinecircle.Height = height + 10;
            _timeLinecircle.Width = height + 10;
            _timeLinecircle.Fill = background;

            // Uses the same hour-minus-one row mapping as the labels, with hour 0 in the first row.
            var hour = Math.Max(date.Hour - 1, 0);
            var location = GetTimeLocation(hour, date);
            Canvas.SetLeft(_timeLineborder, left);
            Canvas.SetTop(_timeLineborder, location);
            Canvas.SetLeft(_timeLinecircle, left);
            Canvas.SetTop(_timeLinecircle, location - _timeLinecircle.Height / 2);
        }

        private double GetTimeLocation(int hour, DateTime date)
        {
            double result = 0;
            int i = 0;

            for (; i < hour; i++)
            {
                // Sums the rendered heights of the rows above, so enlarged rows push the line
                // down.
                result += _hourBorders[i].ActualHeight;
            }

            // Adds the minute's share of the current row. At 14:30 with unenlarged rows the line
            // sits at 13 × 60 + 30 × 60 / 60 = 810.
            result += date.Minute * _hourBorders[i].ActualHeight / HourHeight;
            return result;
        }

        public DateTime SelectedDate { get; private set; }

        /// <summary>
        /// Compares only the calendar date with now and ignores the time of day.
        /// </summary>
        private bool ToDay
            => SelectedDate.Day == DateTime.Now.Day && SelectedDate.Month == DateTime.Now.Month &&
               SelectedDate.Year == DateTime.Now.Year;

        public double VerticalLocation(int hour)
        {
            // Assumes fixed 60-high rows and one unit per minute. Hour 14 at minute 30 gives 13 ×
            // 60 + 30 = 810.
            return ((hour - 1) * HourHeight) + DateTime.Now.Minute;
        }

        public double ScrollVertical => VerticalLocation(DateTime.Now.Hour);

        public double ActualWidth
        {
            get => GetValue<double>();
            set => SetValue(value);
        }

        public string DayName
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public ObservableCollection<object> CanvasItems
        {
            get => GetValue<ObservableCollection<object>>();
            set => SetValue(value);
        }
    }

    /// <summary>
    /// Carries the day column that raised a selection and the date and hour chosen in it.
    /// </summary>
    public class CalenderTime
    {
        public CalenderTime(WeekDayCtrlModel sender)
        {
            Sender = sender;
        }

        public WeekDayCtrlModel Sender { get; }
        public DateTime Date { get; set; }
    }

}
