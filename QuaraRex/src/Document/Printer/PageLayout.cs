/*
 * Describes printable paper sizes with margins, turning centimetre strings into WPF
 * device-independent units through LengthConverter, where 1cm is 96/2.54, about 37.8 units. Size
 * and Margin are in those units, while Width and Height keep the plain centimetre numbers. The
 * four static layouts are built once and shared, so setting Margin on one changes it for every
 * reader.
 */
using System;
using System.Globalization;
using System.Windows;

namespace QuaraRex.Document.Printer
{
    public class PageLayout
    {
        Size _Size;
        Thickness _Margin;


        public static readonly PageLayout A4L = new PageLayout("29.7cm", "21cm", "3.18cm", "2.54cm");
        public static readonly PageLayout A4 = new PageLayout("21cm", "28.0cm", "2.0cm", "1.5cm");
        public static readonly PageLayout A4Narrow = new PageLayout("29.7cm", "21cm", "1.27cm", "1.27cm");
        public static readonly PageLayout A4Moderate = new PageLayout("29.7cm", "21cm", "1.91cm", "2.54cm");

        PageLayout(string w, string h, string left, string top, string right, string bottom)
        {
            double width_cm, height_cm;
            // The cm suffix is stripped and the number parsed with the invariant culture, so
            // "29.7" reads as 29.7 in any locale; a failed parse leaves Width at 0.
            if (Double.TryParse(w.Replace("cm", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out width_cm))
            {
                Width = width_cm;
            }
            if (Double.TryParse(h.Replace("cm", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out height_cm))
            {
                Height = height_cm;
            }

            // Density is 1.0, so the converted values are used as they are.
            double density = 1.0;
            LengthConverter lc = new LengthConverter();
            double width, height, pageLeft, pageTop, pageRight, pageBottom;
            // "21cm" becomes 21 × 96 / 2.54, about 793.7 units.
            width = (double)lc.ConvertFromInvariantString(w) * density;
            height = (double)lc.ConvertFromInvariantString(h) * density;
            pageLeft = (double)lc.ConvertFromInvariantString(left) * density;
            pageTop = (double)lc.ConvertFromInvariantString(top) * density;
            pageRight = (double)lc.ConvertFromInvariantString(right) * density;
            pageBottom = (double)lc.ConvertFromInvariantString(bottom) * density;

            _Size = new Size(width, height);
            _Margin = new Thickness(pageLeft, pageTop, pageRight, pageBottom);
        }
        /// <summary>
        /// One margin is used for both left and right, and one for both top and bottom.
        /// </summary>
        PageLayout(string w, string h, string leftright, string topbottom)
            : this(w, h, leftright, topbottom, leftright, topbottom)
        {
        }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public Thickness Margin
        {
            set
            {
                _Margin = value;
            }
            get { return _Margin; }
        }

        public Size Size
        {
            get { return _Size; }
        }

        public double ColumnWidth
        {
            // For A4 this is 793.7 − 75.6 − 75.6, about 642.5 units between the side margins.
            get { return Size.Width - Margin.Left - Margin.Right; }
        }
    }
}
