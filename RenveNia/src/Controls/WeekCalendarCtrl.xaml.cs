using System.Windows;
using System.Windows.Controls;

namespace RenveNia.Controls
{
    /// <summary>
    /// The week view of a WeekCalendarCtrlModel (its DataContext): a header and a day view for each
    /// weekday, scrolled together. The model scrolls the days through this view's scroll viewer.
    /// </summary>
    public partial class WeekCalendarCtrl : UserControl
    {
        public WeekCalendarCtrl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is WeekCalendarCtrlModel model)
            {
                model.ScrollToVerticalOffset = _scroll.ScrollToVerticalOffset;
            }
        }
    }
}
