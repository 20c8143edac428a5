// Stand-in for NNPrinter.DocumentElement, the maker's printable element, which no registry
// serves: one element placed on a preview page.
using System.Windows;

namespace NNPrinter
{
    public class DocumentElement
    {
        public DocumentElement(UIElement element)
        {
            Element = element;
        }

        public UIElement Element { get; }
    }
}
