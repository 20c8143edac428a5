/*
 * Code-behind for a window that shows a paginated document in its _viewer control at a chosen
 * zoom, with the window sized to match.
 */
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;

namespace QuaraRex.Document.Printer
{
    public partial class PrintPreviewWin : Window
    {
        public PrintPreviewWin()
        {
            InitializeComponent();

            _viewer.Zoom = 70.0;
        }

        public PrintPreviewWin(double width, double height, double zoom)
            : this()
        {
            _viewer.Zoom = zoom;
            // Width and height scale by the zoom percent, so 800 by 1000 at zoom 70 gives a 560 by
            // 700 window.
            Width = width * zoom / 100.00;
            Height = height * zoom / 100.00;
        }

        public IDocumentPaginatorSource Document
        {
            get { return _viewer.Document; }
            set { _viewer.Document = value; }
        }
    }
}
