/*
 * Converts one picture into a multi-size .ico file. The constructor sets the title and the
 * open-dialog filter from the chosen mode, and browsing for a source proposes a target with the
 * same name and .ico. Convert decodes the first frame, and ScaledPng renders it into each square
 * size in iconSizes as PNG bytes. WriteIco then writes a header, one directory entry per size and
 * the PNG data, all in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrFolder.Windows
{
    /// <summary>
    /// Turns a PNG, JPG, BMP or GIF picture into an .ico file holding it at the usual icon sizes.
    /// </summary>
    public partial class PNGtoICO : Window
    {
        public enum ConvertorMODE { PNG_To_ICO, JPG_To_ICO, BMP_To_ICO, GIF_To_ICO }

        /// <summary>
        /// Order matters: WriteIco takes iconSizes[i] as the size of the i-th PNG it is given.
        /// </summary>
        private static readonly int[] iconSizes = { 16, 32, 48, 256 };
        private string sourceFilter;

        public PNGtoICO(ConvertorMODE mode)
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
            // The part before the first '_' names the format, e.g. JPG_To_ICO gives "JPG".
            string format = mode.ToString().Split('_')[0];
            this.Title = string.Format(App.Lang["ConvertorTitle"], format);
            // JPEG files may also end in .jpeg, so that mode accepts both; the other modes use the
            // lowercased format, e.g. *.png.
            string patterns = mode == ConvertorMODE.JPG_To_ICO ? "*.jpg;*.jpeg" : "*." + format.ToLower();
            sourceFilter = string.Format("{0} Images ({1})|{1}", format, patterns);
        }

        private void buttonBrowseSource_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = sourceFilter;
            if (dlg.ShowDialog() == true)
            {
                textBoxSource.Text = dlg.FileName;
                textBoxTarget.Text = Path.ChangeExtension(dlg.FileName, ".ico");
            }
        }

        private void buttonBrowseTarget_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".ico";
            dlg.Filter = "Icon Files (*.ico)|*.ico";
            if (textBoxSource.Text.Length > 0)
                dlg.FileName = Path.GetFileNameWithoutExtension(textBoxSource.Text) + ".ico";
            if (dlg.ShowDialog() == true)
            {
                textBoxTarget.Text = dlg.FileName;
            }
        }

        private void buttonConvert_Click(object sender, RoutedEventArgs e)
        {
            string source = textBoxSource.Text.Trim();
            if (!File.Exists(source))
            {
                MessageBox.Show(App.Lang["EnterValidFile"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string target = textBoxTarget.Text.Trim();
            // An empty target falls back to the source path with .ico, which is then shown in the
            // box.
            if (target.Length == 0)
                target = Path.ChangeExtension(source, ".ico");

            try
            {
                // Uri needs an absolute path; OnLoad decodes the image now so the source file is
                // not held open, and only the first frame is used, so an animated GIF gives its
                // first picture.
                BitmapFrame image = BitmapDecoder.Create(new Uri(Path.GetFullPath(source)), BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                List<byte[]> pngs = new List<byte[]>();
                foreach (int size in iconSizes)
                {
                    pngs.Add(ScaledPng(image, size));
                }
                WriteIco(target, pngs);
                textBoxTarget.Text = target;
                MessageBox.Show(string.Format(App.Lang["ConvertDone"], target), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(App.Lang["ConvertFailed"] + "\n" + ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The image scaled to fit a size x size square, aspect kept and centred, as PNG bytes.
        /// </summary>
        private static byte[] ScaledPng(BitmapSource image, int size)
        {
            // E.g. 300x150 at size 32: scale is min(0.107, 0.213) = 0.107, so the image is drawn
            // 32x16 at y = 8, leaving transparent bands above and below.
            double scale = Math.Min(size / (double)image.PixelWidth, size / (double)image.PixelHeight);
            double width = image.PixelWidth * scale, height = image.PixelHeight * scale;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawImage(image, new Rect((size - width) / 2, (size - height) / 2, width, height));
            }
            // At 96 DPI one drawing unit is one pixel, so the rectangle above maps straight to
            // pixels; Pbgra32 keeps the unpainted margins transparent.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(size, size, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes an ICO file with one PNG entry per size.
        /// </summary>
        private static void WriteIco(string file, List<byte[]> pngs)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write((short)0);          // reserved
                w.Write((short)1);          // type: icon
                w.Write((short)pngs.Count);
                // The first image starts after the 6-byte header and a 16-byte entry per image: 6
                // + 16 x 4 = 70 for the four sizes.
                int offset = 6 + 16 * pngs.Count;
                // Each entry takes its size from iconSizes[i] and its length and offset from
                // pngs[i]; offset then grows so the images follow one another.
                for (int i = 0; i < pngs.Count; i++)
                {
                    w.Write((byte)(iconSizes[i] % 256));   // width, 0 means 256
                    w.Write((byte)(iconSizes[i] % 256));   // height
                    w.Write((byte)0);       // colours in palette
                    w.Write((byte)0);       // reserved
                    w.Write((short)1);      // colour planes
                    w.Write((short)32);     // bits per pixel
                    w.Write(pngs[i].Length);
                    w.Write(offset);
                    offset += pngs[i].Length;
                }
                foreach (byte[] png in pngs)
                {
                    w.Write(png);
                }
            }
        }
    }
}
