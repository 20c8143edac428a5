/*
 * Holds one printed element of a page layout: its kind, name, position, size, font and picture,
 * with the picture available as an image or as bytes for the Img column. Reading Img renders
 * ImgePic, while writing Img decodes into ImgSource, so a value that is written is not what a
 * later read returns.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuaraRex.Document
{
    public class PageLayoutItem
    {
        public Int32 ID { get; set; }
        public string PageName { get; set; }
        public string CtrlType { get; set; }
        public string Name { get; set; }
        public string ColReference { get; set; }

        public ImageSource ImgSource { get; set; }

        public Image ImgePic { get; set; }

        public Byte[] Img {
            get
            {
                // The bitmap is SizeWidth by SizeHeight pixels at 96 dpi, one pixel per unit;
                // sizes are truncated, so 120.7 by 40.2 gives 120 by 40.
                var rtb = new RenderTargetBitmap((Int32)SizeWidth, (Int32)SizeHeight, 96, 96, PixelFormats.Default);
                rtb.Render(ImgePic);

                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));

                var stream = new MemoryStream();
                encoder.Save(stream);
                return stream.ToArray();
            } 
            set
            {
                try
                {
                    var stream = new MemoryStream(value);
                    var imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.StreamSource = stream;
                    imageSource.EndInit();
                    ImgSource = imageSource;
                }
                catch (Exception)
                {

                }
            }
        }
        public string Description { get; set; }
        public double LocLeft { get; set; }
        public double LocTop { get; set; }
        public double SizeWidth { get; set; }
        public double SizeHeight { get; set; }
        public string FontStyle { get; set; }
    }
}
