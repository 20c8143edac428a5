// Stand-in for the maker's NNSMSControls library: the window that lists the mobile numbers sent to
// (those SendCollectionView has recorded while the program runs).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace NNSMSControls.Views
{
    public class MobileListView : Window
    {
        static readonly ObservableCollection<string> Numbers = new ObservableCollection<string>();

        public MobileListView()
        {
            Title = "Mobile List";
            Width = 300;
            Height = 400;
            Content = new ListBox { ItemsSource = Numbers };
        }

        internal static void Add(string number)
        {
            if (!Numbers.Contains(number)) Numbers.Add(number);
        }
    }
}
