/*
 * Groups seven MonthDayCtrlModel cells, one property per weekday from Monday to Sunday, as one
 * week of day cells. Each property reads and writes its cell through the ViewModel base's GetValue
 * and SetValue. Nothing here fills the properties or checks that the cells fall in the same week,
 * so callers assign all seven.
 */
using TallaRio;

namespace RenveNia.Controls
{
    public class MonthWeeks : ViewModel
    {
        public MonthDayCtrlModel Monday
        {
            get { return GetValue<MonthDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public MonthDayCtrlModel Tuesday
        {
            get { return GetValue<MonthDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public MonthDayCtrlModel Wednesday
        {
            get { return GetValue<MonthDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public MonthDayCtrlModel Thursday
        {
            get { return GetValue<MonthDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public MonthDayCtrlModel Friday
        {
            get { return GetValue<MonthDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public MonthDayCtrlModel Saturday
        {
            get { return GetValue<MonthDayCtrlModel>(); }
            set { SetValue(value); }
        }

        public MonthDayCtrlModel Sunday
        {
            get { return GetValue<MonthDayCtrlModel>(); }
            set { SetValue(value); }
        }
    }
}
