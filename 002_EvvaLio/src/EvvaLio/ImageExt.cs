using System.Drawing;
using System.Drawing.Imaging;

namespace EvvaLio {
public static class ImageExt {  // file ImageExt.cs

        /// <summary>
        /// Pixels with R, G and B all above 240 and nonzero alpha become fully transparent. Every
        /// other pixel becomes (200,200,200) with its own alpha. The image is copied into a Bitmap
        /// because GetPixel needs one. GetPixel and SetPixel run per pixel, so large images are
        /// slow.
        /// </summary>
        public static Image MakeFlatGrayExceptWhite(this Image original) {
            Color targetColor = Color.FromArgb(200, 200, 200);  // Lighter flat gray
            Bitmap originalBmp = new Bitmap(original);
            Bitmap resultBmp = new Bitmap(originalBmp.Width, originalBmp.Height, PixelFormat.Format32bppArgb);

            for (int y = 0; y < originalBmp.Height; y++) {
                for (int x = 0; x < originalBmp.Width; x++) {
                    Color pixel = originalBmp.GetPixel(x, y);

                    // Treat near-white as background
                    if (pixel.R > 240 && pixel.G > 240 && pixel.B > 240 && pixel.A > 0) {
                        resultBmp.SetPixel(x, y, Color.Transparent);
                        continue;
                    }

                    // Preserve original alpha for antialiasing
                    Color newColor = Color.FromArgb(pixel.A, targetColor);
                    resultBmp.SetPixel(x, y, newColor);
                }
            }

            originalBmp.Dispose();
            return resultBmp;
        }

    /// <summary>
    /// The matrix zeroes R, G and B, then the last row adds 200/255 ≈ 0.784 to each. Every pixel
    /// comes out (200,200,200) with its alpha unchanged. Unlike MakeFlatGrayExceptWhite, white is
    /// kept as gray.
    /// </summary>
    public static Image MakeFlatGrayIcon(this Image original) {
        Color targetColor = Color.FromArgb(200, 200, 200); // flat gray
        Bitmap gray = new Bitmap(original.Width, original.Height);
        using (Graphics g = Graphics.FromImage(gray)) {
            g.Clear(Color.Transparent);

            using (ImageAttributes attr = new ImageAttributes()) {
                ColorMatrix matrix = new ColorMatrix(new float[][]{
                    new float[]{0, 0, 0, 0, 0},   // red → 0 (ignore)
                    new float[]{0, 0, 0, 0, 0},   // green → 0
                    new float[]{0, 0, 0, 0, 0},   // blue → 0
                    new float[]{0, 0, 0, 1, 0},   // keep alpha as is
                    new float[]{targetColor.R/255f, targetColor.G/255f, targetColor.B/255f, 0, 1}
                });

                attr.SetColorMatrix(matrix);

                g.DrawImage(original,
                    new Rectangle(0, 0, original.Width, original.Height),
                    0, 0, original.Width, original.Height,
                    GraphicsUnit.Pixel,
                    attr);
            }
        }
        return gray;
    }

    /// <summary>
    /// Each output channel is 0.7·(R+G+B), clamped to 255, and alpha is kept. For example,
    /// (100,50,20) becomes 119 in all three channels. Any pixel whose sum is above about 364 turns
    /// white.
    /// </summary>
    public static Image MakeGrayscale(this Image original) {
        //create a blank bitmap the same size as original
        Bitmap bmp = new Bitmap(original.Width, original.Height);

        //get a graphics object from the new image
        using(Graphics g = Graphics.FromImage(bmp)) {
            //create the grayscale ColorMatrix
            ColorMatrix colorMatrix = new ColorMatrix(
              new float[][]{
                 new float[] {.7f, .7f, .7f, 0, 0},
                 new float[] {.7f, .7f, .7f, 0, 0},
                 new float[] {.7f, .7f, .7f, 0, 0},
                 new float[] {0, 0, 0, 1, 0},
                 new float[] {0, 0, 0, 0, 1}
              });

            //create some image attributes
            using(ImageAttributes attributes = new ImageAttributes()) {
                //set the color matrix attribute
                attributes.SetColorMatrix(colorMatrix);

                //draw the original image on the new image
                //using the grayscale color matrix
                g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
                            0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }
        }
        return bmp;
    }

}
}
