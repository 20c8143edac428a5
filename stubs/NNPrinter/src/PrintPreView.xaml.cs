// Stand-in for NNPrinter.PrintPreView, the maker's print preview control, which no registry
// serves: the page of a PrintPreViewModel, and a Print button.
using System.Windows;
using System.Windows.Controls;
using NNPrinter.Printers;

namespace NNPrinter
{
    public partial class PrintPreView : UserControl
    {
        public PrintPreView()
        {
            InitializeComponent();
        }

        /// <summary>The page is printed at its own size, whatever the preview zoom.</summary>
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            PagePrinter.Print(_page, "Document");
        }
    }
}
