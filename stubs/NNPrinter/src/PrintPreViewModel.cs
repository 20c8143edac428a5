// Stand-in for NNPrinter.PrintPreViewModel, the maker's print preview model, which no registry
// serves: the page size, zoom and elements that PrintPreView shows and prints.
using System.ComponentModel;

namespace NNPrinter
{
    public class PrintPreViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shows the elements, top to bottom, on a page of the given size at zoom percent.
        /// </summary>
        public void UpdateView(PageLayout pageLayout, double zoom, params DocumentElement[] elements)
        {
            PageLayout = pageLayout;
            Scale = zoom / 100;
            Elements = elements;
            // An empty name tells bindings that every property changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        public PageLayout PageLayout { get; private set; }

        public double Scale { get; private set; } = 1;

        public DocumentElement[] Elements { get; private set; }
    }
}
