/*
 * Computes a percentage of the screen's width or height from the system display metrics, in pixels
 * or, for width, in density-independent units.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Content;

namespace Tools
{
    class PlayingWithScreenSize
    {
        public static int GetDpWidthPerPercentage(Context context, int percent)
        {
            var displayMetrics = Resources.System.DisplayMetrics;
            var widthPixels = displayMetrics.WidthPixels;
            // Screen width comes from system resources, but the density used to convert it comes
            // from the context's resources.
            var dpWidth = new UnitsTransformation().IntPixelToDip(context, widthPixels);
            // Integer maths truncates: 1080 pixels at density 3 gives 360 dp, and 33 percent of
            // that is 118.
            return dpWidth * percent / 100;
        }

        public static int GetPxWidthPerPercentage(Context context, int percent)
        {
            var displayMetrics = Resources.System.DisplayMetrics;
            var widthPixels = displayMetrics.WidthPixels;
            return widthPixels * percent / 100;
        }

        public static int GetPxHeightPerPercentage(Context context, int percent)
        {
            var displayMetrics = Resources.System.DisplayMetrics;
            var heightPixels = displayMetrics.HeightPixels;
            return heightPixels * percent / 100;
        }
    }
}
