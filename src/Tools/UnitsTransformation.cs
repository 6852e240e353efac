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
            // Adding 0.5 before the cast rounds to nearest: 300 px at density 2.0 gives 150.
            int _dips = (int)((_pixels / _density) + 0.5f);
            return _dips;
        }

        public int IntPixelToDip(Context _context, int _pixels)
        {
            // Density is truncated to an integer, so 1.5 becomes 1 and 0.75 becomes 0, which makes
            // the division throw.
            int _density = (int)_context.Resources.DisplayMetrics.Density;
            int _dips = (int)((_pixels / _density) + 0.5f);
            return _dips;
        }

        public float DipToPixel(Context _context, int _dips)
        {
             float _density = _context.Resources.DisplayMetrics.Density;
            float  _pixels = (float)((_dips * _density)+0.5f);
            return _pixels;
        }

        public float DipToPixel(int _dips)
        {
            // Converts as scaled text units, so the result follows the user's font scale as well
            // as density.
            int _pixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Sp, _dips, Resources.System.DisplayMetrics);
            return _pixels;
        }

        public int IntDipToPixel(Context _context, int _dips)
        {
            int _density = (int)_context.Resources.DisplayMetrics.Density;
            int _pixels = _dips * _density;
            return _pixels;
        }
    }
}
