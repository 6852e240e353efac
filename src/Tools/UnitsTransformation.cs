/*
 * Converts between pixels and density-independent pixels by dividing or multiplying by the display
 * density.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Tools
{
    class UnitsTransformation
    {
        public int PixelToDip(Context _context,int _pixels)
        {
            float _density = _context.Resources.DisplayMetrics.Density;
            // Adding 0.5 before the cast rounds to nearest: 100 px at density 2.625 gives about
            // 38.6, cast to 38.
            return (int)((_pixels / _density) + 0.5f);
        }

        public int IntPixelToDip(Context _context, int _pixels)
        {
            float _density = _context.Resources.DisplayMetrics.Density;
            return (int)((_pixels / _density) + 0.5f);
        }

        public float DipToPixel(Context _context, int _dips)
        {
             float _density = _context.Resources.DisplayMetrics.Density;
            // Returns the raw float with 0.5 added and no truncation: 10 dp at density 2.625 gives
            // 26.75.
            return (_dips * _density)+0.5f;
        }

        public float DipToPixel(int _dips)
        {
            // Reads system display metrics, not a context, and truncates without rounding.
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, _dips, Resources.System.DisplayMetrics);
        }

        public int IntDipToPixel(Context _context, int _dips)
        {
            float _density = _context.Resources.DisplayMetrics.Density;
            return (int)((_dips * _density) + 0.5f);
        }
    }
}
