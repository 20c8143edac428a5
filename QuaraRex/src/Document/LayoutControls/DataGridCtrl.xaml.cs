/*
 * Builds an invoice line table in code. It sizes a header border from the column widths set in the
 * markup, then adds one grid row of seven text cells per work item and sums gross, VAT and net
 * totals. The second constructor takes the item array and calls DrawRows once, after
 * InitializeComponent has created the named elements. The total properties hold values only after
 * that call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuaraRex.Document.LayoutControls
{
    /// <summary>
    /// Interaction logic for DataGridCtrl.xaml
    /// </summary>
    public partial class DataGridCtrl : UserControl
    {
        /// <summary>
        /// Rows to draw, one per work item; a null array leaves the grid body empty and the totals
        /// at zero.
        /// </summary>
        Model.WorkDetail[] _workList;
        public DataGridCtrl()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named columns and grid exist
        /// before DrawRows reads their widths.
        /// </summary>
        public DataGridCtrl(string pageName, Model.WorkDetail[] workList)
            : this()
        {
            _workList = workList;
            DrawRows();
        }

        /// <summary>
        /// Header sizing runs before the null check, so a control with no items still gets its
        /// border width; the invoice-number column is hidden by collapsing its text and zeroing its
        /// width.
        /// </summary>
        void DrawRows()
        {
            _txtInvoiceNumber.Visibility = Visibility.Collapsed;
            _invoiceNum.Width = new GridLength(0);
            // Border width is 12 plus every header width; with the invoice column at 0 and part
            // 80, description 200, quantity 40, price 60, VAT 40 and total 60, it comes to 492.
            _borColumn.Width = _borRow.Width = 12 + _invoiceNum.Width.Value + _part.Width.Value + _desc.Width.Value + _qty.Width.Value + _price.Width.Value + _vat.Width.Value + _total.Width.Value;

            if (_workList == null)
                return;

            var grid = this._grdRows;
            // Clearing children, columns and rows first keeps a repeat call from stacking a second
            // set of cells.
            grid.Children.Clear();

            // The control is 3 wider than the border, so 495 in the example above.
            Width = _borRow.Width + 3;

            grid.ColumnDefinitions.Clear();
            // Each body column is its header width plus 1, so the first column is only 1 wide
            // while the invoice header is zeroed.
            var col = new ColumnDefinition() { Width = new GridLength(_invoiceNum.Width.Value + 1) };
            grid.ColumnDefinitions.Add(col);
            col = new ColumnDefinition() { Width = new GridLength(_part.Width.Value + 1) };
            grid.ColumnDefinitions.Add(col);
            col = new ColumnDefinition() { Width = new GridLength(_desc.Width.Value + 1) };
            grid.ColumnDefinitions.Add(col);
            col = new ColumnDefinition() { Width = new GridLength(_qty.Width.Value + 1) };
            grid.ColumnDefinitions.Add(col);
            col = new ColumnDefinition() { Width = new GridLength(_price.Width.Value + 1) };
            grid.ColumnDefinitions.Add(col);
            col = new ColumnDefinition() { Width = new GridLength(_vat.Width.Value + 1) };
            grid.ColumnDefinitions.Add(col);
            col = new ColumnDefinition() { Width = new GridLength(_total.Width.Value + 1) };
            grid.ColumnDefinitions.Add(col);

            grid.RowDefinitions.Clear();
            TotalGrossPrice = 0;
            TotalNetPrice = 0;

            foreach (var item in _workList)
            {
                // The quantity WorkDetail.Total uses: DQty, or Qty when DQty is 0.
                double qty = item.DQty == 0 ? item.Qty : item.DQty;
                // Each item adds a fixed row 23 high, and its seven cells go to columns 0 to 6 of
                // that new row.
                var row = new RowDefinition() { Height = new GridLength(23) };
                grid.RowDefinitions.Add(row);

                // Column 0 gets an empty cell so every row still has one block per column.
                grid.Children.Add(new TextBlock() { Background = Brushes.White, Width = _part.Width.Value - 10, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(0), Margin = new Thickness(3), Height = 23 });
                // The block just added is the last child and the current row is the last row
                // definition, so these indexes follow the loop without separate counters.
                Grid.SetRow(grid.Children[grid.Children.Count - 1], grid.RowDefinitions.Count - 1);
                Grid.SetColumn(grid.Children[grid.Children.Count - 1], 0);

                grid.Children.Add(new TextBlock() { Background = Brushes.White, Width = _part.Width.Value - 10, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(0), Margin = new Thickness(3), Text = item.PartNumber, Height = 23 });
                Grid.SetRow(grid.Children[grid.Children.Count - 1], grid.RowDefinitions.Count - 1);
                Grid.SetColumn(grid.Children[grid.Children.Count - 1], 1);

                grid.Children.Add(new TextBlock() { Background = Brushes.White, Width = _desc.Width.Value - 10, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(0), Margin = new Thickness(3), Text = item.Description, Height = 23 });
                Grid.SetRow(grid.Children[grid.Children.Count - 1], grid.RowDefinitions.Count - 1);
                Grid.SetColumn(grid.Children[grid.Children.Count - 1], 2);

                // Numbers are shown with default ToString, which uses the current culture and no
                // fixed number of decimals.
                grid.Children.Add(new TextBlock() { Background = Brushes.White, Width = _qty.Width.Value - 10, HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(0), Margin = new Thickness(3), Text = qty.ToString(), Height = 23 });
                Grid.SetRow(grid.Children[grid.Children.Count - 1], grid.RowDefinitions.Count - 1);
                Grid.SetColumn(grid.Children[grid.Children.Count - 1], 3);

                // The price cell shows the line amount, not the unit price: UnitPrice 12.5 with
                // quantity 4 shows 50.
                grid.Children.Add(new TextBlock() { Background = Brushes.White, Width = _price.Width.Value - 10, HorizontalAlignment = HorizontalAlignment.Left, TextAlignment = TextAlignment.Right, Padding = new Thickness(0), Margin = new Thickness(3), Text = (item.UnitPrice * qty).ToString(), Height = 23 });
                Grid.SetRow(grid.Children[grid.Children.Count - 1], grid.RowDefinitions.Count - 1);
                Grid.SetColumn(grid.Children[grid.Children.Count - 1], 4);

                grid.Children.Add(new TextBlock() { Background = Brushes.White, Width = _vat.Width.Value - 10, HorizontalAlignment = HorizontalAlignment.Left, TextAlignment = TextAlignment.Right, Padding = new Thickness(0), Margin = new Thickness(3), Text = item.VAT.ToString(), Height = 23 });
                Grid.SetRow(grid.Children[grid.Children.Count - 1], grid.RowDefinitions.Count - 1);
                Grid.SetColumn(grid.Children[grid.Children.Count - 1], 5);

                grid.Children.Add(new TextBlock() { Background = Brushes.White, Width = _total.Width.Value - 10, HorizontalAlignment = HorizontalAlignment.Left, TextAlignment = TextAlignment.Right, Padding = new Thickness(0), Margin = new Thickness(3), Text = item.Total.ToString(), Height = 23 });
                Grid.SetRow(grid.Children[grid.Children.Count - 1], grid.RowDefinitions.Count - 1);
                Grid.SetColumn(grid.Children[grid.Children.Count - 1], 6);


                // Gross adds the same line amount the price cell shows, and VAT is taken as a
                // percentage of it, so 50 at VAT 20 adds 10 to TotalVat.
                TotalGrossPrice += item.UnitPrice * qty;

                //if VAT not exitst, dont add to VAT
                TotalVat += item.VAT == 0 ? 0 : (item.UnitPrice * qty) * (item.VAT / 100);
                // Net adds each item's own Total as supplied, not gross plus the VAT computed
                // above.
                TotalNetPrice += item.Total;
            }

        }

        /// <summary>
        /// These totals are set only by DrawRows, so read them after constructing the control with
        /// a work list.
        /// </summary>
        public double TotalGrossPrice { get; set; }
        public double TotalVat { get; set; }
        public double TotalNetPrice { get; set; }
    }
}
