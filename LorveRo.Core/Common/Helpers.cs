using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace LorveRo.Core.Common
{
    public class Helpers
    {
        /// <summary>
        /// Writes text as a transparent PNG sized to the measured text, wrapped at maxWidth pixels.
        /// The Bitmap constructor throws if a measured side truncates below 1 pixel.
        /// </summary>
        public static void DrawText(string text, Font font, Color textColor, int maxWidth, string path)
        {
            // This 1x1 bitmap exists only to provide a Graphics object for MeasureString.
            var img = new Bitmap(1, 1);
            var drawing = Graphics.FromImage(img);

            //measure the string to see how big the image needs to be
            var textSize = drawing.MeasureString(text, font, maxWidth);
            var stringFormat = new StringFormat
            {
                Trimming = StringTrimming.Word
            };

            //free up the dummy image and old graphics object
            img.Dispose();
            drawing.Dispose();

            //create a new image of the right size
            img = new Bitmap((int)textSize.Width, (int)textSize.Height);

            drawing = Graphics.FromImage(img);

            //Adjust for high quality
            drawing.CompositingQuality = CompositingQuality.HighQuality;
            drawing.InterpolationMode = InterpolationMode.HighQualityBilinear;
            drawing.PixelOffsetMode = PixelOffsetMode.HighQuality;
            drawing.SmoothingMode = SmoothingMode.HighQuality;
            drawing.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            //paint the background
            drawing.Clear(Color.Transparent);


         
            Brush textBrush = new SolidBrush(textColor);
            drawing.DrawString(text,font , textBrush, new RectangleF(0, 0, textSize.Width, textSize.Height),stringFormat);
            drawing.Save();

            textBrush.Dispose();
            stringFormat.Dispose();
            drawing.Dispose();
            

            // PNG keeps the alpha channel, so the cleared transparent background survives the
            // save.
            try
            {
                img.Save(path, ImageFormat.Png);
            }
            finally
            {
                img.Dispose();
            }
        }

    }
}
