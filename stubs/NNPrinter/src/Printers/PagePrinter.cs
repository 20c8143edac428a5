// Stand-in for the maker's NNPrinter.Printers, which no registry serves: a printer is a device,
// so printing goes through the WPF print dialog, where the printer is chosen.
using System.Windows.Controls;
using System.Windows.Media;

namespace NNPrinter.Printers
{
    public static class PagePrinter
    {
        /// <summary>Returns false when the dialog is cancelled.</summary>
        public static bool Print(Visual page, string description)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return false;
            dialog.PrintVisual(page, description);
            return true;
        }
    }
}
