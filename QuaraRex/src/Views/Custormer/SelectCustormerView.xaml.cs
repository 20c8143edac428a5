/*
 * Window whose DataModel gives its DataContext as a SelectCustormerViewModel, or null if it isn't
 * one.
 */
using System.Windows;

namespace QuaraRex.Views.Custormer
{
    public partial class SelectCustormerView : Window
    {
        public SelectCustormerView()
        {
            InitializeComponent();
        }

        public SelectCustormerViewModel DataModel => DataContext as SelectCustormerViewModel;
    }
}
