using System.Drawing;
using System.Drawing.Imaging;

namespace Utilities {
	public static class ImageUtils {
		/// <summary>
		/// Each output colour is 0.3R + 0.59G + 0.11B and alpha is kept. Pure red 255 becomes about
		/// 77 gray, and white stays white.
		/// </summary>
		static readonly ColorMatrix grayscaleConversionMatrix = new ColorMatrix(
				new float[][]{
					//R, G, B, A, 1
					new float[]{ .3f, .3f, .3f, 0, 0},
					new float[]{ .59f, .59f, .59f, 0, 0},
					new float[]{ .11f, .11f, .11f, 0, 0},
					new float[]{ 0, 0, 0, 1, 0},
					new float[]{ 0, 0, 0, 0, 1}
				});

		/// <summary>
		/// Returns a new bitmap of the same pixel size, which the caller owns.
		/// </summary>
		public static Image MakeGrayscale(Image original) {
			//create a blank bitmap the same size as original
			Bitmap newBitmap = new Bitmap(original.Width, original.Height);
			Graphics g = Graphics.FromImage(newBitmap);

			//create some image attributes
			ImageAttributes attributes = new ImageAttributes();

			//set the grayscale color matrix
			attributes.SetColorMatrix(grayscaleConversionMatrix);

			//draw the original image on the new image using the grayscale color matrix
			g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
						0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);

			//dispose the Graphics object
			g.Dispose();
			return newBitmap;
		}
	}
}
