// Stand-in for NNPrinter.PageLayout and NNPrinter.PageSize, the maker's page sizes, which no
// registry serves: a page size in WPF units (1/96 inch) and the named sizes a user can pick.
using System.Windows;

namespace NNPrinter
{
    public class PageLayout
    {
        /// <summary>A4 portrait, 21 x 29.7 cm.</summary>
        public static readonly PageLayout A4s = new PageLayout(21.0, 29.7);

        /// <summary>The page sizes offered for choice, A4 portrait first.</summary>
        public static PageSize[] Collection { get; } =
        {
            new PageSize("A4 portrait", A4s),
            new PageSize("A4 landscape", new PageLayout(29.7, 21.0)),
            new PageSize("A5 portrait", new PageLayout(14.8, 21.0)),
            new PageSize("Letter", new PageLayout(21.59, 27.94))
        };

        private PageLayout(double widthCm, double heightCm)
        {
            Size = new Size(widthCm * 96 / 2.54, heightCm * 96 / 2.54);
        }

        public Size Size { get; }
    }

    public class PageSize
    {
        public PageSize(string name, PageLayout page)
        {
            Name = name;
            Page = page;
        }

        public string Name { get; }

        public PageLayout Page { get; }
    }
}
