/*
 * Renders a WPF element into a bitmap at a chosen zoom and writes bitmaps to disk as JPEG or PNG.
 * ToBitmap paints the element through a VisualBrush into a DrawingVisual and renders that into a
 * RenderTargetBitmap, whose result can be passed to either save method.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace PELBEZA.ColorPicker
{
	/// <summary>
	/// Stellt Methoden zum Speichern einer Screenshots bereit.
	/// </summary>
    public static class ScreenshotManager 
    {
		/// <summary>
		/// Konvertiert einen UIElement-Container zu einer BitmapSource.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="scale">Zoomfaktor. 1.0 = 100%.</param>
		/// <param name="quality">Qualitätsfaktor.</param>
		/// <returns></returns>
        public static BitmapSource ToBitmap(this System.Windows.UIElement source, double scale, int quality)
        {
            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;

            double render_height = actualHeight * scale;
            double render_width = actualWidth * scale;

            // Pixel sizes are truncated to whole pixels at 96 DPI, e.g. an element of 150.7 by 80
            // at scale 2 gives 301 by 160 pixels.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)render_width, (int)render_height, 96, 96, PixelFormats.Pbgra32);
            VisualBrush sourceBrush = new VisualBrush(source);

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // The rectangle is drawn at the element's unscaled size under the scale transform,
                // so it fills the scaled bitmap.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                drawingContext.DrawRectangle(sourceBrush, null, new System.Windows.Rect(new System.Windows.Point(0,0), new System.Windows.Point(actualWidth, actualHeight)));
            }



            // The using block has already closed the DrawingContext, which commits the drawing
            // before it is rendered.
            renderTarget.Render(drawingVisual);
            return renderTarget;
        }
        public static void SaveBitmapAs(BitmapSource bmps, string filename, int qualityLevel)
        {
            // FileMode.Create creates the file or overwrites an existing one.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
                encoder.Frames.Add(BitmapFrame.Create(bmps));
                // The JPEG encoder accepts quality levels from 1 to 100; higher keeps more detail
                // at a larger file size.
                encoder.QualityLevel = qualityLevel;
                encoder.Save(stream);
                stream.Flush();
                stream.Close();
            }
        }
        public static void SaveBitmapAs(BitmapSource bmps, string filename)
        {
            // Saves with the highest JPEG quality, 100.
            SaveBitmapAs(bmps, filename, 100);
        }
        /// <summary>
        /// Speichert die Bilddaten als png-Datei.
        /// </summary>
		/// <param name="filename">Pfad mit Dateiname. Muss existieren; existierende Datei wird Überschrieben.</param>
        public static void SavePngAs(BitmapSource bmps, string filename)
        {
            // PNG is lossless, so there is no quality setting; the other steps match the JPEG
            // method.
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
                encoder.Frames.Add(BitmapFrame.Create(bmps));
                encoder.Save(stream);
                stream.Flush();
                stream.Close();
            }
        }
    }
}
